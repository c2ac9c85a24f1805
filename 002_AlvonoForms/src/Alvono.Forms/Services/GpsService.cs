/*
 * Gets the device's last known position after checking location-when-in-use permission and
 * requesting it if not granted. The work is posted to the main thread, and a TaskCompletionSource
 * carries its outcome back to the caller's task. A granted request with a cached position yields
 * its coordinates. Granted without a position yields an empty GeoLocation, and a denial or
 * exception yields null.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Alvono.Forms.Services
{
    public class GpsService : IGps
    {
        public Task<GeoLocation> GetLocationAsync()
        {
            try
            {
                var tcs = new TaskCompletionSource<GeoLocation>();
                // BeginInvokeOnMainThread returns at once, so tcs.Task completes only when the
                // posted lambda reaches a TrySetResult call.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                    var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                    if (status != PermissionStatus.Granted)
                    {
                        status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                    }

                    if (status == PermissionStatus.Granted)
                    {
                        var lastKnownLocation = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
                        if (lastKnownLocation != null)
                        {
                            tcs.TrySetResult(new GeoLocation()
                            {
                                Latitude = lastKnownLocation.Latitude,
                                Longitude = lastKnownLocation.Longitude
                            });
                        }
                        else
                        {
                            // An empty GeoLocation means permission was granted but no position
                            // was cached, which differs from the null result.
                            tcs.TrySetResult(new GeoLocation());
                        }

                    }
                    else
                    {
                        tcs.TrySetResult(null);
                    }
                    }
                    catch (Exception)
                    {
                        // Errors from the permission or geolocation calls complete the task with
                        // null instead of leaving it unfinished.
                        tcs.TrySetResult(null);
                    }
                });
                return tcs.Task;
            }
            catch (Exception)
            {
                return null;
            }

        }
    }
}
