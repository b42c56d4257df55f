/*
 * Contract for an orderable item with an id, localized names, a double price and a highlight flag.
 */
using Selrolio.Data.Configuration.Models;
using System.Collections.Generic;

namespace Selrolio.Data.Configuration.Contracts
{
    public interface IOrderable
    {
        int Id { get; set; }
        ICollection<LocalizedTextModel> Names { get; set; }
        double Price { get; set; }
        bool IsHighlighted { get; set; }
    }
}
