/*
 * Declares a single Navigated callback with no arguments and no result.
 */
namespace Alvono.Forms.Interfaces
{
    public interface IViewInitialize
    {
        void Navigated();
    }
}
