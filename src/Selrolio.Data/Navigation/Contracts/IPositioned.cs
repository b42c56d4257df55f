/*
 * Contract for any item holding a settable integer position.
 */
namespace Selrolio.Data.Navigation.Contracts
{
    public interface IPositioned
    {
        int Position { get; set; }
    }
}
