/*
 * Clamps a value with CompareTo: 5.InRange(1, 3) gives 3, 0.InRange(1, 3) gives 1, and a value
 * inside the range comes back unchanged.
 */
using System;

namespace Prinonor.Common.Extensions
{
    public static class ComparableExtensions
    {
        /// <summary>
        /// Clamps the value into [min, max].
        /// </summary>
        public static T InRange<T>(this T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            return value.CompareTo(max) > 0 ? max : value;
        }
    }
}
