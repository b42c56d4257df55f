/*
 * Contract that prints a receipt from PrintingArgs and reports the outcome as a bool.
 */
using Selrolio.Data.Printing.Models;

namespace Selrolio.Data.Printing.Contracts
{
    public interface IPrinter
    {
        bool PrintReceipt(PrintingArgs info);
    }
}
