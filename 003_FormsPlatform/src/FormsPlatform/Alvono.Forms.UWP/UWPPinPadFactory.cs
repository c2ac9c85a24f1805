/*
 * Builds one pin pad service for each configured EFT provider and returns them by provider name.
 * Init must run first, because it fills the provider map and sets the flag that GetPinPadService
 * checks. Six external terminal types share ExternalPinPadService, while IZettleMobile and
 * SixMobile get their own implementations. A lookup falls back to the only registered service when
 * the name does not match.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Common.Enums;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.PinPadServices.Six;

namespace Alvono.Forms.UWP
{
    public class UWPPinPadFactory : IPinPadFactory
    {
        /// <summary>
        /// Keyed by each provider's Name. Init replaces the map, so calling it again discards
        /// earlier services.
        /// </summary>
        private Dictionary<string, IPinPadService> _providers;
        /// <summary>
        /// Becomes true as soon as any provider is registered. It does not mean every configured
        /// provider succeeded.
        /// </summary>
        private bool _isAllInitialized;

        /// <summary>
        /// Returns true only when at least one provider was registered and every type was
        /// recognised. A null EftProviders list returns false. One unknown type makes Init return
        /// false, but the known providers stay available for lookup.
        /// </summary>
        public bool Init(ILogService logService, IGlobalState globalState, IDialogService dialogService,
            Alvono.Forms.Localization.ILocalizer localizer)
        {
            _providers = new Dictionary<string, IPinPadService>();
            _isAllInitialized = false;
            bool allKnown = true;
            if (globalState.EftProviders != null)
            {
                foreach (DeviceEftProvider eftProvider in globalState.EftProviders)
                {
                    logService.Information(this, $"Type {eftProvider.ProviderType}", nameof(Init));
                    IPinPadService pinPadService;
                    switch (eftProvider.ProviderType)
                    {
                        // All six types build the same ExternalPinPadService, which receives
                        // ProviderType so it can tell them apart.
                        case EftProviderType.Generic:
                        case EftProviderType.IngenicoIpp320:
                        case EftProviderType.Worldline:
                        case EftProviderType.CCV:
                        case EftProviderType.Sepay:
                        case EftProviderType.Adyen:
                            pinPadService = new ExternalPinPadService(logService, globalState, dialogService, localizer, eftProvider.ProviderType);
                            pinPadService.PinPadServiceName = eftProvider.Name;
                            // Dictionary.Add throws ArgumentException if two providers share a
                            // Name, and that stops Init partway through the loop.
                            _providers.Add(eftProvider.Name, pinPadService);
                            _isAllInitialized = true;
                            break;

                        case EftProviderType.IZettleMobile:
                            pinPadService = new StandalonePinPadService(globalState);
                            pinPadService.PinPadServiceName = eftProvider.Name;
                            _providers.Add(eftProvider.Name, pinPadService);
                            _isAllInitialized = true;
                            break;
                        
                        case EftProviderType.SixMobile:
                            pinPadService = new SixPinPadService(localizer, dialogService, logService, globalState);
                            pinPadService.PinPadServiceName = eftProvider.Name;
                            _providers.Add(eftProvider.Name, pinPadService);
                            _isAllInitialized = true;
                            break;

                        default:
                            logService.Warning(this, $"Unknown type {eftProvider.ProviderType}", nameof(Init));
                            allKnown = false;
                            break;
                    }
                }
            }

            return _isAllInitialized && allKnown;
        }

        /// <summary>
        /// An exact name match wins. With no match and exactly one provider registered, that
        /// provider is returned whatever the name: with only "A" registered, asking for "B" returns
        /// A. Otherwise, or before a successful registration, it throws ApplicationException. A
        /// null name makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public IPinPadService GetPinPadService(string name)
        {
            if (_isAllInitialized)
            {
                if (_providers.ContainsKey(name))
                {
                    return _providers[name];
                }

                if (_providers.Count == 1)
                {
                    return _providers[_providers.Keys.First()];
                }
                else
                {
                    throw new System.ApplicationException($"Card payment app with name {name} not initialized!");
                }
            }
            else
            {
                throw new System.ApplicationException($"Card payment app with name {name} not initialized!");
            }
        }


        public IPinPadService GetPinPadService(int requestCode)
        {
            throw new System.NotImplementedException();
        }
    }
}
