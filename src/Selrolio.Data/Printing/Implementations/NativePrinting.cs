/*
 * Prints an order receipt as a WPF FlowDocument on one specific receipt printer, exported through
 * MEF as the IPrinter implementation. PrintReceipt finds the queue by its exact name and returns
 * false when it is missing. Otherwise it builds the document with GenerateReceipt and sends it
 * with PrintDialog.PrintDocument, which prints without showing a dialog. The receipt starts with a
 * centred table name. Next comes one table per cart entry, listing item names and prices with a
 * subtotal. A closing table holds the grand total.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Selrolio.Data.Configuration.Contracts;
using Selrolio.Data.Printing.Contracts;
using Selrolio.Data.Printing.Models;
using FontFamily = System.Windows.Media.FontFamily;

namespace Selrolio.Data.Printing.Implementations
{
    [Export(typeof(IPrinter))]
    public class NativePrinting : IPrinter
    {
        /// <summary>
        /// Page width in WPF device-independent units (1/96 inch). The two columns take 65% and 35%
        /// of it, which is 130 and 70.
        /// </summary>
        private static readonly int PAGE_WIDTH = 200;
        /// <summary>
        /// Title and client headers use 20, product rows use 20 × 0.66 = 13.2, and the total table
        /// uses 20 × 0.8 = 16.
        /// </summary>
        private static readonly int MAX_FONTSIZE = 20;

        private PrintQueue FindPrinter()
        {
            var printServer = new PrintServer();

            // Searches local queues and connections to shared printers, returning the first queue
            // whose name matches exactly with an ordinal comparison, or null.
            foreach (var printer in printServer.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }))
            {
                if (printer.Name == "EPSON TM-T70II Receipt")
                    return printer;
            }

            return null;
        }

        /// <summary>
        /// A null argument throws, and a missing printer is logged and reported as false. True only
        /// means the document was handed to the queue.
        /// </summary>
        public bool PrintReceipt(PrintingArgs info)
        {
            if (info == null) throw new ArgumentNullException(nameof(info), "Cannot print empty informations");

            var printerQueue = FindPrinter();

            if (printerQueue == null)
            {
                NLog.LogManager.GetCurrentClassLogger().Info("Cannot find a correct printer to use");
                return false;
            }

            NLog.LogManager.GetCurrentClassLogger().Info($"Trying to print on {printerQueue.Name} -- Node Names: {printerQueue.QueuePort.Name}");

            var printDialog = new PrintDialog();
            printDialog.PrintQueue = printerQueue;

            var document = GenerateReceipt(info);
            printDialog.PrintDocument(document, "Order receipt");

            return true;
        }

        private DocumentPaginator GenerateReceipt(PrintingArgs info)
        {
            FlowDocument document = new FlowDocument()
            {
                PagePadding = new Thickness(10, 0, 0, 0),
                PageWidth = PAGE_WIDTH
            };

            var paragraph = new Paragraph(new Run(string.Format("{0}", info.TableName)))
            {
                FontSize = MAX_FONTSIZE,
                TextAlignment = TextAlignment.Center,
                Margin = new Thickness(0,0,0,10)
            };

            document.Blocks.Add(paragraph);
            double total = 0;

            // Each cart pair becomes its own table, headed by "Client" and the pair's integer key
            // in a cell spanning both columns.
            foreach (var pair in info.Cart)
            {
                var table = new Table()
                {
                    FontSize = MAX_FONTSIZE * 0.66,
                    CellSpacing = 10
                };

                table.Margin = new Thickness(20,0,0,0);

                table.Columns.Add(new TableColumn() { Width = new GridLength(PAGE_WIDTH * 0.65) });
                table.Columns.Add(new TableColumn() { Width = new GridLength(PAGE_WIDTH * 0.35) });
                table.RowGroups.Add(new TableRowGroup());
                table.RowGroups[0].Rows.Add(new TableRow());
                var headerRow = table.RowGroups[0].Rows[0];
                headerRow.Cells.Add(new TableCell(new Paragraph(new Run(string.Format("Client {0}", pair.Key)))));
                headerRow.Cells[0].ColumnSpan = 2;

                headerRow.FontWeight = FontWeights.Bold;
                headerRow.FontSize = MAX_FONTSIZE;

                // Index 0 holds the header, so product rows are appended and fetched from index 1
                // upward.
                int rowCount = 1;
                double clientTotal = 0;
                foreach (var orderable in pair.Value)
                {
                    table.RowGroups[0].Rows.Add(new TableRow());
                    var productRow = table.RowGroups[0].Rows[rowCount++];

                    // Each item needs exactly one fr-FR name; none or several make Single throw.
                    productRow.Cells.Add(new TableCell(new Paragraph(new Run(orderable.Names.Single(n => n.Culture == "fr-FR").Text))));
                    // Prices are formatted with the current culture.
                    productRow.Cells.Add(new TableCell(new Paragraph(new Run(orderable.Price.ToString()))));

                    clientTotal += orderable.Price;
                }

                // Two rows are added, but only the first gets the subtotal; the second stays empty
                // as a spacer. Example: 3 items fill rows 1 to 3, so rowCount is 4, the subtotal
                // lands in row 4, and row 5 is blank.
                table.RowGroups[0].Rows.Add(new TableRow());
                table.RowGroups[0].Rows.Add(new TableRow());
                var subtotalRow = table.RowGroups[0].Rows[rowCount];
                subtotalRow.FontWeight = FontWeights.Bold;
                subtotalRow.Cells.Add(new TableCell(new Paragraph(new Run(@"Sous total"))));
                subtotalRow.Cells.Add(new TableCell(new Paragraph(new Run(clientTotal.ToString()))));
                // Running grand total over all clients. An empty cart prints only the title and a
                // total of 0.
                total += clientTotal;

                document.Blocks.Add(table);
            }

            var totalTable = new Table()
            {
                FontSize = MAX_FONTSIZE*0.8,
                CellSpacing = 10
            };

            totalTable.Columns.Add(new TableColumn() { Width = new GridLength(PAGE_WIDTH * 0.65) });
            totalTable.Columns.Add(new TableColumn() { Width = new GridLength(PAGE_WIDTH * 0.35) });
            totalTable.RowGroups.Add(new TableRowGroup());
            totalTable.RowGroups[0].Rows.Add(new TableRow());
            totalTable.Margin = new Thickness(20, 0, 0, 0);

            // The first row is a dashed separator line above the Total row.
            totalTable.FontWeight = FontWeights.Bold;
            var row = totalTable.RowGroups[0].Rows[0];
            row.Cells.Add(new TableCell(new Paragraph(new Run(@"------------------------------------")))
            {
                TextAlignment = TextAlignment.Center
            });
            row.Cells.Add(new TableCell(new Paragraph(new Run(@"-------"))));

            totalTable.RowGroups[0].Rows.Add(new TableRow());
            var totalRow = totalTable.RowGroups[0].Rows[1];
            totalRow.Cells.Add(new TableCell(new Paragraph(new Run(@"Total"))));
            totalRow.Cells.Add(new TableCell(new Paragraph(new Run(total.ToString()))));

            document.Blocks.Add(totalTable);

            // FlowDocument implements IDocumentPaginatorSource explicitly, hence the cast to reach
            // its paginator.
            return ((IDocumentPaginatorSource)document).DocumentPaginator;
        }
    }
}
