using System;

namespace Launcher.Extension.Utils
{
    public static class TimeExt
    {
        /// <summary>
        /// time is a tick count in 100-ns units since 0001-01-01. Non-numeric input throws
        /// FormatException.
        /// </summary>
        public static DateTime ConvertFromTicks(this string time)
        {
            if (Int64.TryParse(time, out long num))
            {
                DateTime dateTime = new DateTime(num);
                // Year-9999 values pass unshifted; adding three hours at DateTime.MaxValue would
                // throw.
                if (dateTime.Year != 9999)
                    dateTime = dateTime.AddHours(3);//Сдвиг времени (время сервера на 3 часа сдвинуто)
                return dateTime;
            }
            else
                throw new FormatException();
        }

        /// <summary>
        /// The sign is dropped, and seconds are ignored. For example, 1 day 2 h 5 min gives "1Д.
        /// 2Ч. 5М.". Over 10000 days reads as never, and under a minute gives the zero text.
        /// </summary>
        public static string ToReadableString(this TimeSpan span)
        {
            if(span.Duration().Days > 10000)
                return "Никогда";

            string formatted = string.Format("{0}{1}{2}",

                span.Duration().Days > 0 ? string.Format("{0:0}Д. ", span.Duration().Days) : string.Empty,
                span.Duration().Hours > 0 ? string.Format("{0:0}Ч. ", span.Duration().Hours) : string.Empty,
                span.Duration().Minutes > 0 ? string.Format("{0:0}М.", span.Duration().Minutes) : string.Empty);
            if (formatted.EndsWith(", "))
                formatted = formatted.Substring(0, formatted.Length - 2);

            if (string.IsNullOrEmpty(formatted))
                formatted = "0 секунд";
            return formatted;
        }
    }
}
