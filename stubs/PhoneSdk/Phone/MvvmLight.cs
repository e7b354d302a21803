// Stand-ins for MvvmLight's DialogMessage and EventToCommand, which its package ships only in the
// platform assembly that needs WPF.
using System;
using System.Windows;
using System.Windows.Input;

namespace GalaSoft.MvvmLight.Messaging
{
    public class DialogMessage : GenericMessage<string>
    {
        public DialogMessage(string content, Action<MessageBoxResult> callback) : base(content)
        {
            Callback = callback;
        }

        public MessageBoxButton Button { get; set; }

        public Action<MessageBoxResult> Callback { get; private set; }

        public string Caption { get; set; }

        public string Content => base.Content;

        public void ProcessCallback(MessageBoxResult result) => Callback?.Invoke(result);
    }
}

namespace GalaSoft.MvvmLight.Command
{
    /// <summary>Runs a command when the event it is bound to fires on the element it is attached to.</summary>
    public class EventToCommand
    {
        public DependencyObject AssociatedObject { get; set; }

        public ICommand Command { get; set; }

        protected virtual void Invoke(object parameter)
        {
            if (Command != null && Command.CanExecute(parameter)) Command.Execute(parameter);
        }
    }
}
