// Stand-in for GuiLabs.Undo: the base of every undoable action.
namespace GuiLabs.Undo
{
  /// <summary>
  /// Runs ExecuteCore or UnExecuteCore on each call, since both checks here always pass.
  /// </summary>
  public abstract class AbstractAction
  {
    public virtual bool CanExecute()
    {
      return true;
    }

    public virtual bool CanUnExecute()
    {
      return true;
    }

    public void Execute()
    {
      if (CanExecute())
        ExecuteCore();
    }

    public void UnExecute()
    {
      if (CanUnExecute())
        UnExecuteCore();
    }

    protected virtual void ExecuteCore()
    {
    }

    protected virtual void UnExecuteCore()
    {
    }
  }
}
