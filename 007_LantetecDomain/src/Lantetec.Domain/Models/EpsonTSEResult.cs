namespace Lantetec.Domain.Models
{
    /// <summary>
    /// What IEpsonTSEService.SendTransaction answers for a signed ticket; no caller reads a member of it yet.
    /// </summary>
    public class EpsonTSEResult
    {
    }
}
