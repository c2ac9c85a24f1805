/*
 * Lets the user pick another company location from a dialog and stores it in the global state.
 * ChangeLocation first checks the global switch and then lists the locations by Number, with the
 * current one preselected. It returns true only after it has written the id and name of a
 * different location. It returns false when the switch is off, the dialog is cancelled, nothing is
 * chosen or the current location is picked again.
 */
using System.Linq;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    /// <summary>Moves the till to another location of the company (the home menu's ChangeLocation), while the open sale has no lines.</summary>
    public class LocationService
    {
        private readonly IGlobalState _globalState;
        private readonly IDialogService _dialogService;
        private readonly ILocalizer _localizer;
        private readonly IRepository<Location> _locationRepository;

        public LocationService(IGlobalState globalState, IDialogService dialogService, ILocalizer localizer, IRepository<Location> locationRepository)
        {
            _globalState = globalState;
            _dialogService = dialogService;
            _localizer = localizer;
            _locationRepository = locationRepository;
        }

        public async Task<bool> ChangeLocation()
        {
            if (!_globalState.IsEnabledChangeLocation)
            {
                await _dialogService.MessageTranslated("ChangeLocationNotAllowed");
                return false;
            }

            // If LocationId matches none of these rows, FirstOrDefault gives null and the dialog
            // opens with nothing preselected.
            var locations = _locationRepository.GetAll().OrderBy(l => l.Number).ToList();
            var selected = await _dialogService.Select(locations, l => $"{l.Number} {l.Name}",
                locations.FirstOrDefault(l => l.Id == _globalState.LocationId), _localizer.Translate("ChangeLocation"));
            // Picking the location already in use counts as no change, so the caller gets false
            // and has nothing to reload.
            if (!selected.Success || selected.Value == null || selected.Value.Id == _globalState.LocationId)
            {
                return false;
            }

            // Id and name are written together so that the stored name always belongs to the
            // stored id.
            _globalState.LocationId = selected.Value.Id;
            _globalState.LocationName = selected.Value.Name;
            return true;
        }
    }
}
