/*
 * Contract for a positioned user model with details, a product option popup that takes and returns
 * a ProductModel, and load and unload hooks.
 */
using Selrolio.Data.Configuration.Models;


namespace Selrolio.Data.Navigation.Contracts
{
    public interface IUserModel : IPositioned
    {
        UserDetails Details { get; set; }
        IPopup<ProductModel,ProductModel> Option { get; set; }
        void Load();
        void Unload();

    }
}
