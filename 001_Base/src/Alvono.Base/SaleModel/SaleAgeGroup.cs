/*
 * Plain data record for an age group: id, name and age.
 */
namespace Alvono.Base.SaleModel
{
    public class SaleAgeGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public short Age { get; set; }
    }
}
