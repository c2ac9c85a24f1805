namespace VeltaZa.Common.Models.VeltaZa.Enums
{
    /// <summary>
    /// The numbers start at 1, so the default 0 names no location type.
    /// </summary>
    public enum LocationType
    {
        Shop = 1,
        Restaurant = 2,
        Virtual = 3, // an OTC location (otc = our trade city). It is Virtual, because it is offline/online location where we have no particular physical pos -> slaves can't sync from this locationy
        Boat = 4,
        Bus = 5
    }
}
