/*
 * Two ICommand wrappers around delegates: one passes a typed parameter and one ignores the
 * parameter. CanExecute is true when no predicate was given; otherwise the predicate decides.
 * CanExecuteChanged is forwarded to CommandManager.RequerySuggested, so WPF asks CanExecute again
 * on its own global requery triggers. No method here raises the event.
 */
using System;
using System.Windows.Input;

namespace io.veltania.wpf.Commands; 
public class RelayCommand<T> : ICommand
{
  private readonly Action<T> _execute;
  private readonly Predicate<T>? _canExecute;
  
  public RelayCommand(Action<T> execute) : this(execute, null) { }
  
  public RelayCommand(Action<T> execute, Predicate<T>? canExecute) 
  {
    _execute = execute ?? throw new ArgumentNullException(nameof(execute));
    _canExecute = canExecute;
  }
  
  public bool CanExecute(object? parameter)
  {
    // The parameter is cast straight to T, so a parameter of another type throws
    // InvalidCastException here and in Execute.
    return _canExecute == null || _canExecute((T)parameter!);
  }

  public event EventHandler? CanExecuteChanged
  {
    add => CommandManager.RequerySuggested += value;
    remove => CommandManager.RequerySuggested -= value;
  }

  public void Execute(object? parameter)
  {
    _execute((T)parameter!);
  }
}

public class RelayCommand : ICommand
{
  private readonly Action _execute;
  private readonly Func<bool>? _canExecute;

  public RelayCommand(Action execute) : this(execute, null) { }

  public RelayCommand(Action execute, Func<bool>? canExecute) {
    _execute = execute ?? throw new ArgumentNullException(nameof(execute));
    _canExecute = canExecute;
  }

  public bool CanExecute(object? parameter) {
    return _canExecute == null || _canExecute();
  }

  public event EventHandler? CanExecuteChanged {
    add => CommandManager.RequerySuggested += value;
    remove => CommandManager.RequerySuggested -= value;
  }

  public void Execute(object? parameter) {
    _execute();
  }
}
