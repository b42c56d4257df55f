namespace Selrolio.Core.ViewModels.Menu.Popups
{
	#region Using Directives

	using System;
	using System.ComponentModel.Composition;
	using System.Windows.Input;
	using Data.Navigation.Contracts;
	using Prism.Commands;
	using Prism.Mvvm;

	#endregion

	/// <summary>
	/// Exported under "MenuValidation". It is non-shared, so each import gets its own instance. It
	/// is not cancelable, so closing always reports Validate.
	/// </summary>
	[Export("MenuValidation", typeof(IPopup))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class MenuValidationViewModel : BindableBase, IPopup, IPositioned
	{
		private bool _isWhizzing;

		/// <summary>
		/// Gets or sets the value which controls whether the popup is
		/// busy doing something
		/// </summary>
		public bool IsWhizzing
		{
			get { return this._isWhizzing; }

			set
			{
				SetProperty(ref this._isWhizzing, value);
			}
		}

		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		public int Position { get; set; }

		/// <summary>
		/// Gets a value indicating whether this popup is cancelable or not
		/// </summary>
		public bool IsCancelable => false;

		/// <summary>
		/// Occurs when the popup has been closed
		/// </summary>
		public event EventHandler<PopupClosedEventArgs> PopupClosed;

        /// <summary>
        /// Gets or sets the close popup command
        /// </summary>
        public ICommand ClosePopup { get; set; }

        public ICommand DoWhizz { get; set; }

		public MenuValidationViewModel()
		{
			ClosePopup = new DelegateCommand(OnClosePopup);
		    DoWhizz = new DelegateCommand(Whizz);
		}

		private void OnClosePopup()
		{
			this.Close();
		}

		/// <summary>
		/// Opens the popup
		/// </summary>
		public void Open()
		{
		}

		/// <summary>
		/// Closes the popup
		/// </summary>
		public void Close()
		{
		    // Every close reports Validate together with the popup's Position, whichever way it was
		    // triggered.
		    PopupClosed?.Invoke(this,
		        new PopupClosedEventArgs
		        {
		            Type = PopupClosedType.Validate,
		            Position = Position,
		        });
		}

		public void Whizz()
		{
            // Two change notifications fire in a row, so a bound trigger sees the flag rise and
            // fall. The stored value always ends false.
            IsWhizzing = true;
            IsWhizzing = false;
		}
	}
}
