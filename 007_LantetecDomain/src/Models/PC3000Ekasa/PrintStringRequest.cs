/*
 * Pairs raw print text with the printer it is meant for.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class PrintStringRequest
    {
        public string printData { get; set; }
        public Printer printer { get; set; }
 
    }
}
