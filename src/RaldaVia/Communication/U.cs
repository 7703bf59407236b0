namespace RaldaVia.Communication
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Структура определяющая период между двумя датами.
    /// </summary>
    public struct DateTimeSpan
    {
        /// <summary>
        /// Количество лет.
        /// </summary>
        public int Years;

        /// <summary>
        /// Количество месяцев.
        /// </summary>
        public int Months;

        /// <summary>
        /// Количество дней.
        /// </summary>
        public int Days;

        /// <summary>
        /// Построение строки с прописью.
        /// </summary>
        /// <returns>Строка с прописью.</returns>
        public override string ToString()
        {
            var result = new StringBuilder();

            // Zero or negative parts are left out. Years 1, Months 0, Days 5 gives "1 год 5 дней",
            // and all zeros give "<пусто>".
            if (this.Years > 0)
            {
                result.Append(this.Years);
                result.Append(" ");
                result.Append(U.NumberWord(this.Years, "год", "года", "лет"));
            }

            if (this.Months > 0)
            {
                if (result.Length > 0)
                {
                    result.Append(" ");
                }

                result.Append(this.Months);
                result.Append(" ");
                result.Append(U.NumberWord(this.Months, "месяц", "месяца", "месяцев"));
            }

            if (this.Days > 0)
            {
                if (result.Length > 0)
                {
                    result.Append(" ");
                }

                result.Append(this.Days);
                result.Append(" ");
                result.Append(U.NumberWord(this.Days, "день", "дня", "дней"));
            }

            return result.Length > 0 ? result.ToString() : "<пусто>";
        }
    }

    /// <summary>
    /// Вспомогательный класс с рядом методов.
    /// </summary>
    public static class U
    {
        /// <summary>
        /// Используемый для поиска совпадения с GUID.
        /// </summary>
        private const string GuidMatchPattern =
            @"^[A-Fa-f0-9]{32}$|^({|\()?[A-Fa-f0-9]{8}-([A-Fa-f0-9]{4}-){3}[A-Fa-f0-9]{12}(}|\))?$|^({)?[0xA-Fa-f0-9]{3,10}(, {0,1}[0xA-Fa-f0-9]{3,6}){2}, {0,1}({)([0xA-Fa-f0-9]{3,4}, {0,1}){7}[0xA-Fa-f0-9]{3,4}(}})$";

        /// <summary>
        /// Форматирование строки для языка инициализации приложения.
        /// </summary>
        /// <param name="format">Формат.</param>
        /// <param name="args">Параметры форматирования.</param>
        /// <returns>Отформатированная строка.</returns>
        public static string UIFormat(string format, params object[] args)
        {
            // Uses the current culture, so decimal and group separators depend on the machine
            // running the program.
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        /// <summary>
        /// Конвертация типа ODBC_Interface даты в тип .NET DateTime.
        /// </summary>
        /// <param name="date">Дата в формате ODBC_Interface.</param>
        /// <returns>Дата в формате .NET.</returns>
        public static DateTime ConvertToDate(double date)
        {
            // An OLE Automation date shifted by two days. ConvertToDouble removes the same two
            // days, so the pair round-trips. Example: 2.0 gives 1900-01-03. Out-of-range values
            // throw ArgumentException from FromOADate.
            return DateTime.FromOADate(date).AddDays(2);
        }

        /// <summary>
        /// Конвертация типа .NET DateTime в дату ODBC_Interface.
        /// </summary>
        /// <param name="date">Дата в формате .NET.</param>
        /// <returns>Дата в формате ODBC_Interface.</returns>
        public static double ConvertToDouble(DateTime date)
        {
            // Example: 1900-01-03 gives 2.0, the inverse of ConvertToDate.
            return date.AddDays(-2).ToOADate();
        }

        /// <summary>
        /// Попытка конвертации строкового GUID формата в формат типа Guid.
        /// </summary>
        /// <param name="strGuid">Строка с GUID.</param>
        /// <param name="result">Тип данных Guid.</param>
        /// <returns>Если true, то конвертация прошла удачно, false - не удачно.</returns>
        public static bool GuidTryParse(string strGuid, out Guid result)
        {
            // Null, empty and non-matching strings give false with Guid.Empty; only matching
            // strings reach the Guid constructor, and those it refuses give false too.
            if (string.IsNullOrEmpty(strGuid) || !new Regex(GuidMatchPattern).IsMatch(strGuid))
            {
                result = Guid.Empty;
                return false;
            }

            try
            {
                result = new Guid(strGuid);
            }
            catch (FormatException)
            {
                // The pattern also passes some strings the constructor refuses, such as a lone
                // opening brace or mismatched brackets.
                result = Guid.Empty;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Построение строки с прописью.
        /// </summary>
        /// <param name="number">Число.</param>
        /// <param name="one">Используемая строка для 1 раза.</param>
        /// <param name="two">Используемая строка для 2 раз.</param>
        /// <param name="five">Используемая строка для 5 раз.</param>
        /// <returns>Строка с прописью.</returns>
        public static string NumberWord(int number, string one, string two, string five)
        {
            var strNumber = number.ToString();

            // The form follows the last two digits. 1, 21 and 101 take one; 2, 3, 4, 22 and 34
            // take two; 0, 5 to 20, 25 and 112 take five.
            switch (strNumber[strNumber.Length - 1])
            {
                case '1':
                    return strNumber.Length > 1 && strNumber[strNumber.Length - 2] == '1' ? five : one;
                case '2':
                case '3':
                case '4':
                    return strNumber.Length > 1 && strNumber[strNumber.Length - 2] == '1' ? five : two;
                default:
                    return five;
            }
        }

        /// <summary>
        /// Определяет период между двумя датами.
        /// </summary>
        /// <param name="fromDate">Дата начала отсчета.</param>
        /// <param name="toDate">Дата конца отсчета.</param>
        /// <returns>Период между датами.</returns>
        public static DateTimeSpan GetDateTimeSpan(DateTime fromDate, DateTime toDate)
        {
            // Отбрасываем время.
            fromDate = fromDate.Date;
            // Times are dropped, so only calendar days count.
            toDate = toDate.Date;

            if (fromDate > toDate)
            {
                // Swapped so every part comes out non-negative.
                return GetDateTimeSpan(toDate, fromDate);
            }

            var result = new DateTimeSpan();

            if (fromDate == toDate)
            {
                result.Years = 0;
                result.Months = 0;
                result.Days = 0;
                return result;
            }

            // Вычисляем годы.
            if (toDate.Year != fromDate.Year)
            {
                // A year counts only once its anniversary is reached: 2020-05-10 to 2021-05-09
                // gives 0 years.
                if (fromDate.Month > toDate.Month || fromDate.Month == toDate.Month && fromDate.Day > toDate.Day)
                {
                    result.Years = toDate.Year - fromDate.Year - 1;
                }
                else
                {
                    result.Years = toDate.Year - fromDate.Year;
                }
            }
            else
            {
                result.Years = toDate.Year - fromDate.Year;
            }

            // Вычисляем месяца.
            if (fromDate.Month > toDate.Month)
            {
                if (fromDate.Day > toDate.Day)
                {
                    // A month is also held back when the day is not yet reached: 2020-11-20 to
                    // 2021-02-10 gives 12 - 11 + 2 - 1 = 2 months.
                    result.Months = 12 - fromDate.Month + toDate.Month - 1;
                }
                else
                {
                    result.Months = 12 - fromDate.Month + toDate.Month;
                }
            }
            else if (fromDate.Month == toDate.Month && fromDate.Day > toDate.Day)
            {
                // Same month with an earlier day: the year was already reduced above, so 11 months
                // remain. 2020-05-10 to 2021-05-09 gives 0 years, 11 months and 29 days.
                result.Months = 11;
            }
            else if (fromDate.Day > toDate.Day)
            {
                result.Months = toDate.Month - fromDate.Month - 1;
            }
            else
            {
                result.Months = toDate.Month - fromDate.Month;
            }

            // Вычисляем дни.
            if (fromDate.Day > toDate.Day)
            {
                // Borrowed days use the length of the month before toDate's, at least fromDate's
                // day: 2020-11-20 to 2021-02-10 gives 31 - 20 + 10 = 21 days.
                var monthBefore = toDate.AddMonths(-1);
                var daysInMonth = Math.Max(DateTime.DaysInMonth(monthBefore.Year, monthBefore.Month), fromDate.Day);
                result.Days = daysInMonth - fromDate.Day + toDate.Day;
            }
            else
            {
                result.Days = toDate.Day - fromDate.Day;
            }

            return result;
        }
    }
}
