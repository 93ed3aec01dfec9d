/*
 * Conversion helpers that never throw. Each Try method returns the converted value, or the default
 * when the input is null or Convert rejects it with any exception. The one-argument overloads pass
 * null as the default, so there a failed conversion yields null.
 */
using System;

namespace SharedBasic
{
    public static class Extensions
    {
        public static double? TryDouble(this object value)
        {
            return value.TryDouble(null);
        }

        public static double? TryDouble(this object value, double? defaultValue)
        {
            double? result = defaultValue;

            try
            {
                // DBNull.Value and unparsable strings make Convert throw, so both yield the
                // default; strings are parsed with the current culture.
                result = value == null ? defaultValue : Convert.ToDouble(value);
            }
            catch
            {
            }
            return result;
        }

        public static int? TryInt(this object value)
        {
            return value.TryInt(null);
        }

        public static int? TryInt(this object value, int? defaultValue)
        {
            int? result = defaultValue;

            try
            {
                // Convert.ToInt32 rounds fractions to even, so 12.5 gives 12 and 13.5 gives 14.
                // The string "12.5" fails to parse and gives the default, and so do values outside
                // the int range.
                result = value == null ? defaultValue : Convert.ToInt32(value);
            }
            catch
            {
            }
            return result;
        }


        public static long? TryLong(this object value)
        {
            return value.TryLong(null);
        }

        public static long? TryLong(this object value, long? defaultValue)
        {
            long? result = defaultValue;

            try
            {
                result = value == null ? defaultValue : Convert.ToInt64(value);
            }
            catch
            {
            }
            return result;
        }

        public static bool? TryBool(this object value)
        {
            return value.TryBool(null);
        }

        public static bool? TryBool(this object value, bool? defaultValue)
        {
            bool? result = defaultValue;

            try
            {
                // Strings must be "True" or "False" in any letter case, so "1" gives the default;
                // numbers convert as non-zero meaning true, so 0 gives false.
                result = value == null ? defaultValue : Convert.ToBoolean(value);
            }
            catch
            {
            }
            return result;
        }

        public static DateTime? TryDateTime(this object value)
        {
            return value.TryDateTime(null);
        }

        public static DateTime? TryDateTime(this object value, DateTime? defaultValue)
        {
            DateTime? result = defaultValue;

            try
            {
                // Strings are parsed with the current culture, so the same text can give different
                // dates, or the default, on devices with different cultures.
                result = value == null ? defaultValue : Convert.ToDateTime(value);
            }
            catch
            {
            }
            return result;
        }

        public static float? TryFloat(this object value)
        {
            return value.TryFloat(null);
        }

        public static float? TryFloat(this object value, float? defaultValue)
        {
            float? result = defaultValue;

            try
            {
                result = value == null ? defaultValue : Convert.ToSingle(value);
            }
            catch
            {
            }
            return result;
        }
    }
}
