/*
 * Stores meals, meal lists and the link rows that put a meal in a list. The unique index on list
 * and meal keeps each pair once, and the link table has no primary key.
 */
using SQLite;

namespace Lantetec.Domain.Data
{
    public class Meal
    {
        [PrimaryKey]
        public int MealId { get; set; }

        public string Description { get; set; }
    }

    public class MealsList
    {
        [PrimaryKey]
        public int MealsListId { get; set; }

        public string Description { get; set; }
    }

    public class MealsListMeal
    {
        [Indexed(Name = "MealsListMeal_Key", Order = 1, Unique = true)]
        public int MealsListId { get; set; }

        [Indexed(Name = "MealsListMeal_Key", Order = 2, Unique = true)]
        public int MealId { get; set; }
    }
}
