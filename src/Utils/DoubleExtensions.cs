using System;
using System.Globalization;

namespace Zaltanix.IdleMarket.Utils
{
    /// <summary>
    /// Number formatting and rounding used for prices and multipliers.
    /// </summary>
    public static class DoubleExtensions
    {
        private static readonly NumberFormatInfo DotSeparated = new NumberFormatInfo
        {
            NumberGroupSeparator = ".",
            NumberDecimalSeparator = ","
        };

        /// <summary>
        /// Formats with dots between thousands, e.g. 1234567 with "N0" gives "1.234.567".
        /// </summary>
        public static string ToDotSeparated(this double value, string format)
        {
            return value.ToString(format, DotSeparated);
        }

        private static readonly string[] Units = { "", "K", "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No", "Dc" };

        /// <summary>
        /// Short form with up to two decimals and its unit apart, e.g. 1234567 gives "1.23" and
        /// "M".
        /// </summary>
        public static string ToShortUnit(this double value, out string unit)
        {
            return Shorten(value, out unit).ToString("0.##", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Like ToShortUnit without decimals, e.g. 45600 gives "45" and "K".
        /// </summary>
        public static string ToShortNoDecimalsUnit(this double value, out string unit)
        {
            return Math.Floor(Shorten(value, out unit)).ToString("0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Short form with its unit, e.g. 1234567 gives "1.23M".
        /// </summary>
        public static string ToShortUnitWithUnits(this double value)
        {
            string number = value.ToShortUnit(out string unit);
            return number + unit;
        }

        /// <summary>
        /// Divides by 1000 per unit step while the value reaches 1000.
        /// </summary>
        private static double Shorten(double value, out string unit)
        {
            int index = 0;
            while (Math.Abs(value) >= 1000 && index < Units.Length - 1)
            {
                value /= 1000;
                index++;
            }

            unit = Units[index];
            return value;
        }

        /// <summary>
        /// Keeps only the given number of significant figures, e.g. 123456 with 3 gives 123000.
        /// </summary>
        public static double RoundToMostSignificantFigures(this double value, int figures)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }

            double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))) + 1 - figures);
            return Math.Round(value / scale) * scale;
        }
    }
}
