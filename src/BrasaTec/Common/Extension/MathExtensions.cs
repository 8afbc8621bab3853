/*
 * Integer max and min helpers: the fixed-arity overloads nest System.Math calls, while the params
 * overloads hand the array to LINQ.
 */
namespace BrasaTec.Common.Extension
{
    using System.Linq;

    public static class MathExtensions
    {
        public static int Max(int x, int y) => System.Math.Max(x, y);

        public static int Max(int x, int y, int z) => System.Math.Max(x, System.Math.Max(y, z));

        public static int Max(int w, int x, int y, int z) => System.Math.Max(w, System.Math.Max(x, System.Math.Max(y, z)));

        /// <summary>
        /// LINQ Max throws on an empty array, so a call with no arguments throws instead of
        /// returning a default.
        /// </summary>
        public static int Max(params int[] values) => values.Max();

        public static int Min(int x, int y) => System.Math.Min(x, y);

        public static int Min(int x, int y, int z) => System.Math.Min(x, System.Math.Min(y, z));

        public static int Min(int w, int x, int y, int z) => System.Math.Min(w, System.Math.Min(x, System.Math.Min(y, z)));

        public static int Min(params int[] values) => values.Min();
    }
}
