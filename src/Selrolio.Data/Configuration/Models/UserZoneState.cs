/*
 * States of a user zone; Activated is zero, the others follow in order.
 */
namespace Selrolio.Data.Configuration.Models
{
    public enum UserZoneState  {Activated,Reduced,Maximized, Closed, Ready, Command }
}
