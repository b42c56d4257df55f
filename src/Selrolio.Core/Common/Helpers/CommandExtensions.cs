using System.Windows.Input;
using Prism.Commands;

namespace Selrolio.Common.Helpers
{
    public static class CommandExtensions
    {
        /// <summary>
        /// Tells the bound controls to ask the command again whether it can run.
        /// </summary>
        public static void RaiseCanExecute(this ICommand command)
        {
            (command as DelegateCommand)?.RaiseCanExecuteChanged();
        }
    }
}
