using System;
using System.Windows.Input;
using GuiLabs.Undo;

namespace VideoEditor.Commands
{
  /// <summary>
  /// Defines an abstract command that works with the GuiLabs.Undo Undo/Redo mechanism
  /// and also implements ICommand as defined in the WPF Framework.
  /// The model is passed to the command and kept as its property.
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public abstract class EditorCommand<T>: AbstractAction, ICommand
  {
    // Model
    protected T Model;
    
    /// <summary>
    /// Set only by Execute(object), so CommandParameter stays null until WPF runs the command once.
    /// </summary>
    private object _commandParameter;
    protected bool IsExecuted { get; set; }

    protected EditorCommand(T model)
    {
      Model = model;
    }
    
    public object CommandParameter
    {
      get { return _commandParameter; }
    }

    public virtual bool CanExecute(object parameter)
    {
      return true;
    }

    /// <summary>
    /// Forwarding to RequerySuggested makes WPF re-query CanExecute on its own input events, so
    /// subclasses never raise this themselves.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
      // Defer to the CommandManager for commands that do not change...
      add { CommandManager.RequerySuggested += value; }
      remove { CommandManager.RequerySuggested -= value; }
    }

    public virtual void Execute(object parameter)
    {
      _commandParameter = parameter;
    }

    public override bool CanExecute()
    {
      return true;
    }

    public override bool CanUnExecute()
    {
      return true;
    }

    /// <summary>
    /// Subclasses recorded with the action manager must override both cores; reaching either base
    /// version means an override is missing.
    /// </summary>
    protected override void ExecuteCore()
    {
      throw new AccessViolationException("You shouldn't be here!");
    }

    protected override void UnExecuteCore()
    {
      throw new AccessViolationException("You shouldn't be here!");
    }    
  }
}
