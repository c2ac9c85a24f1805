using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    /// <summary>Signs a user off: the one given (a disabled account), else the user at the till.</summary>
    public class LogoutService
    {
        private readonly IUserService _userService;
        private readonly IGlobalState _globalState;

        public LogoutService(IUserService userService, IGlobalState globalState)
        {
            _userService = userService;
            _globalState = globalState;
        }

        public Task<bool> LogoutAsync(User user = null)
        {
            return _userService.LogoutUser(user ?? _globalState.LoggedUser);
        }
    }
}
