/*
 * A menu page that shows the order summary for one Position, with the carts of all positions
 * listed. Setting Page takes the list of carts from Route.Bag, stores it in Cart and passes it to
 * the shared CartManager. Setting Cart also rebuilds MyCart from this position's entry. Deleting a
 * product only publishes a DeleteProductEvent; the lists here change when a CartUpdatedEvent is
 * handled. Init needs Position to be set, because it picks the journal and user details for that
 * position.
 */
namespace Selrolio.Core.ViewModels.Menu
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Windows;
	using System.Windows.Input;
	using Cart;
	using Data.Configuration.Contracts;
	using Data.Configuration.Models;
	using Data.Navigation.Base;
	using Data.Navigation.Contracts;
	using Data.Navigation.Models;
	using Data.Order;
	using Data.Order.Events;
	using Data.Printing.Contracts;
	using Prism.Commands;
	using Prism.Events;
	using Route = Data.Navigation.Models.Route;

	#endregion

	/// <summary>
	/// The summary validation module of our menu
	/// </summary>
	[Export(typeof(IMenuPage))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ExportMetadata("Name", "SummaryValidation")]
	public class SummaryValidationViewModel : MenuPage
	{
		private UserDetails _details;

		private CartManager _cartManager;

		private Route _page;

		private List<KeyValuePair<int, List<IOrderable>>> _cart;

		private ObservableCollection<IOrderable> _myCart;

		/// <summary>
		/// Gets or sets the page informations
		/// </summary>
		public override Route Page
		{
			get { return this._page; }

			set
			{
				this._page = value;

				// The as cast yields null when Bag is not a list of that type; in that case MyCart
				// keeps its previous value.
				Cart = Page.Bag as List<KeyValuePair<int, List<IOrderable>>>;

				// This passes the result of the Cart getter, which is a newly built and reordered
				// list rather than the stored _cart.
				this._cartManager.Carts = Cart;
			}
		}

		/// <summary>
		/// Gets or sets the parameter of the module
		/// </summary>
		public object Parameter { get; set; }

		public IEventAggregator EventAggregator { get; set; }

		public IPrinter Printer { get; set; }

	    public JournalService Journal { get; set; }

		/// <summary>
		/// Gets or sets the cart 
		/// </summary>
		public List<KeyValuePair<int, List<IOrderable>>> Cart
		{
			get
			{
				// The current position's cart comes first, and the others keep their order because
				// OrderBy is stable. For example, keys 1, 2, 3 with Position 2 give 2, 1, 3. The
				// getter returns null when no cart is set.
				return this._cart?.OrderBy(k => k.Key == this.Position ? 0 : 1).ToList();
			}

			set
			{
				SetProperty(ref this._cart, value);

                // MyCart is replaced only when an entry for this Position exists; otherwise it
                // keeps its previous contents.
                if (this._cart != null && this._cart.Exists(kvp => kvp.Key == Position))
                {
                    this.MyCart = new ObservableCollection<IOrderable>(this._cart.SingleOrDefault(c => c.Key == Position).Value);
                }
			}
		}

		/// <summary>
		/// Gets or sets the command cart 
		/// </summary>
		public ObservableCollection<IOrderable> MyCart
		{
			get
			{
				return this._myCart;
			}

			set
			{
				SetProperty(ref this._myCart, value);
			}
		}

		public ICommand DeleteProduct { get; set; }

		public ICommand SendOrder { get; set; }

		[ImportingConstructor]
		public SummaryValidationViewModel(IEventAggregator eventAggregator)
		{
			EventAggregator = eventAggregator;
		    EventAggregator.GetEvent<CartUpdatedEvent>().Subscribe(OnCartUpdated);

			this.DeleteProduct = new DelegateCommand<IOrderable>(OnDelete);
			// Sending from the summary asks for the same confirmation as the final validation button.
			this.SendOrder = new DelegateCommand(() => Mediator.CommandMediator.Instance.NotifyColleagues(Mediator.CommandMediator.ViewModelMessages.CommandValidated, true));

			// The same CartManager instance is obtained here and updated by both the Page setter
			// and OnCartUpdated.
			this._cartManager = CartManager.GetInstance();
		}

		public override void Init()
		{
		    // Both managers are looked up by Position, so Position must be assigned before Init
		    // runs.
		    Journal = JournalManager.GetInstance(Position);
            this._details = UserDetailsManager.GetInstance(Position);
		}

		private void OnDelete(IOrderable toDelete)
		{
		    EventAggregator.GetEvent<DeleteProductEvent>()
		        .Publish(new DeleteProductEventArgs
		        {
		            Position = this.Position,
		            ToDelete = toDelete,
		        });
		}

		private void OnCartUpdated(CartUpdatedEventArgs args)
		{
			// Assigning Cart rebuilds MyCart for this position. CartManager then receives the
			// reordered copy produced by the getter.
			this.Cart = args.Cart.ToList();
			this._cartManager.Carts = this.Cart;
		}
	}
}
