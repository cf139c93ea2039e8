// Stand-in for Prism 4's Microsoft.Practices.Prism.Commands: DelegateCommand and CompositeCommand.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _ExecuteMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            if (executeMethod == null) throw new ArgumentNullException("executeMethod");
            _ExecuteMethod = executeMethod;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(T parameter)
        {
            _ExecuteMethod(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return true;
        }

        void ICommand.Execute(object parameter)
        {
            Execute((T)parameter);
        }
    }

    /// <summary>A command that executes every command registered with it.</summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> _RegisteredCommands = new List<ICommand>();

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Registering the same command twice adds it twice here, so Execute runs it twice; Prism's
        /// CompositeCommand throws instead, as it also does when a composite is registered in
        /// itself.
        /// </summary>
        public void RegisterCommand(ICommand command)
        {
            lock (_RegisteredCommands)
            {
                _RegisteredCommands.Add(command);
            }
            command.CanExecuteChanged += (s, e) => OnCanExecuteChanged();
            OnCanExecuteChanged();
        }

        public bool CanExecute(object parameter)
        {
            List<ICommand> commands = Snapshot();
            if (commands.Count == 0) return false;
            return commands.TrueForAll(command => command.CanExecute(parameter));
        }

        public void Execute(object parameter)
        {
            foreach (ICommand command in Snapshot())
            {
                command.Execute(parameter);
            }
        }

        private List<ICommand> Snapshot()
        {
            lock (_RegisteredCommands)
            {
                return new List<ICommand>(_RegisteredCommands);
            }
        }

        private void OnCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
