using System;

namespace Lantetec.Domain.Services
{
    /// <summary>What the location (GPS) background task reports to those who follow it.</summary>
    public class LocationChangedEventArgs : EventArgs
    {
    }
}
