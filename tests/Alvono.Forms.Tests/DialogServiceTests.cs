/*
 * Runs DialogService end to end on a text host. Run starts a TestApp under TextHost with scripted
 * console input and captures the console output. TestApp's OnStart builds the service and runs one
 * scenario, and each test then reads back the values the scenario stored and the transcript. Each
 * input line answers the next dialog that waits for one, so the lines must follow the order in
 * which the scenario opens its dialogs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alvono.Forms.Dialogs;
using Alvono.Forms.Dialogs.ItemTemplates;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xunit;

namespace Alvono.Forms.Tests
{
    /// <summary>Dialogs through DialogService on the stand-in's text host: the pages come from their XAML and are
    /// answered with the host's commands (tap, type), as a person at the till would.</summary>
    public class DialogServiceTests
    {
        class TestApp : Application
        {
            readonly Func<IDialogService, Task> _scenario;
            public Exception Error;
            public bool Done;

            public TestApp(Func<IDialogService, Task> scenario)
            {
                _scenario = scenario;
                // Loads the app resources from the embedded App.xaml, then shows a plain home page
                // for the dialogs to open over.
                using (var reader = new StreamReader(typeof(TestApp).Assembly.GetManifestResourceStream("App.xaml")))
                {
                    this.LoadFromXaml(reader.ReadToEnd());
                }
                MainPage = new ContentPage { Content = new Label { Text = "home" } };
            }

            /// <summary>
            /// OnStart is async void, so its exceptions would not reach the test; Error and Done
            /// record how the scenario ended instead.
            /// </summary>
            protected override async void OnStart()
            {
                var log = new TestLog();
                // Texts come from the test assembly's AppResources in en-US.
                var localizer = new Localizer("Alvono.Forms.Tests.Data.AppResources", typeof(TestApp).Assembly, "en-US");
                var dialogs = new DialogService(new MainThreadService(), localizer, log,
                    new NavigationService(new TestBuilder(localizer, log)), new CommandFactory(log));
                try { await _scenario(dialogs); Done = true; }
                catch (Exception e) { Error = e; }
            }
        }

        static string Run(Func<IDialogService, Task> scenario, params string[] input)
        {
            // The console and the synchronization context are process-wide. Both are saved here
            // and put back after the host returns, whatever the outcome.
            var context = SynchronizationContext.Current;
            var (stdin, stdout) = (Console.In, Console.Out);
            var output = new StringWriter();
            var app = new TestApp(scenario);
            // Input lines are joined with newlines and end with one, so the last answer is read as
            // a full line.
            Console.SetIn(new StringReader(string.Join("\n", input) + "\n"));
            Console.SetOut(output);
            try { TextHost.Run(app); }
            finally
            {
                Console.SetIn(stdin);
                Console.SetOut(stdout);
                SynchronizationContext.SetSynchronizationContext(context);
            }
            // A scenario error is rethrown with the whole transcript as its message. If Done is
            // still false, the host stopped before the scenario finished.
            if (app.Error != null) throw new Exception(output.ToString(), app.Error);
            Assert.True(app.Done, output.ToString());
            return output.ToString();
        }

        [Fact]
        public void Message_confirm_detail_and_progress()
        {
            bool confirmed = false, acknowledged = false, progressShown = false;
            // The four answers go, in order, to Message, Confirm, Detail and ShowOk; WithProgress
            // needs none.
            var output = Run(async d =>
            {
                await d.Message("Ticket stored", "Info");
                confirmed = await d.Confirm("Delete line?");
                await d.Detail("Receipt 42\nTotal 7.50", "Journal");
                acknowledged = await d.ShowOk("Paper low", dialogTitle: "Printer");
                await d.WithProgress(async () =>
                {
                    await Task.Yield();
                    // Checked while the work runs, after a yield: the progress popup must be the
                    // topmost modal page.
                    progressShown = Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is MessagePopupDialogPage;
                });
                Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
            }, "ok", "yes", "tap Close", "tap OK");

            Assert.Contains("Info: Ticket stored", output);
            Assert.Contains("Delete line?", output);
            Assert.True(confirmed);
            Assert.Contains("Receipt 42", output);
            Assert.True(acknowledged);
            Assert.True(progressShown);
        }

        [Fact]
        public void Inputs_refuse_values_outside_their_limits()
        {
            string name = null;
            int quantity = 0;
            decimal price = 0;
            bool cancelled = true;
            // Each rejected entry is answered by the next line. 11 is above 10, 1.234 has too many
            // decimals and 100.5 is above 100, so 7 and 12,5 are taken, the latter read as 12.5.
            // The final Cancel leaves Success false.
            var output = Run(async d =>
            {
                name = (await d.GetStringInput("Name")).Value;
                quantity = (await d.GetIntInput("Quantity", minValue: 1, maxValue: 10)).Value;
                price = (await d.GetDecimalInput("Price", maxValue: 100)).Value;
                cancelled = !(await d.GetIntInput("Quantity")).Success;
            }, "type InputEntry Alice",
               "type InputEntry 11", "type InputEntry 7",
               "type InputEntry 1.234", "type InputEntry 100.5", "type InputEntry 12,5",
               "tap Cancel");

            Assert.Equal("Alice", name);
            Assert.Equal(7, quantity);
            Assert.Equal(12.5m, price);
            Assert.True(cancelled);
            // The refusal texts as they appear in the transcript.
            Assert.Contains("ValueMustBeBetween* 1 - 10", output);
            Assert.Contains("MaxDecimalPlaces* 2", output);
        }

        /// <summary>
        /// Items for the templated select; the search below filters them on Remark.
        /// </summary>
        public class ParkedOrder
        {
            public DateTime Created { get; set; } = DateTime.UtcNow;
            public string Remark { get; set; }
            public string FirstItemName { get; set; }
            public decimal Amount { get; set; }
        }

        [Fact]
        public void Select_and_templated_select_with_search()
        {
            string fruit = null;
            ParkedOrder order = null;
            var orders = new List<ParkedOrder>
            {
                new ParkedOrder { Remark = "Table 4", FirstItemName = "Cola", Amount = 3m },
                new ParkedOrder { Remark = "Table 5", FirstItemName = "Beer", Amount = 7.5m },
                new ParkedOrder { Remark = "Takeaway", FirstItemName = "Fries", Amount = 2.5m },
            };
            var output = Run(async d =>
            {
                // Items are shown through the formatter, so BANANA is tapped, but the item itself
                // is returned.
                fruit = (await d.Select(new List<string> { "apple", "banana" }, f => f.ToUpperInvariant(), title: "Fruit")).Value;
                // A null search text is treated as empty, which matches every order.
                order = (await d.Select(orders, new DataTemplate(typeof(ParkedOrderItemTemplate)),
                    searchFunc: text => orders.Where(o => o.Remark.Contains(text ?? "")).ToList(), placeHolder: "Search")).Value;
            }, "tap BANANA", "type Search Table", "tap Table 5");

            Assert.Equal("banana", fruit);
            Assert.Same(orders[1], order);
            Assert.Contains("Takeaway", output);
            // Only the output after the last templated page header shows the list after the search
            // for "Table".
            var searched = output.Substring(output.LastIndexOf("=== SelectTemplatedDialogPage", StringComparison.Ordinal));
            Assert.Contains("Table 4", searched);
            Assert.DoesNotContain("Takeaway", searched);
        }
    }
}
