/*
 * Converts between DateTime and plain decimal numbers, yyyyMMdd for dates and HHmmss for times,
 * and turns Unix seconds into local time.
 */
using System;
using System.Globalization;

namespace Phosphor.Global4 {
    /// <summary>
    /// 日期扩展
    /// </summary>
    public static class DateTimeExtend {
        /// <summary>
        /// 日期yyyyMMdd数字
        /// </summary>
        public static UInt64 date(this DateTime dt) {
            return Convert.ToUInt64(dt.ToString("yyyyMMdd"));
        }

        /// <summary>
        /// 时间HHmmss数字
        /// </summary>
        public static UInt64 time(this DateTime dt) {
            // Leading zeros are lost in the number, so 01:01:01 gives 10101 and any time before
            // 10:00 has fewer than six digits.
            return Convert.ToUInt64(dt.ToString("HHmmss"));
        }

        /// <summary>
        /// yyyyMMdd数字转日期
        /// </summary>
        public static DateTime date(UInt64 value) {
            return DateTime.ParseExact(value.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Unix时间戳(秒)转本地时间
        /// </summary>
        public static DateTime timestamp(UInt64 value) {
            // The seconds are added to the UTC epoch before conversion, so 90061 gives 1970-01-02
            // 01:01:01 UTC, shown in the machine's time zone.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(value).ToLocalTime();
        }

        public static DateTime timestamp(String value) {
            return timestamp(Convert.ToUInt64(value));
        }
    }
}
