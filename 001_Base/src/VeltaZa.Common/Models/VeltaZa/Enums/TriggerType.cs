namespace VeltaZa.Common.Models.VeltaZa.Enums
{
    /// <summary>
    /// Same values as the first three SaleModel TriggerTypes, which also has 4 and 5.
    /// </summary>
    public enum TriggerType
    {
        BarcodeScan = 1,    // selector have ITEM scope
        BarcodePattern = 2, // selector have Pattern scope
        ManualAction = 3    // only manual action
    }
}
