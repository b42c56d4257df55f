/*
 * Response payload adding one flag saying whether updates exist.
 */
using Norbezo.Database;

namespace Selrolio.Data.Updates.Requests
{
    public class HasUpdatesRequest : BaseResponse
    {
        public bool HasUpdates { get; set; }
    }
}
