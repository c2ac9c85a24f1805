/*
 * Authorizes, selects, logs in and logs out users, keeping the shared global state's logged-user
 * list in step with stored sign-on and sign-off tickets. Login and logout first build and store a
 * POS ticket, and change global state only when storage succeeds, so a failed store leaves the
 * signed-in users as they were. How a user is selected depends on the MultiSignOn mode, and a
 * cancelled dialog yields null throughout.
 */
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Common.Enums;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Enums;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    public class UserService : IUserService
    {
        private readonly IGlobalState _globalState;
        private readonly IDialogService _dialogService;
        private readonly IPosTicketStorage _posTicketStorage;
        private readonly ILogService _logService;

        public UserService(IModalPageService modalPageService, IGlobalState globalState, IDialogService dialogService, IPosTicketStorage posTicketStorage, ILogService logService)
        {
            ModalPageService = modalPageService;
            _globalState = globalState;
            _dialogService = dialogService;
            _posTicketStorage = posTicketStorage;
            _logService = logService;
        }

        public IModalPageService ModalPageService { get; }

        /// <summary>
        /// Returns the user from the authentication dialog, or null when that dialog does not
        /// succeed; dialogTitle is not passed on.
        /// </summary>
        public async Task<User> AuthorizeUser(string dialogTitle)
        {
            var modalResult = await ModalPageService.ShowAuthDialogPage();
            if (!modalResult.DialogResultSuccess)
            {
                return null;
            }

            return modalResult.User;
        }

        public async Task<User> SelectLoggedUser(string dialogTitle)
        {
            if (_globalState.MultiSignOn == MultiSignOnEnum.None)
            {
                // a self-checkout has no sign-on: its default user is the logged user
                return _globalState.LoggedUsers.FirstOrDefault() ?? _globalState.LoggedUser;
            }

            if (_globalState.MultiSignOn == MultiSignOnEnum.Double)
            {
                // Double mode authenticates a user afresh each time instead of choosing from
                // LoggedUsers.
                var authUserResult = await ModalPageService.ShowAuthDialogPage(true);
                if (!authUserResult.DialogResultSuccess)
                {
                    return null;
                }

                return authUserResult.User;
            }

            if (_globalState.MultiSignOn == MultiSignOnEnum.Full)
            {
                // With no one signed in, the user is told so and null is returned.
                if (!_globalState.LoggedUsers.Any())
                {
                    await _dialogService.MessageTranslated("NoUserSignedIn");
                    return null;
                }

                var selectResult = await _dialogService.Select(_globalState.LoggedUsers);
                if (!selectResult.Success)
                {
                    return null;
                }

                return selectResult.Value;
            }

            // Any other mode value selects no user.
            return null;
        }


        /// <summary>
        /// The caller must pass a non-null user; its Id, Name and Number are read at once.
        /// </summary>
        public async Task<bool> LoginUser(User user)
        {
            var posTicket = PosTicketBuilder.CreatePosTicket(_globalState, TicketTypeEnum.SignOn, user.Id, user.Name, user.Number);

            // One timestamp feeds the ticket's local and UTC sign-on times and LoginTime, which
            // LogoutUser later copies into the sign-off ticket.
            var loginTime = System.DateTime.Now;
            posTicket.Objects.Add(new PosTicketSignOn
            {
                UserId = user.Id,
                UserName = user.Name,
                UserNumber = user.Number,
                ShiftId = _globalState.ShiftId,
                SignOnTime = loginTime,
                SignOnTimeUtc = loginTime.ToUniversalTime(),
            });

            var ticketIsStored = await _posTicketStorage.StorePosTicket(posTicket);
            if (!ticketIsStored)
            {
                return false;
            }

            _globalState.LoggedUser = user;
            // No duplicate check: logging the same user in twice adds two entries, and LogoutUser
            // removes only the first match by Id.
            _globalState.LoggedUsers.Add(user);
            _globalState.UpdateLoggedUsers();
            _globalState.LoginTime = loginTime;

            _logService.Information<UserService>(this, "User " + user.Name + " logged in");
            return true;
        }

        public async Task<bool> LogoutUser(User user)
        {
            if (user == null)
            {
                return false;
            }

            var posTicket = PosTicketBuilder.CreatePosTicket(_globalState, TicketTypeEnum.SignOff, user.Id, user.Name, user.Number);
            // If no LoginTime is recorded, the sign-on times fall back to DateTime.MinValue.
            posTicket.Objects.Add(new PosTicketSignOff
            {
                ShiftId = _globalState.ShiftId,
                UserId = user.Id,
                UserName = user.Name,
                UserNumber = user.Number,
                SignOnTime = _globalState.LoginTime ?? System.DateTime.MinValue,
                SignOnTimeUtc = (_globalState.LoginTime ?? System.DateTime.MinValue).ToUniversalTime(),
                SignOffTime = System.DateTime.Now,
                SignOffTimeUtc = System.DateTime.UtcNow,
            });

            var ticketIsStored = await _posTicketStorage.StorePosTicket(posTicket);
            if (!ticketIsStored)
            {
                return false;
            }

            // LoggedUser and LoginTime are cleared even when the user logging out is not the
            // current LoggedUser.
            _globalState.LoggedUser = null;
            _globalState.LoginTime = null;
            // Matched by Id, so a different User instance with the same Id is still removed.
            var item = _globalState.LoggedUsers.FirstOrDefault(x => x.Id == user.Id);
            if (item != null)
            {
                _globalState.LoggedUsers.Remove(item);
            }

            _globalState.UpdateLoggedUsers();
            _logService.Information<UserService>(this, $"User {user.Id} logged out");

            return true;
        }
    }
}
