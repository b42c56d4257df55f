/*
 * Contract for a category with an integer id and localized names.
 */
using Selrolio.Data.Configuration.Models;
using System.Collections.Generic;

namespace Selrolio.Data.Configuration.Contracts
{
    public interface ICategory
    {
        int Id { get; set; }
        ICollection<LocalizedTextModel> Names { get; set; }
    }
}
