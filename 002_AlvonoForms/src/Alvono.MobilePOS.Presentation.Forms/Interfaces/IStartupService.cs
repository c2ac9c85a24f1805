/*
 * One call that asks for the app to be added to startup.
 */
namespace Alvono.Forms.Interfaces
{
  public interface IStartupService
  {
    void RequestAddToStartup();
  }
}
