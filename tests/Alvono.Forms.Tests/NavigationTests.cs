/*
 * Drives NavigationService and CommandFactory as the apps do. Navigating to a view model must show
 * the page named after it, with the view model bound and initialised. A command whose action
 * throws must log the exception instead of passing it on.
 */
using System;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Services;
using Alvono.Forms.ViewModels.Base;
using Xamarin.Forms;
using Xunit;

namespace Alvono.Forms.Tests
{
    public class ProbeViewModel : ViewModelBase
    {
        public bool Initialized;
        public override Task InitializeAsync() { Initialized = true; return Task.CompletedTask; }
    }

    public class ProbePage : ContentPage { }

    public class NavigationTests
    {
        [Fact]
        public async Task A_view_model_is_shown_on_the_page_named_after_it()
        {
            // Creating the Application makes it current. The cast below shows that navigation
            // replaces its MainPage with a NavigationPage.
            var app = new Application { MainPage = new ContentPage() };
            var navigation = new NavigationService(new TestBuilder());

            // The value set by the configure action is read back from the first page. The second
            // call pushes another page of the same kind on top.
            await navigation.NavigateAsync<ProbeViewModel>(vm => vm.Location = "Gate 4");
            await navigation.NavigateAsync<ProbeViewModel>();

            var stack = ((NavigationPage)app.MainPage).Navigation.NavigationStack;
            Assert.Equal(2, stack.Count);
            var first = Assert.IsType<ProbeViewModel>(Assert.IsType<ProbePage>(stack[0]).BindingContext);
            Assert.True(first.Initialized);
            Assert.Equal("Gate 4", first.Location);

            await navigation.GoBackAsync();
            Assert.Single(app.MainPage.Navigation.NavigationStack);
        }

        [Fact]
        public void A_failing_command_is_logged_not_thrown()
        {
            var log = new TestLog();
            var command = new CommandFactory(log).CreateCommand<NavigationTests>("Pay", () => throw new InvalidOperationException("terminal offline"));

            command.Execute(null);

            // The log line carries the command name and the exception's message, which is how the
            // failure is traced back to Pay.
            Assert.Contains(log.Lines, l => l.StartsWith("EXC") && l.Contains("Pay") && l.Contains("terminal offline"));
        }
    }
}
