/*
 * Order stages; their integer values follow declaration order, so Ordering is zero.
 */
namespace Selrolio.Data.Configuration.Models
{
    public enum OrderStatus { Ordering, Validated, Sent, Served }
}
