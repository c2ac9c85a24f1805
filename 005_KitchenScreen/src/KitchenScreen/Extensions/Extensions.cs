/*
 * Reads a device's app settings by deserializing its ApplicationConfiguration JSON into T, giving
 * null when the string is null or empty.
 */
using System;
using System.Collections.Generic;
using Lantetec.Domain.Data;
using Newtonsoft.Json;

namespace KitchenScreen.Extensions
{
    public static class Extensions
    {
        public static T GetApplicationConfiguration<T>(this Device device) where T : class
            => string.IsNullOrEmpty(device.ApplicationConfiguration) ? null : JsonConvert.DeserializeObject<T>(device.ApplicationConfiguration);
    }
}
