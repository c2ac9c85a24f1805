/*
 * Gets the device's location asynchronously as a GeoLocation.
 */
using System.Threading.Tasks;

using Alvono.Forms.Models;

namespace Alvono.Forms.Interfaces
{
   
    public interface IGps
    {
        Task<GeoLocation> GetLocationAsync();
        
    }
}
