/*
 * Supplies typed default settings by key, lets a named environment's config replace them, and
 * exposes the solution configuration.
 */
using Lantetec.Domain.Configuration;

namespace Lantetec.Domain.Interfaces
{
    public interface IGlobalStateConfig
    {
        T GetDefaultValue<T>(string keyName, T defaultValue = default(T));

        void ReplaceDefaultValuesFromEnvironmentConfig(string environment);

        SolutionConfig SolutionConfig { get; }
    }
}
