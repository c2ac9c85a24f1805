/*
 * Declares PrintObjectExtensions as an empty class with no members.
 */
using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;
using Alvono.Base.Utils;

namespace Lantetec.Ticketstorage.PrintEngine
{
    public class PrintObjectExtensions
    {
        
    }
}
