/*
 * Resolves a PIN to a user through the repository, then rejects, in order, an unknown PIN and a
 * disabled account before asking the user service to sign the user on. Every failure comes back as
 * a translated message, and null means success. A user already in the global state's signed-on
 * list is only made the current user again, with no second call to the user service.
 */
using System.Linq;
using System.Threading.Tasks;
using Alvono.Forms.Localization;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;

namespace Lantetec.Domain.Services
{
    /// <summary>Signs a user on by PIN; answers the message to show, or null when the user is signed on.</summary>
    public class LoginService
    {
        private readonly IUserRepository _userRepository;
        private readonly IUserService _userService;
        private readonly IGlobalState _globalState;
        private readonly ILocalizer _localizer;

        public LoginService(IUserRepository userRepository, IUserService userService, IGlobalState globalState, ILocalizer localizer)
        {
            _userRepository = userRepository;
            _userService = userService;
            _globalState = globalState;
            _localizer = localizer;
        }

        public async Task<string> LoginAsync(string pinCode)
        {
            // A null or empty PIN skips the repository and gets the not-found message.
            var user = string.IsNullOrEmpty(pinCode) ? null : _userRepository.Login(pinCode);
            if (user == null)
            {
                return _localizer.Translate("PincodeNotFound");
            }
            if (user.IsDisabled)
            {
                return _localizer.Translate("YourAccountWasDisabled");
            }
            if (_globalState.LoggedUsers.Any(u => u.Id == user.Id))
            {
                _globalState.LoggedUser = _globalState.LoggedUsers.First(u => u.Id == user.Id);
                return null;
            }
            // A false result from the user service becomes the generic failure message.
            return await _userService.LoginUser(user) ? null : _localizer.Translate("OperationFailed");
        }
    }
}
