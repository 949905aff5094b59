// Stand-in for Prism.Commands.DelegateCommand, which is not served here: the constructors and
// members that BootstrapperUX's view models call, handed on to CommunityToolkit.Mvvm's RelayCommand.
using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly RelayCommand m_command;

        public DelegateCommand(Action executeMethod)
        {
            m_command = new RelayCommand(executeMethod);
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            m_command = new RelayCommand(executeMethod, canExecuteMethod);
        }

        public event EventHandler CanExecuteChanged
        {
            add { m_command.CanExecuteChanged += value; }
            remove { m_command.CanExecuteChanged -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return m_command.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            m_command.Execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            m_command.NotifyCanExecuteChanged();
        }
    }
}
