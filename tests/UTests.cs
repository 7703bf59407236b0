/*
 * Tests for the U helpers: converting serial numbers to dates and back, strict GUID parsing,
 * choosing a Russian word form for a number, and whole-unit calendar spans with their text form.
 */
using System;
using RaldaVia.Communication;
using Xunit;

namespace InfoPanel.Tests
{
    public class UTests
    {
        [Fact]
        public void ConvertToDateAndBackRoundTrip()
        {
            // Serial 2.0 maps to 3 January 1900, so serial 0 is 1 January 1900; the dated case
            // with a time of day checks that the time part survives the round trip.
            Assert.Equal(new DateTime(1900, 1, 3), U.ConvertToDate(2.0));
            Assert.Equal(2.0, U.ConvertToDouble(new DateTime(1900, 1, 3)));
            var date = new DateTime(2026, 12, 13, 18, 30, 0);
            Assert.Equal(date, U.ConvertToDate(U.ConvertToDouble(date)));
        }

        [Fact]
        public void GuidTryParseAcceptsOnlyGuidText()
        {
            var guid = Guid.NewGuid();
            Assert.True(U.GuidTryParse(guid.ToString(), out Guid result));
            Assert.Equal(guid, result);
            Assert.True(U.GuidTryParse(guid.ToString("N"), out result));
            Assert.True(U.GuidTryParse(guid.ToString("B"), out result));
            Assert.False(U.GuidTryParse("not a guid", out result));
            Assert.Equal(Guid.Empty, result);
            Assert.False(U.GuidTryParse(null, out result));
            // Unbalanced or mismatched brackets must fail, and a failed parse leaves result as
            // Guid.Empty.
            Assert.False(U.GuidTryParse("{" + guid, out result));
            Assert.False(U.GuidTryParse("(" + guid + "}", out result));
            Assert.Equal(Guid.Empty, result);
        }

        /// <summary>
        /// 11 and 112 take the third form while 21 takes the first, so the word depends on the last
        /// two digits and not only the last one.
        /// </summary>
        [Theory]
        [InlineData(1, "год")]
        [InlineData(2, "года")]
        [InlineData(5, "лет")]
        [InlineData(11, "лет")]
        [InlineData(21, "год")]
        [InlineData(112, "лет")]
        public void NumberWordFollowsLastTwoDigits(int number, string expected)
        {
            Assert.Equal(expected, U.NumberWord(number, "год", "года", "лет"));
        }

        [Fact]
        public void GetDateTimeSpanCountsWholeYearsMonthsAndDays()
        {
            DateTimeSpan span = U.GetDateTimeSpan(new DateTime(2020, 5, 10), new DateTime(2021, 5, 9));
            Assert.Equal((0, 11, 29), (span.Years, span.Months, span.Days));
            Assert.Equal("11 месяцев 29 дней", span.ToString());

            // A start later than the end still gives a positive span, and the trailing 23 hours
            // add no day: 20 November to 20 January is 2 months, then 21 days to 10 February.
            span = U.GetDateTimeSpan(new DateTime(2021, 2, 10, 23, 0, 0), new DateTime(2020, 11, 20));
            Assert.Equal((0, 2, 21), (span.Years, span.Months, span.Days));

            // 20 January to 20 February is one month, then 8 days left in February 2021 plus 10 in
            // March give 18.
            span = U.GetDateTimeSpan(new DateTime(2021, 1, 20), new DateTime(2021, 3, 10));
            Assert.Equal((0, 1, 18), (span.Years, span.Months, span.Days));

            span = U.GetDateTimeSpan(new DateTime(2020, 1, 1), new DateTime(2021, 1, 6));
            Assert.Equal("1 год 5 дней", span.ToString());

            // A span under one day has no year, month or day part, so its text is the empty
            // marker.
            Assert.Equal("<пусто>", U.GetDateTimeSpan(DateTime.Today, DateTime.Today.AddHours(1)).ToString());
        }
    }
}
