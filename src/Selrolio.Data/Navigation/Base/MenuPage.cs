/*
 * Abstract bindable base for navigable pages: subclasses supply their Route and their Init logic,
 * while Position, StickyPanel and a no-op OnNavigateAway hook are shared.
 */
using Selrolio.Data.Navigation.Contracts;
using Selrolio.Data.Navigation.Models;
using Prism.Mvvm;

namespace Selrolio.Data.Navigation.Base
{
    public abstract class MenuPage : BindableBase, IMenuPage
    {
        public abstract Route Page { get; set; }
        public abstract void Init();

        public int Position { get; set; }

        public IPositioned StickyPanel { get; set; }

        public virtual void OnNavigateAway() { }
    }
}
