/*
 * View model for a time clock screen that offers clock-in and clock-out tiles, plus break start
 * and break end tiles when the user has the time-break access code. InitializeAsync builds the
 * tiles from User, so User must be assigned first or the access check throws. Each tile creates a
 * POS ticket carrying a time clock object and stores it through the ticket storage. It then shows
 * either a translated failure message or a confirmation with the user's name and the current time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.Forms.ViewModels.Base;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Alvono.Base.Base.Enums;

namespace Lantetec.Domain.ViewModels
{
    public class TimeRegistrationViewModel : ViewModelBase
    {
        private readonly ILocalizer _localizer;
        private readonly IDialogService _dialogService;
        private readonly IGlobalState _globalState;
        private readonly IPosTicketStorage _posTicketStorage;

        /// <summary>
        /// Tiles appear in array order; this set is used when the user may take breaks.
        /// </summary>
        private readonly TicketTypeEnum[] _timeClockOptionsWithBreak =
        {
            TicketTypeEnum.ClockIn,
            TicketTypeEnum.ClockOut,
            TicketTypeEnum.BreakStart,
            TicketTypeEnum.BreakEnd
        };

        private readonly TicketTypeEnum[] _timeClockOptionsWithoutBreak =
        {
            TicketTypeEnum.ClockIn,
            TicketTypeEnum.ClockOut,
        };

        private TileMenuSource _options;
        private User _user;

        public TimeRegistrationViewModel(ILocalizer localizer, IDialogService dialogService, IGlobalState globalState, IPosTicketStorage posTicketStorage)
        {
            _localizer = localizer;
            _dialogService = dialogService;
            _globalState = globalState;
            _posTicketStorage = posTicketStorage;
        }

        public TileMenuSource Options
        {
            get => _options;
            private set
            {
                if (Equals(_options, value)) return;
                _options = value;
                RaisePropertyChanged();
            }
        }

        public User User
        {
            get => _user;
            set
            {
                if (Equals(_user, value)) return;
                _user = value;
                RaisePropertyChanged();
            }
        }

        public override Task InitializeAsync()
        {
            RegisterTimeClock();
            return Task.CompletedTask;
        }

        private void RegisterTimeClock(TicketTypeEnum? ticketTypeEnum = null)
        {
            // Tiles are built only when no ticket type is given, which is how InitializeAsync
            // calls this method.
            if (ticketTypeEnum == null)
            {
                var timeclockOptions =
                    User.HasAccess(PosAccessCodeEnum.UseTimeBreaks.ToIntString()) ?
                        _timeClockOptionsWithBreak :
                        _timeClockOptionsWithoutBreak;

                Options = new TileMenuSource();
                // Each tile's lambda reads User when the tile is tapped, not when the menu is
                // built, so a later change of User is what goes into the ticket.
                Options.AddMenuItems(timeclockOptions.Select(x =>
                    new TileMenuItem(async () => await RegisterAsync(x, User), LocalizeTimeClockOptions(x))));

            }
        }

        private async Task RegisterAsync(TicketTypeEnum ticketTypeEnum, User user)
        {
            // The ticket takes the shift, company, location and device ids from global state, and
            // the id, name and number from the user.
            var ticket =
                new PosTicket(ticketTypeEnum, 0, _globalState.ShiftId, user.Id, user.Name, _globalState.CompanyId, _globalState.LocationId, _globalState.DeviceId, _globalState.Location.Number, user.Number);

            // The time clock object's clock type is derived from the ticket type, so the ticket
            // and its time clock record the same action.
            var timeClock = new PosTicketTimeClock(user.Id, user.Name, user.Number, PosTicketTimeClock.ClockTypeFrom(ticketTypeEnum));
            ticket.Objects.Add(timeClock);

            var result = await _posTicketStorage.StorePosTicket(ticket);
            // A failed store stops here, so no confirmation is shown for a ticket that was not
            // saved.
            if (!result)
            {
                await _dialogService.MessageTranslated("OperationFailed", "Message", "OK");
                return;
            }

            await _dialogService.Message($"{GetMessage(ticketTypeEnum, user)} {GlobalConstants.FormatTime(DateTime.Now)}", "", "");
        }

        private string GetMessage(TicketTypeEnum ticketTypeEnum, User user)
        {
            switch (ticketTypeEnum)
            {
                // Each translated text is a format string whose {0} receives the user name. A
                // ticket type outside these four cases yields an empty message, so the dialog
                // shows just the time.
                case TicketTypeEnum.ClockIn: return string.Format(_localizer.Translate("TimeRegistrationClockInMessage"), user.Name);
                case TicketTypeEnum.ClockOut: return string.Format(_localizer.Translate("TimeRegistrationClockOutMessage"), user.Name);
                case TicketTypeEnum.BreakStart: return string.Format(_localizer.Translate("TimeRegistrationBreakStartMessage"), user.Name);
                case TicketTypeEnum.BreakEnd: return string.Format(_localizer.Translate("TimeRegistrationBreakEndMessage"), user.Name);
                default:
                    return string.Empty;
            }
        }

        private string LocalizeTimeClockOptions(TicketTypeEnum type)
        {
            // Maps each type to its tile caption key; any other type gets an empty caption.
            if (type == TicketTypeEnum.ClockIn)
                return _localizer.Translate("TimeClockIn");
            if (type == TicketTypeEnum.ClockOut)
                return _localizer.Translate("TimeClockOut");
            if (type == TicketTypeEnum.BreakStart)
                return _localizer.Translate("TimeClockBreakStart");
            if (type == TicketTypeEnum.BreakEnd)
                return _localizer.Translate("TimeClockBreakEnd");
            return "";
        }
    }
}
