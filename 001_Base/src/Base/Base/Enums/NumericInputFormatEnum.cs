namespace Alvono.Base.Base.Enums
{
    public enum NumericInputFormatEnum
    {
        Decimal = 0,     // full float (1,30)
        Cents = 1,       // centemant (131)
        NoDecimal = 2    // whole numbers only
    }
}
