using System.Linq;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    /// <summary>Moves the device to another of the company's locations (synced from the back office), by its number:
    /// the global state then holds that location and starts a new shift there.</summary>
    public class LocationService
    {
        private readonly IGlobalState _globalState;
        private readonly IRepository<Location> _locationRepository;
        private readonly IDialogService _dialogService;
        private readonly ILocalizer _localizer;

        public LocationService(IGlobalState globalState, IRepository<Location> locationRepository, IDialogService dialogService, ILocalizer localizer)
        {
            _globalState = globalState;
            _locationRepository = locationRepository;
            _dialogService = dialogService;
            _localizer = localizer;
        }

        public async Task ChangeLocation()
        {
            var input = await _dialogService.GetIntInput(_localizer.Translate("LocationNumber"), "", _localizer.Translate("ChangeLocation"));
            if (!input.Success)
            {
                return;
            }

            var location = _locationRepository.GetAll().FirstOrDefault(l => l.Number == input.Value);
            if (location == null)
            {
                await _dialogService.MessageTranslated("LocationNotFound");
                return;
            }

            if (location.Id != _globalState.LocationId)
            {
                _globalState.LocationId = location.Id;
                _globalState.LocationName = location.Name;
                _globalState.ShiftId++;
            }
        }
    }
}
