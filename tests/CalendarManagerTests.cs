/*
 * Checks CalendarManager and HoursManager on small hand-built days, each asserted through a
 * compact text of its cells. Cells prints every cell as type:from-to, so each test reads as the
 * expected list after IntroduceEvent, AddEvent, RemoveEvent or CollateAgendas. xUnit makes a new
 * instance for every test, so the manager field is never shared between tests. The worked times
 * show the one-minute gaps the manager leaves between neighbouring cells.
 */
using System;
using DataClasses;
using Managers;
using Xunit;
using Cell = DataClasses.AgendaData.DayData.CalendarEvent;

namespace Tests
{
    // The agenda jobs rest on these rules: a free cell (type 7) is split around a new entry and
    // merged back when the entry goes, and a contact's busy time is marked in the collated agenda.
    public class CalendarManagerTests
    {
        static TimeSpan T(int h, int m) => new TimeSpan(h, m, 0);
        readonly CalendarManager manager = new CalendarManager();

        /// <summary>
        /// A free cell from 9:00 to 12:00 followed by a busy cell from 12:01 to 13:00, which the
        /// assertions read back as type 4.
        /// </summary>
        AgendaData.DayData Morning() => new AgendaData.DayData
        {
            calendarEvent = { manager.CreateBasicNothingCell(T(9, 0), T(12, 0)), manager.CreateOccupedCell(T(12, 1), T(13, 0), "Lunch") }
        };

        /// <summary>
        /// Formats with hh\:mm, so a free cell from 9:00 to 12:00 prints as 7:09:00-12:00.
        /// </summary>
        static string Cells(AgendaData.DayData day) => string.Join(" ", day.calendarEvent.ConvertAll(c => $"{c.dataType}:{c.timeFrom:hh\\:mm}-{c.timeTo:hh\\:mm}"));

        [Fact]
        public void IntroduceEventSplitsTheFreeCellAroundTheEntry()
        {
            var day = manager.IntroduceEvent(Morning(), new Cell { dataType = 3, timeFrom = T(10, 0), timeTo = T(11, 0), title = "Keynote" });

            // The free cell is cut one minute each side of the entry: 10:00-11:00 leaves 9:00-9:59
            // before it and 11:01-12:00 after it.
            Assert.Equal("7:09:00-09:59 3:10:00-11:00 7:11:01-12:00 4:12:01-13:00", Cells(day));
            Assert.Equal("Keynote", day.calendarEvent[1].title);
        }

        [Fact]
        public void IntroduceEventAtTheStartOfAFreeCellKeepsTheRestFree()
        {
            var day = manager.IntroduceEvent(Morning(), new Cell { dataType = 3, timeFrom = T(9, 0), timeTo = T(10, 0) });

            // An entry that starts where the free cell starts leaves no empty piece in front; only
            // the remainder from 10:01 stays free.
            Assert.Equal("3:09:00-10:00 7:10:01-12:00 4:12:01-13:00", Cells(day));
        }

        [Theory]
        [InlineData(3, 9, "3:09:00-09:30 7:09:31-12:00")]
        [InlineData(4, 9, "4:09:00-09:30 7:09:31-12:00")]
        [InlineData(5, 9, "5:09:00-09:30 7:09:31-12:00")]
        [InlineData(9, 9, "9:09:00-09:30 7:09:31-12:00")]
        [InlineData(4, 10, "7:09:00-09:59 4:10:00-10:30 7:10:31-12:00")]
        [InlineData(5, 10, "7:09:00-09:59 5:10:00-10:30 7:10:31-12:00")]
        public void IntroduceEventInTheDaysLastFreeCellKeepsTheRestOfItFree(int type, int hour, string cells)
        {
            var day = new AgendaData.DayData { calendarEvent = { manager.CreateBasicNothingCell(T(9, 0), T(12, 0)) } };

            // The returned day is ignored; the assertion reads the same day object, so the change
            // is made in place.
            manager.IntroduceEvent(day, new Cell { dataType = type, timeFrom = T(hour, 0), timeTo = T(hour, 30) });

            Assert.Equal(cells, Cells(day));
        }

        [Theory]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(5)]
        [InlineData(8)]
        [InlineData(9)]
        public void AddEventLeavesTheRestOfTheDayFree(int type)
        {
            var day = new AgendaData.DayData { calendarEvent = { manager.CreateBasicEmptyCell(T(0, 0), T(23, 59)) } };

            manager.AddEvent(day, new Cell { dataType = type, timeFrom = T(10, 0), timeTo = T(11, 0) });
            manager.AddEvent(day, new Cell { dataType = type, timeFrom = T(14, 0), timeTo = T(15, 0) });

            // The piece before the first entry keeps the whole-day type 6, while the gaps after
            // each entry become free cells of type 7.
            Assert.Equal($"6:00:00-09:59 {type}:10:00-11:00 7:11:01-13:59 {type}:14:00-15:00 7:15:01-23:59", Cells(day));
        }

        [Fact]
        public void AnEntryOfAnHourOrLessFromMidHourFillsItsFirstHourUpToTheNext()
        {
            string Hours(TimeSpan from, TimeSpan to) => string.Join(" ", new HoursManager().ReturnNewHoursData(new Cell { dataType = 3, timeFrom = from, timeTo = to }).ConvertAll(h => $"{h.hour}:{h.height}"));

            // Heights are minutes per hour: 9:10 to 10:10 gives 50 minutes in hour 9 and 10 in
            // hour 10, and 9:05 to 9:59 stays in one hour with 54.
            Assert.Equal("9:50 10:10", Hours(T(9, 10), T(10, 10)));
            Assert.Equal("9:50 10:5", Hours(T(9, 10), T(10, 5)));
            Assert.Equal("9:54", Hours(T(9, 5), T(9, 59)));
        }

        [Fact]
        public void IntroduceEventLeavesTheDayWhenNoFreeCellHoldsTheEntry()
        {
            // The entry runs past 12:00 into the busy cell, so no free cell covers it and the day
            // comes back unchanged.
            var day = manager.IntroduceEvent(Morning(), new Cell { dataType = 3, timeFrom = T(11, 30), timeTo = T(12, 30) });

            Assert.Equal("7:09:00-12:00 4:12:01-13:00", Cells(day));
        }

        [Fact]
        public void RemoveEventMergesTheFreeTimeBack()
        {
            var day = manager.IntroduceEvent(Morning(), new Cell { dataType = 3, timeFrom = T(10, 0), timeTo = T(11, 0) });

            // Index 1 is the entry; its two free neighbours and the freed time join back into one
            // cell from 9:00 to 12:00.
            manager.RemoveEvent(day, 1);

            Assert.Equal("7:09:00-12:00 4:12:01-13:00", Cells(day));
        }

        [Fact]
        public void RemoveEventBetweenBusyCellsLeavesAFreeCell()
        {
            var day = new AgendaData.DayData { calendarEvent = { manager.CreateOccupedCell(T(9, 0), T(9, 59)), manager.CreateAssistCell(T(10, 0), T(11, 0), "Talk", ""), manager.CreateOccupedCell(T(11, 1), T(12, 0)) } };

            manager.RemoveEvent(day, 1);

            // With busy neighbours there is nothing to merge with, so the removed entry becomes a
            // free cell with its own times.
            Assert.Equal("4:09:00-09:59 7:10:00-11:00 4:11:01-12:00", Cells(day));
        }

        [Fact]
        public void CollateAgendasMarksTheContactsBusyTimeInsideFreeSlots()
        {
            var mine = new AgendaData.PersonalAgenda { dayData = { Morning() } };
            var contact = new AgendaData.PersonalAgenda
            {
                dayData = { new AgendaData.DayData { calendarEvent = { manager.CreateAssistCell(T(8, 30), T(10, 0), "Panel", ""), manager.CreateBasicNothingCell(T(10, 1), T(13, 0)) } } }
            };

            // The contact's agenda comes first and the user's second; the contact's 8:30-10:00
            // cell is clipped to the start of the user's free cell, giving a busy 9:00-10:00
            // titled with the profile's name and last name.
            var collated = manager.CollateAgendas(contact, mine, new UserProfile { name = "Ana", lastName = "Diaz" });

            Assert.Equal("4:09:00-10:00 7:10:01-12:00 4:12:01-13:00", Cells(collated.dayData[0]));
            Assert.Equal("Ana Diaz is occupied", collated.dayData[0].calendarEvent[0].title);
        }
    }
}
