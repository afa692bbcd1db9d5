using GuiLabs.Undo;
using System;
using System.Windows.Input;

/// <summary>
/// Base class for undoable commands that work with a model.
/// </summary>
/// <typeparam name="T">Type of the model.</typeparam>
public abstract class ModelCommandBase<T> : AbstractAction, ICommand
{
    /// <summary>
    /// The model the command works with.
    /// </summary>
    protected T Model;

    /// <summary>
    /// Parameter of the last execution.
    /// </summary>
    private object _lastParameter;

    /// <summary>
    /// Whether the command has been initialized by its first run.
    /// </summary>
    private bool _isInitialized;

    /// <summary>
    /// Initializes a new instance of the command.
    /// </summary>
    /// <param name="model">The model instance.</param>
    protected ModelCommandBase(T model)
    {
        Model = model;
    }

    /// <summary>
    /// Gets or sets whether the command has been initialized by its first run.
    /// </summary>
    protected bool IsInitialized
    {
        get { return _isInitialized; }
        set { _isInitialized = value; }
    }

    /// <summary>
    /// Gets the parameter of the last execution.
    /// </summary>
    public object LastParameter
    {
        get { return _lastParameter; }
    }

    /// <summary>
    /// Defines the method that determines whether the command can execute in its current state.
    /// </summary>
    /// <param name="parameter">Data used by the command.</param>
    /// <returns>
    /// This method always returns <c>true</c>.
    /// </returns>
    public virtual bool CanExecute(object parameter)
    {
        return true;
    }

    /// <summary>
    /// Occurs when changes occur that affect whether or not the command should execute.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        // Ties requery notifications to WPF's CommandManager, so RefreshCanExecute reaches every
        // bound control.
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    /// <summary>
    /// Stores the parameter of the execution.
    /// </summary>
    /// <param name="parameter">Data used by the command.</param>
    public virtual void Execute(object parameter)
    {
        // Kept so that ExecuteCore, which takes no parameter, can read the data of the last call.
        _lastParameter = parameter;
    }

    /// <summary>
    /// Forces the command manager to requery whether commands can execute.
    /// </summary>
    public void RefreshCanExecute()
    {
        CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// The action can always be executed.
    /// </summary>
    public override bool CanExecute()
    {
        return true;
    }

    /// <summary>
    /// The action can always be undone.
    /// </summary>
    public override bool CanUnExecute()
    {
        return true;
    }

    /// <summary>
    /// Must be overridden by undoable commands.
    /// </summary>
    protected override void ExecuteCore()
    {
        // Reaching this means a recorded command did not override the undo core methods.
        throw new AccessViolationException(ReservedStatics.Decode("fPJ\u001FLWPJS[Q\u0018K\u001F]Z\u001FWZMZ\u001E"));
    }

    /// <summary>
    /// Must be overridden by undoable commands.
    /// </summary>
    protected override void UnExecuteCore()
    {
        throw new AccessViolationException(ReservedStatics.Decode("fPJ\u001FLWPJS[Q\u0018K\u001F]Z\u001FWZMZ\u001E"));
    }
}
