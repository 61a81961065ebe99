// Stand-in for Zaltanix.Core.Game.Utils.ExtensionMethods (the maker's formatting helpers) on int.
using System;
using System.Globalization;

namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    public static class IntExtensions
    {
        /// <summary>
        /// Groups thousands with dots: 1234567 gives "1.234.567".
        /// </summary>
        public static string ToDotSeparated(this int value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture).Replace(',', '.');
        }

        /// <summary>
        /// Reads the value as seconds since 1970-01-01 (UTC); a duration gives its time of day, so
        /// 3723 shows as 01:02:03.
        /// </summary>
        public static DateTime ToDateTime(this int seconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
        }
    }
}
