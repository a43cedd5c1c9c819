/*
 * Drives the plug-in by hand. Main builds a FrontHost over a data folder, loads the plug-in, and
 * passes each non-blank line from standard input, split on spaces and tabs, to Run until input
 * ends or a quit line arrives. Run picks a command by its first word and its word count, and
 * prints any line that fits no command as unknown. Orders and products are named by words, and
 * WordId maps each word to a fixed Guid, so the same word reaches the same host order and product
 * id in every command. Print turns the sale and refund arguments into a ChequeTask for the host's
 * cheque processors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.ExciseStampControlPlugin;
using Resto.Front.Api.Host;

namespace Example
{
    /// <summary>
    /// Plays the host program: loads the plug-in, then runs the cashier's commands from standard
    /// input, one a line, and prints what the host shows.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // Without an argument the folder is data, which FrontHost resolves to a full path
            // against the current directory.
            var host = new FrontHost(args.Length > 0 ? args[0] : "data", Console.Out);
            host.Load(() => new ExciseStampControlPlugin());
            string line;
            // Because of Trim, a quit line with surrounding spaces also ends the loop; quit
            // followed by other words goes to Run and prints as an unknown command.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0)
                    Run(host, words);
            }

            host.Unload();
            // A nonzero count means the plug-in's Dispose left cheque processors, external
            // operations or subscriptions registered.
            Console.WriteLine($"unloaded, {host.Registrations} registrations left");
        }

        private static void Run(FrontHost host, string[] words)
        {
            switch (words[0])
            {
                case "terminal" when words.Length == 2:
                    // Only the word main sets the flag; any other word clears it.
                    host.Settings.IsMainTerminal = words[1] == "main";
                    break;
                case "culture" when words.Length == 2:
                    var culture = new CultureInfo(words[1]);
                    host.ChangeCulture(culture, culture);
                    break;
                case "add" when words.Length > 3:
                    // The form is add ORDER PRODUCT STAMP..., with one item per stamp: add t1 beer
                    // A B adds two beer items to order t1, with commodity marks A and B.
                    var order = host.GetOrder(WordId(words[1]), words[1]);
                    try
                    {
                        host.AddOrderItems(order, words.Skip(3).Select(stamp => (IOrderRootItem)new ProductItem(words[2], stamp)).ToList());
                        Console.WriteLine($"added to {words[1]}");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"add to {words[1]} refused: {ex.Message}");
                    }

                    break;
                case "sale" when words.Length > 2:
                    Print(host, words[1], null, words.Skip(2));
                    break;
                case "refund" when words.Length > 3:
                    Print(host, words[1], words[2], words.Skip(3));
                    break;
                default:
                    Console.WriteLine("unknown command: " + string.Join(" ", words));
                    break;
            }
        }

        /// <summary>
        /// Prints a cheque of the order; each item is PRODUCT:STAMP[,STAMP...][:CODE].
        /// </summary>
        private static void Print(FrontHost host, string order, string pastOrder, IEnumerable<string> items)
        {
            // The cheque counts as a refund only when a past order word was given.
            var chequeTask = new ChequeTask { OrderId = host.GetOrder(WordId(order), order).Id, IsRefund = pastOrder != null };
            foreach (var item in items)
            {
                // For example, beer:A,B:4820 gives product beer with marks A and B and commodity
                // code 4820; beer alone gives no marks and a null code; parts after the third are
                // ignored.
                var parts = item.Split(':');
                chequeTask.Sales.Add(new ChequeSale
                {
                    ProductId = WordId(parts[0]),
                    Name = parts[0],
                    CommodityCode = parts.Length > 2 ? parts[2] : null,
                    UkraineChequeSaleData = new UkraineChequeSaleData
                    {
                        MarkingCodes = parts.Length > 1 ? parts[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList() : new List<string>()
                    }
                });
            }

            try
            {
                // For a refund, the past order id is WordId of its word, the same id GetOrder
                // would give that order.
                host.PrintCheque(chequeTask, new CashRegisterChequeExtensions { PastOrderId = pastOrder == null ? (Guid?)null : WordId(pastOrder) });
                Console.WriteLine($"cheque {order} printed");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"cheque {order} refused: {ex.Message}");
            }
        }

        /// <summary>
        /// The same word gives the same id in every run.
        /// </summary>
        private static Guid WordId(string word)
        {
            // An MD5 hash is 16 bytes, the exact length the Guid constructor requires; it serves
            // here only as a fixed mapping from a word to an id.
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(word)));
        }
    }
}
