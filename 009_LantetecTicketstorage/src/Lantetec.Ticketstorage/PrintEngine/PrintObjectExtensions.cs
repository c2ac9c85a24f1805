using Alvono.Base.Base.Providers;
using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;
using Alvono.Base.Providers;
using Alvono.Base.Utils;
using Lantetec.Ticketstorage.Base.Attributes;
using Lantetec.Ticketstorage.Base.Utils;

namespace Lantetec.Ticketstorage.PrintEngine
{
    public class PrintObjectExtensions
    {
        
    }
}
