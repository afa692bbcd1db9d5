// Stand-in for GuiLabs.Undo: records actions on an undo stack and replays them on redo.
using System.Collections.Generic;

namespace GuiLabs.Undo
{
  public class ActionManager
  {
    private readonly Stack<AbstractAction> _undo = new Stack<AbstractAction>();
    private readonly Stack<AbstractAction> _redo = new Stack<AbstractAction>();

    public Transaction RecordingTransaction { get; internal set; }

    public bool CanUndo
    {
      get { return _undo.Count > 0 && _undo.Peek().CanUnExecute(); }
    }

    public bool CanRedo
    {
      get { return _redo.Count > 0 && _redo.Peek().CanExecute(); }
    }

    /// <summary>Executes the action and keeps it for undo; inside a transaction it joins it.</summary>
    public void RecordAction(AbstractAction action)
    {
      if (RecordingTransaction != null)
      {
        RecordingTransaction.Add(action);
        return;
      }
      action.Execute();
      _undo.Push(action);
      _redo.Clear();
    }

    internal void Commit(Transaction transaction)
    {
      if (transaction.Count == 0)
        return;
      _undo.Push(transaction);
      _redo.Clear();
    }

    public void Undo()
    {
      if (!CanUndo)
        return;
      var action = _undo.Pop();
      action.UnExecute();
      _redo.Push(action);
    }

    public void Redo()
    {
      if (!CanRedo)
        return;
      var action = _redo.Pop();
      action.Execute();
      _undo.Push(action);
    }
  }
}
