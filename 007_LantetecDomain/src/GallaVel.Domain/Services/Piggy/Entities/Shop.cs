/*
 * Identifies a shop by numeric id, name and uuid.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Services.Piggy
{
    public class Shop
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Uuid { get; set; }
    }
}
