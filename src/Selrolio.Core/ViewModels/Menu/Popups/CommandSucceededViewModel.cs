namespace Selrolio.Core.ViewModels.Menu.Popups
{
	#region Using Directives

	using System.Windows;
	using System.Windows.Input;
	using Mediator;
	using Prism.Commands;

	#endregion

	/// <summary>
	/// Popup actions that report the outcome of an order through the shared CommandMediator.
	/// </summary>
	public class CommandSucceededViewModel
	{
		/// <summary>
		/// Gets or sets the accept command
		/// </summary>
		public ICommand AcceptCommand { get; set; }

		/// <summary>
		/// Gets or sets the cancel command
		/// </summary>
		public ICommand CancelCommand { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandSucceededViewModel"/> class.
		/// </summary>
		public CommandSucceededViewModel()
		{
			this.AcceptCommand = new DelegateCommand(OnAcceptCommand);
			this.CancelCommand = new DelegateCommand(OnCancelCommand);
		}

		/// <summary>
		/// Handle the click on the accepted button
		/// </summary>
		public void OnAcceptCommand()
		{
			// Accept sends CommandEnded with true, while cancel sends CommandNotEnded with null,
			// so listeners must tell the two apart by message, not by payload.
			CommandMediator.Instance.NotifyColleagues(CommandMediator.ViewModelMessages.CommandEnded, true);
		}

		/// <summary>
		/// Handle the click on the cancel button
		/// </summary>
		public void OnCancelCommand()
		{
			CommandMediator.Instance.NotifyColleagues(CommandMediator.ViewModelMessages.CommandNotEnded, null);
		}
	}
}
