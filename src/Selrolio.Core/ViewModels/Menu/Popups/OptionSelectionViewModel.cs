/*
 * A cancelable popup that lets the user pick option values for one product, and puts the product's
 * selections back if the user cancels. Payload must be set before Open. Open records the selected
 * value ids of each option in SelectedOptions and shows the popup. While the popup is visible,
 * OnUpdateOptions toggles values, allowing only one selected value for single-choice options.
 * Validate hides the popup and reports Payload with its current selections. Close restores the
 * recorded selections and reports Abort, so it depends on the snapshot taken in Open.
 */
namespace Selrolio.Core.ViewModels.Menu.Popups
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using Common.Helpers;
	using Data.Configuration.Models;
	using Data.Navigation.Contracts;
	using Prism.Commands;
	using Prism.Events;
	using Prism.Mvvm;

	#endregion

	[Export("OptionSelection", typeof(IPopup))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class OptionSelectionViewModel : BindableBase, IPopup<ProductModel, ProductModel>
	{
		private bool _isVisible;

		private bool _hasRequiredOptions;

		private ProductModel _payload;

		private ProductModel _copy;

		private Dictionary<int, List<int>> _selectedOptions;

		public bool IsVisible
		{
			get { return this._isVisible; }

			set
			{
				SetProperty(ref this._isVisible, value);
			}
		}

		public bool IsCancelable => true;

		public event EventHandler<PopupClosedEventArgs> PopupClosed;

		public event EventHandler<PopupClosedEventArgs<ProductModel>> PopupClosedWithResult;

        /// <summary>
        /// Gets a value indicating whether the product has mandatory options
        /// </summary>
		public bool HasRequiredOptions
		{
			get
			{
                // Each read recomputes the value from Payload.Options and blocks on the task's
                // result; the value stored by the setter is never read back here.
                return Task.Run(() => Payload.Options.Any(optionModel => optionModel.Mandatory)).Result;
			}

			set
			{
				SetProperty(ref this._hasRequiredOptions, value);
			}
		}

		public ProductModel Payload
		{
			get
			{
				return this._payload;
			}

			set
			{
				SetProperty(ref this._payload, value);
			}
		}

		public ProductModel Copy
		{
			get { return this._copy; }

			set
			{
				SetProperty(ref this._copy, value);
			}
		}

		public Dictionary<int, List<int>> SelectedOptions
		{
			get { return this._selectedOptions; }

			set
			{
				SetProperty(ref this._selectedOptions, value);
			}
		}

		public int Position { get; set; }

		/// <summary>
		/// Gets or sets the validate options command
		/// </summary>
		public ICommand ValidateOptions { get; set; }

		/// <summary>
		/// Gets or sets the close popup command
		/// </summary>
		public ICommand ClosePopup { get; set; }

        /// <summary>
        /// Gets or sets the command toggling an option value
        /// </summary>
        public ICommand UpdateOptions { get; set; }

        [ImportingConstructor]
		public OptionSelectionViewModel()
		{
            // The command's enabled state is re-queried only when ValidateOptions.RaiseCanExecute
            // is called, which happens in OnUpdateOptions and Open.
            ValidateOptions = new DelegateCommand(OnValidate, CanValidate);
            UpdateOptions = new DelegateCommand<OptionValueModel>(OnUpdateOptions);
			ClosePopup = new DelegateCommand(Close);
		}

        private bool CanValidate()
		{
			return !Payload.HasUnselectedMandatoryOptions();
		}

		private void OnUpdateOptions(OptionValueModel optionValue)
		{
			// Clicks that arrive while the popup is hidden are ignored, so they cannot change
			// Payload outside an Open/Close cycle.
			if (!IsVisible)
			{
				return;
			}

			// Clicking a value that is already selected only deselects it, even when it is a
			// mandatory option's only selection.
			if (optionValue.Option.Values.Where(v => v.IsSelected).Contains(optionValue))
			{
				optionValue.IsSelected = false;
			}
			else
			{
				// For a single-choice option, the current selection is cleared first. For example,
				// with A selected and B clicked, A becomes unselected and then B becomes selected.
				if (!optionValue.Option.AllowsMultiChoice)
				{
					if (optionValue.Option.Values.Any(v => v.IsSelected))
					{
						optionValue.Option.Values.SingleOrDefault(v => v.IsSelected).IsSelected = false;
					}
				}

				optionValue.IsSelected = !optionValue.IsSelected;
			}

			// Selections have changed, so Validate may now become enabled or disabled.
			ValidateOptions.RaiseCanExecute();
		}

		private void OnValidate()
		{
			IsVisible = false;

		    // The result is the Payload object itself, carrying the user's selections.
		    // PopupClosedWithResult is raised before PopupClosed.
		    PopupClosedWithResult?.Invoke(this,
		        new PopupClosedEventArgs<ProductModel>
		        {
		            Type = PopupClosedType.Validate,
		            Result = Payload,
		            Position = Position,
		        });

		    PopupClosed?.Invoke(this,
		        new PopupClosedEventArgs
		        {
		            Type = PopupClosedType.Validate,
		            Position = Position,
		        });
		}

		public async void Open()
		{
			// Snapshot keyed by option id. For example, option 3 with values 7 and 9 selected is
			// stored as {3: [7, 9]}. Dictionary.Add throws if two options share an id.
			this.SelectedOptions = new Dictionary<int, List<int>>();

			foreach (var option in Payload.Options)
			{
				this.SelectedOptions.Add(option.Id, option.Values.Where(v => v.IsSelected).Select(v => v.Id).ToList());
			}

			IsVisible = true;
            // Yields briefly so that the command is re-queried after the popup has become visible.
            await Task.Delay(1);
            ValidateOptions.RaiseCanExecute();
		}

		public void Close()
		{
			IsVisible = false;

			// Every value of each recorded option is set back from the snapshot. For example, with
			// {3: [7]}, if the user selected 9 and cleared 7, then 7 becomes selected again and 9
			// becomes unselected.
			foreach (var optionModel in SelectedOptions.Select(
				selectedOption => Payload.Options.SingleOrDefault(o => o.Id == selectedOption.Key)))
			{
			    foreach (var value in optionModel.Values)
			    {
			        value.IsSelected = SelectedOptions[optionModel.Id].Contains(value.Id);
			    }
			}

			// Abort events still carry Payload, but with the selections restored to their state
			// at Open.
		    PopupClosedWithResult?.Invoke(this,
		        new PopupClosedEventArgs<ProductModel>
		        {
		            Type = PopupClosedType.Abort,
		            Result = Payload,
		            Position = Position,
		        });

		    PopupClosed?.Invoke(this,
		        new PopupClosedEventArgs
		        {
		            Type = PopupClosedType.Abort,
		            Position = Position,
		        });
		}

	    /// <summary>
	    /// Does nothing in this popup.
	    /// </summary>
	    public void Whizz()
	    {
	    }
	}
}
