/*
 * Update response payload: the base response fields plus a list of Category domain objects.
 */
using System.Collections.Generic;
using Selrolio.Data.Configuration.Domain;
using Norbezo.Database;

namespace Selrolio.Data.Updates.Requests
{
    public class GetUpdatesRequest : BaseResponse
    {
        public List<Category> Categories { get; set; }
    }
}
