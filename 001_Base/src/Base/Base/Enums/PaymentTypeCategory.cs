namespace Alvono.Base.Base.Enums
{
    public enum PaymentTypeCategory
    {
        /// <summary>
        /// Values are not continuous: Order is 7, Other is 20 and PaymentGift is 30. They also
        /// differ from PaymentTypeEnum, where Invoice is 6.
        /// </summary>
        Cash = 1,               // Kontanten (te tellen lade)
        Eft = 2,                // Pinautomaat
        Invoice = 3,            // Op rekening van klant
        OnAccount = 4,          // Op rekening van werknemer, klant
        Voucher = 5,            // Elektronisch cadeau
        Loyalty = 6,            // Puntensysteem
        Order = 7,              // paid with an (offline) order of a reseller

        Other = 20,             // Overige betaalmethoden (make yourself)

        PaymentGift = 30        // Speciale variant van electornische geschenken (geen aflossing meer mogelijk)
    }
}
