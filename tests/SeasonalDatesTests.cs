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

		/// <summary>A window wrapping past December (from the 2nd of the month after tomorrow's to tomorrow) holds today, as Jan 2 is inside Dec 20 – Jan 5;
		/// one ending yesterday does not. In December no day is after such a window's New Year, so the first case then holds anyway.</summary>
		[Fact]
		public void AWindowWrappingPastDecemberHoldsTheDaysAfterNewYear()
		{
			foreach (int days in new[] { 1, -1 })
			{
				var end = DateTime.Now.AddDays(days);
				var wrapping = new TimedEvent
				{
					startTimeInclusive = new TimedEvent.DateSpecifier { Month = end.Month % 12 + 1, DayOfMonth = 2 },
					endTimeExclusive = new TimedEvent.DateSpecifier { Year = end.Year, Month = end.Month, DayOfMonth = end.Day },
				};
				Assert.Equal(days < 0, wrapping.ShouldLockEvent());
			}
		}
	}
}
