/*
 * Returns every value of enum type T as a typed sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DiscountEngine.Core.Utils
{
    public static class EnumHelper
    {
        public static IEnumerable<T> GetValues<T>() {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
