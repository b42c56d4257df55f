/*
 * Input for printing a receipt: the table name shown as the title, and the cart as integer-keyed
 * lists of ordered items.
 */
using System.Collections.Generic;
using Selrolio.Data.Configuration.Contracts;

namespace Selrolio.Data.Printing.Models
{
    public class PrintingArgs
    {
        public string TableName { get; set; }
        public List<KeyValuePair<int, List<IOrderable>>> Cart { get; set; }
    }
}
