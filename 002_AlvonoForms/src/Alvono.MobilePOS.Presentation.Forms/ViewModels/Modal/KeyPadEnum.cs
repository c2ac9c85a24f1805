namespace Alvono.Forms.ViewModels.Modal
{
    /// <summary>
    /// Default is 0, so an unset KeyPadEnum field holds Default.
    /// </summary>
    public enum KeyPadEnum
    {
        /// <summary>
        /// Zobrazi default klavesnicu, pouziva sa iba ak nevybime Text or Numeric
        /// Ak bude vstup jasny (Text/Numeric), tak nie je nahodou potrebne rovno nastavovat enum
        /// </summary>
        Default = 0,

        /// <summary>
        /// Display default keyboard
        /// </summary>
        Text = 1,

        /// <summary>
        /// Display numeric keyboard
        /// </summary>
        Numeric = 2,
        /// <summary>
        /// Alpha shares its value with Text, so the two can't both be switch case labels, and
        /// ToString may return either name.
        /// </summary>
        Alpha = Text
    }
}
