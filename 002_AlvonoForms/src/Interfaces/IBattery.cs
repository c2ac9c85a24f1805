/*
 * Read-only view of the device battery's charge, charging state and capacity.
 */
namespace Alvono.Forms.Interfaces
{
    public interface IBattery
    {
        double ChargeLevel { get; }
        bool IsCharging { get; }
        double BatteryCapacity { get; }
    }
}
