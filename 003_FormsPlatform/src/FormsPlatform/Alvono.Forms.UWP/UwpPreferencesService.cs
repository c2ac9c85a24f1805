/*
 * Exposes the shared LocalPreferencesService unchanged under a UWP type.
 */
using Alvono.Forms.Services;

namespace Alvono.Forms.UWP
{
    public class UwpLocalPreferencesService : LocalPreferencesService
    {
    }
}
