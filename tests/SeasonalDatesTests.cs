using System;
using Xunit;

namespace Tests
{
	/// <summary>The seasonal events' date rules (TimedEvent, ChineseNewYear).</summary>
	public class SeasonalDatesTests
	{
		[Fact]
		public void ChineseNewYearComesFromTheTableAndClampsPastIt()
		{
			Assert.Equal(1, ChineseNewYear.GetMonthOfChineseNewYear(2020));
			Assert.Equal(25, ChineseNewYear.GetDayOfChineseNewYear(2020));
			Assert.Equal(2, ChineseNewYear.GetMonthOfChineseNewYear(2037));
			Assert.Equal(15, ChineseNewYear.GetDayOfChineseNewYear(2037));
			Assert.Equal(ChineseNewYear.GetDayOfChineseNewYear(2037), ChineseNewYear.GetDayOfChineseNewYear(2090));
		}

		[Fact]
		public void TimedEventUnlocksInsideItsWindowOnly()
		{
			var now = DateTime.Now;
			var open = new TimedEvent
			{
				startTimeInclusive = new TimedEvent.DateSpecifier { Year = 0, Month = 0, DayOfMonth = 0 },
				endTimeExclusive = new TimedEvent.DateSpecifier { Year = 1 + now.Year, Month = 12, DayOfMonth = 31 },
			};
			Assert.False(open.ShouldLockEvent());

			var past = new TimedEvent
			{
				startTimeInclusive = new TimedEvent.DateSpecifier { Year = -2, Month = 1, DayOfMonth = 1 },
				endTimeExclusive = new TimedEvent.DateSpecifier { Year = -1, Month = 1, DayOfMonth = 2 },
			};
			Assert.True(past.ShouldLockEvent());
		}
	}
}
