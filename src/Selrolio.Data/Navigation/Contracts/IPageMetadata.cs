/*
 * Contract exposing a page's name as read-only text.
 */
namespace Selrolio.Data.Navigation.Contracts
{
    public interface IPageMetadata
    {
        string Name { get; }
    }
}
