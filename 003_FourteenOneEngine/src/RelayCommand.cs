/*
 * Wraps a parameterless action as a WPF command, where an optional predicate decides availability
 * and a null predicate means always executable. Change notification rides on
 * CommandManager.RequerySuggested, so WPF asks CanExecute again on its own input events.
 */
using System;
using System.Windows.Input;

public class RelayCommand : ICommand
{
    private readonly Action _execute;
    private readonly Predicate<object> _canExecute;

    public RelayCommand(Action execute) : this(execute, null)
    {
    }

    public RelayCommand(Action execute, Predicate<object> canExecute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }

        _execute = execute;
        _canExecute = canExecute;
    }

    public bool CanExecute(object parameter)
    {
        return _canExecute == null || _canExecute(parameter);
    }

    public event EventHandler CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    /// <summary>
    /// The command parameter is ignored here; only CanExecute passes it on to the predicate.
    /// </summary>
    public void Execute(object parameter)
    {
        _execute();
    }
}
