/*
 * Declares a single method that repositories implement to load their cache.
 */
namespace Lantetec.Domain.Interfaces
{
    public interface ICachedRepository
    {
        void LoadCache();
    }
}
