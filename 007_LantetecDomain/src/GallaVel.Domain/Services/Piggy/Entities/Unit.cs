/*
 * Holds a unit as a name string and a label string.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Services.Piggy
{
    public class Unit
    {
        public string Name { get; set; }
        public string Label { get; set; }
    }
}
