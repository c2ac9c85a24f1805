namespace Alvono.Base.ApiComunication
{
    /// <summary>The POS authorization the journal app hands out (its members are read nowhere).</summary>
    public class PosAuthInfo
    {
    }
}
