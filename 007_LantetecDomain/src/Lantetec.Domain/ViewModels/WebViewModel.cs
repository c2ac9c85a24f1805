/*
 * Web page view model with a close command that navigates back and a base URI derived from the
 * global web URL.
 */
using System.Windows.Input;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.ViewModels.Base;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.ViewModels
{
    public class WebViewModel : ViewModelBase
    {
        private readonly IGlobalState _globalState;

        public WebViewModel(IGlobalState globalState,
            INavigationService navigationService,
            ICommandFactory commandFactory)
        {
            _globalState = globalState;
            CloseCommand = commandFactory.CreateCommand<WebViewModel>("Close", async () =>
            {
                await navigationService.GoBackAsync();
            });
        }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// TrimEnd removes any trailing run of the characters a, p and i, so a URL ending in /api
        /// becomes one ending in a slash.
        /// </summary>
        public string BosUri => _globalState.WebUrl.TrimEnd('a', 'p', 'i');
    }
}
