using System.Collections.Generic;
using System.Linq;
using Alvono.SaleModel;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Services
{
    /// <summary>The variants chosen for an item, with the meal options chosen for them.</summary>
    public class SaleItemVariantResult
    {
        public List<SaleItemVariant> SaleItemVariants { get; set; }
        public List<QuantityItem> QuantityItems { get; set; }

        /// <summary>Gives a sale line of a menu its share of the chosen meals, after the <paramref name="mealsTaken"/> that earlier lines took; returns how many it took.</summary>
        public int FillMeals(SaleLine saleLine, int mealsTaken)
        {
            var meals = (QuantityItems ?? new List<QuantityItem>()).SelectMany(q => Enumerable.Repeat(q.QuantityId, (int)q.Quantity)).ToList();
            saleLine.TicketDetails.MealIds = meals.Skip(mealsTaken).Take((int)saleLine.Qty).ToList();
            return saleLine.TicketDetails.MealIds.Count;
        }
    }
}
