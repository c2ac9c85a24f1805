/*
 * Builds the application-information block sent in each payment's sale data. It combines fixed
 * merchant-application and external-platform names and versions with the host operating system's
 * platform and version string. The logical POS ID is the merchant device reference. Each call
 * creates a new object.
 */
using Adyen.Model.ApplicationInformation;
using System;

namespace Lantetec.Domain.EftDevices.AdyenEftDevice
{
    class PluginApplicationInfo
    {
        public static ApplicationInfo CreateApplicationInfo(string logicalPOSID)
        {
            ApplicationInfo applicationInfo = new ApplicationInfo()
            {
                MerchantApplication = new CommonField()
                {
                    Name = "GallaVel",
                    Version = "4.0"
                },
                ExternalPlatform = new ExternalPlatform()
                {
                    Integrator = "Alvono",
                    Name = "Fenritix",
                    Version = "4.0"
                },
                MerchantDevice = new MerchantDevice()
                {
                    Os = Environment.OSVersion.Platform.ToString(),
                    OsVersion = Environment.OSVersion.VersionString,
                    Reference = logicalPOSID
                }
            };

            return applicationInfo;
        }
    }
}
