namespace Alvono.Base.Base.Enums;

public enum SaleTypes
{
    Turnover = 0, //Nutsautomaat ook
    OnInvoice = 1, // Op rekening klant of leverencier
    OnAccount = 2 // Op rekening medewerker
}
