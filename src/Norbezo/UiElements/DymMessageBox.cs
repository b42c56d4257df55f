using System.Windows;

namespace Norbezo.UiElements
{
    /// <summary>
    /// Question or message box of the programs, with the caption and buttons asked for.
    /// </summary>
    public static class DymMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return MessageBox.Show(messageBoxText, caption, button);
        }
    }
}
