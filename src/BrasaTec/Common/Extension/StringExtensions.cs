namespace BrasaTec.Common.Extension
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// The ...I methods compare ordinally and ignore case.
    /// </summary>
    public static class StringExtensions
    {
        public static bool StartsWithI(this string value, string other) => value.StartsWith(other, StringComparison.OrdinalIgnoreCase);

        public static bool EndsWithI(this string value, string other) => value.EndsWith(other, StringComparison.OrdinalIgnoreCase);

        public static bool EqualsI(this string? value, string? other) => string.Equals(value, other, StringComparison.OrdinalIgnoreCase);

        public static bool ContainsI(this string value, string other) => value.IndexOf(other, StringComparison.OrdinalIgnoreCase) >= 0;

        public static int IndexOfI(this string value, string other) => value.IndexOf(other, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Only the exact keyword "&lt;default&gt;" counts; the case is not ignored.
        /// </summary>
        public static bool IsDefault(this string? value) => value == "<default>";

        /// <summary>
        /// A null value gives null, which IniWriteValue turns into a delete.
        /// </summary>
        public static string? ConvertToInvariantString<T>(this T value) =>
            value is null ? null : TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(value);

        /// <summary>
        /// Throws when the text does not convert to T.
        /// </summary>
        public static T ConvertFromInvariantString<T>(this string value) =>
            (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value)!;

        /// <summary>
        /// Both are whole numbers: the value is kept when it is at or above the minimum, else the
        /// minimum is given. A value that is no number gives the minimum; a minimum that is no
        /// number gives the value.
        /// </summary>
        public static string GetMemoryMinimum(this string value, string minimumValue)
        {
            if (!long.TryParse(minimumValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out long minimum))
                return value;
            if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number) || number < minimum)
                return minimumValue;
            return value;
        }
    }
}
