using System;

namespace Lantetec.Domain.Attributes
{
    /// <summary>Marks a global-state member that is not one of the device's settings (not listed or copied with them).</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
    public class CustomIgnoreAttribute : Attribute
    {
    }
}
