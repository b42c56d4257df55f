/*
 * Ways a popup can close: Validate, Abort or Internal.
 */
namespace Selrolio.Data.Navigation.Contracts
{
   public enum PopupClosedType
   {
       Validate,
            Abort,
       Internal,
   }
}
