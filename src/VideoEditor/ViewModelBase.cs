/*
 * Base for view models that raise PropertyChanged either from a string name or from a lambda such
 * as () => Title, whose member name is extracted; the three generic methods behave identically.
 */
namespace VideoEditor;

using System;
using System.ComponentModel;
using System.Linq.Expressions;

public abstract class ViewModelBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected void OnPropertyChanged<T>(Expression<Func<T>> property)
    {
        // The cast throws InvalidCastException when the lambda body is not a plain member access,
        // for example () => a + b.
        OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
    }

    protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
    {
        OnPropertyChanged(property);
    }

    protected void NotifyPropertyChanged<T>(Expression<Func<T>> property)
    {
        OnPropertyChanged(property);
    }
}
