namespace Selrolio.Core.ViewModels.Buttons
{
	#region Using Directives

	using System.ComponentModel.Composition;
	using System.Windows;
	using System.Windows.Input;
	using Cart;
	using Mediator;
	using Prism.Commands;
	using Prism.Events;
	using Prism.Mvvm;

	#endregion

	/// <summary>
	/// Final validation button
	/// </summary>
	[Export]
	public class FinalValidationButtonViewModel : BindableBase
	{
		private bool _isManipulated;

		/// <summary>
		/// Gets or sets final validation
		/// </summary>
		public ICommand FinalValidationCommand { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is enabled.
		/// </summary>
		public bool IsManipulated
		{
			get { return this._isManipulated; }

			set
			{
				SetProperty(ref this._isManipulated, value);
			}
		}

		[ImportingConstructor]
		public FinalValidationButtonViewModel(IEventAggregator eventAggregator)
		{
			FinalValidationCommand = new DelegateCommand(OnFinalValidationClick);

			IsManipulated = false;
		}

		/// <summary>
		/// A click is swallowed while IsManipulated is true. The flag is then cleared through the
		/// backing field, so no change notification is raised and the next click goes through.
		/// </summary>
		private void OnFinalValidationClick()
		{
			if (!this._isManipulated)
			{
				CommandMediator.Instance.NotifyColleagues(CommandMediator.ViewModelMessages.CommandValidated, true);
			}

			this._isManipulated = false;
		}
	}
}
