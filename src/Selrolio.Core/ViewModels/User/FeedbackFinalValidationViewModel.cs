/*
 * A popup view model that MEF exports under the contract name "FinalValidation" as IPopup, with a
 * new instance created for each import. It shows one of two fixed messages, chosen by
 * IsPrinterLessMode, and cannot be cancelled. Its ClosePopup command and Close both end by raising
 * PopupClosed with its Position. Whizz pulses IsWhizzing so bound views see a change.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using Selrolio.Core.Localization.Resources;
using Selrolio.Data.Navigation.Contracts;
using Prism.Commands;
using Prism.Mvvm;

namespace Selrolio.Core.ViewModels.User
{
    /// <summary>
    /// NonShared on the next line means every import of "FinalValidation" gets its own instance, so
    /// Position and the printer-less flag are never shared between popups.
    /// </summary>
    [Export("FinalValidation", typeof(IPopup))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FeedbackFinalValidationViewModel : BindableBase, IPopup, IPositioned
    {
        #region Private Members

        private bool _isWhizzing;
        private bool _isPrinterLessMode = false;
        private string _textToDisplay;

        #endregion Private Members

        #region Public Properties

        public bool IsWhizzing
        {
            get { return _isWhizzing; }
            set
            {
                SetProperty(ref _isWhizzing, value);
            }
        }

        #endregion Public Properties

        #region Event Handlers

        public event System.EventHandler<PopupClosedEventArgs> PopupClosed;

        #endregion Event Handlers

        #region Public Properties

        /// <summary>
        /// Close the popup
        /// </summary>
        public ICommand ClosePopup { get; set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public FeedbackFinalValidationViewModel()
        {
            // The command only forwards to Close, so closing from the UI and closing from code
            // raise the same event.
            ClosePopup = new DelegateCommand(OnClosePopup);
        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Close the popup
        /// </summary>
        private void OnClosePopup()
        {
            Close();
        }

        #endregion Private Methods

        public int Position { get; set; }

        public bool IsCancelable
        {
            get { return false; }
        }

        public bool IsPrinterLessMode
        {
            get { return _isPrinterLessMode; }
            // This setter raises no change notification, so a TextToDisplay binding that was
            // already read does not refresh when the mode changes later.
            set
            {
               _isPrinterLessMode = value;
            }
        }

        public string TextToDisplay
        {
            // The getter rewrites the backing field on every read. A value stored through the
            // setter is therefore replaced on the next get, and the setter only serves to raise a
            // change notification.
            get
            {
                if (IsPrinterLessMode)
                {
                    _textToDisplay = SelrolioTexts.ServerCalled;
                }
                else
                {
                    _textToDisplay = SelrolioTexts.CommandSent;
                }
                return _textToDisplay;
            }
            set { SetProperty(ref _textToDisplay, value); }
        }

        #region IPopup

        /// <summary>
        /// Nothing is prepared on open; the text is computed each time it is read.
        /// </summary>
        public void Open()
        {
        }

        public void Close()
        {
            // Internal marks a close that the popup started itself, and Position tells the
            // listener which popup closed.
            PopupClosed?.Invoke(this, new PopupClosedEventArgs() { Type = PopupClosedType.Internal, Position = Position });
        }

        public void Whizz()
        {
            // Setting true and then false raises two change notifications, so a bound trigger can
            // fire even though the value ends where it started.
            IsWhizzing = true;
            IsWhizzing = false;
        }

        #endregion IPopup
    }
}
