/*
 * Contract for a positioned menu page with a route, a sticky panel, and hooks for setup and for
 * navigating away.
 */
using Selrolio.Data.Navigation.Models;

namespace Selrolio.Data.Navigation.Contracts
{
    public interface IMenuPage : IPositioned
    {

        Route Page { get; set; }
        IPositioned StickyPanel { get; set; }
        void Init();
        void OnNavigateAway();

    }
}
