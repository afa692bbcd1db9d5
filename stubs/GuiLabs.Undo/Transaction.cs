// Stand-in for GuiLabs.Undo: groups the actions recorded while it is open into one undo step.
using System;
using System.Collections.Generic;

namespace GuiLabs.Undo
{
  /// <summary>
  /// Opening it makes it the manager's recording transaction; added actions run at once, or at
  /// Dispose when delayed; Dispose restores the outer one, then nests into it or commits.
  /// </summary>
  public class Transaction : AbstractAction, IDisposable
  {
    private readonly List<AbstractAction> _actions = new List<AbstractAction>();
    private readonly ActionManager _manager;
    private readonly Transaction _outer;
    private readonly bool _delayed;
    private bool _closed;

    private Transaction(ActionManager manager, bool delayed)
    {
      _manager = manager;
      _delayed = delayed;
      _outer = manager.RecordingTransaction;
      manager.RecordingTransaction = this;
    }

    /// <summary>Opens a transaction; with delayed set, its actions run when it is closed.</summary>
    public static Transaction Create(ActionManager actionManager, bool delayed)
    {
      return new Transaction(actionManager, delayed);
    }

    internal int Count
    {
      get { return _actions.Count; }
    }

    internal void Add(AbstractAction action)
    {
      if (!_delayed)
        action.Execute();
      _actions.Add(action);
    }

    protected override void ExecuteCore()
    {
      foreach (var action in _actions)
        action.Execute();
    }

    protected override void UnExecuteCore()
    {
      for (var i = _actions.Count - 1; i >= 0; i--)
        _actions[i].UnExecute();
    }

    public void Dispose()
    {
      if (_closed)
        return;
      _closed = true;
      _manager.RecordingTransaction = _outer;
      if (_delayed)
        ExecuteCore();
      if (_outer != null)
        _outer._actions.Add(this);
      else
        _manager.Commit(this);
    }
  }
}
