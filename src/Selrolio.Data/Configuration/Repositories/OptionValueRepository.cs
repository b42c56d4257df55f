/*
 * Finds an option value by id only among entities the given context already tracks in its Local
 * view, returning null without querying the database.
 */
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Domain;
using System.Linq;

namespace Selrolio.Data.Configuration.Repositories
{
    public class OptionValueRepository
    {
        public OptionValue GetOptionValueWithId(SelrolioContext context, int id)
        {
            return context.OptionValues.Local.FirstOrDefault(ov => ov.Id == id);
        }
    }
}
