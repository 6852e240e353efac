/*
 * Models calendar data as two trees that share one day type. The personal agenda is a flat list of
 * DayData. The event agenda is nested by day and then by arena, and each arena wraps its own
 * DayData. HoursManager.ReturnNewHoursData reads the timeFrom, timeTo and dataType of each
 * CalendarEvent to build the CalendarHour cells for the view. Every list starts empty, so a
 * freshly built instance can be walked without null checks.
 */
using System;
using System.Collections.Generic;

namespace DataClasses
{
    /// <summary>
    /// Agenda Data for both person and event 
    /// </summary>
    public class AgendaData
    {
        /// <summary>
        /// Personal agenda data
        /// </summary>
        public PersonalAgenda personalAgenda { get; set; } = new PersonalAgenda();
        /// <summary>
        /// Days are kept in the order they are added; nothing here sorts them or rejects two
        /// entries for the same date.
        /// </summary>
        public class PersonalAgenda
        {
            public List<DayData> dayData { get; set; } = new List<DayData>();
        }

        /// <summary>
        /// Event agenda data
        /// </summary>
        public EventAgenda eventAgenda { get; set; } = new EventAgenda();
        public class EventAgenda
        {
            public List<EventDayData> dayData { get; set; } = new List<EventDayData>();
            public class EventDayData
            {
                public int dayYear { get; set; }
                public int dayMonth { get; set; }
                public int dayNumber { get; set; }
                public List<ArenaData> arenaData { get; set; } = new List<ArenaData>();
                /// <summary>
                /// There is no parameterless constructor, so every EventDayData is created with a
                /// day number, and dayYear and dayMonth stay 0 until they are set.
                /// </summary>
                public EventDayData(int _dayNumber)
                {
                    dayNumber = _dayNumber;
                }
                public class ArenaData
                {
                    public string arenaName { get; set; } = "Arena name not selected";
                    public DayData eventData { get; set; } = new DayData();
                    /// <summary>
                    /// The only constructor overwrites the placeholder default with the given name,
                    /// so passing null leaves arenaName null rather than showing the placeholder.
                    /// </summary>
                    public ArenaData(string _name)
                    {
                        arenaName = _name;
                    }
                }
            }
        }

        /// <summary>
        /// Universal day data
        /// </summary>
        public class DayData
        {
            public int dayNumber { get; set; }
            public int dayMonth { get; set; }
            public int dayYear { get; set; }
            public List<CalendarEvent> calendarEvent { get; set; } = new List<CalendarEvent>();
            public class CalendarEvent
            {
                public int linkedID { get; set; } = 9999999;
                public string eventType { get; set; } = "";                 // lecture, chat, panel, meeting point
                public int eventArea { get; set; } = 0;
                public string imageBase64 { get; set; } = "";
                /// <summary>
                /// HoursManager compares dataType against TypeOfEventView cast to int. Small and
                /// normal both get a single cell of height 50, and only extended is split across
                /// every hour from timeFrom to timeTo.
                /// </summary>
                public int dataType { get; set; }                           // 1 small, 0 normal, 2 extended
                public List<String> speakers { get; set; } = new List<String>();
                public string waitingForUser { get; set; } = "";
                public TimeSpan timeFrom { get; set; }
                public TimeSpan timeTo { get; set; }
                public string linkedNotificationTimeReceived { get; set; } = "";
                public string title { get; set; } = "";
                public string description { get; set; } = "";
                public int retrievedDay { get; set; } = 0;
                public int retrievedMonth { get; set; } = 0;
            }
        }

        public enum TypeOfEventView { normal = 0, small = 1, extended = 2 }

        public class CalendarHour
        {
            public string hour { get; set; } = "0";
            public bool empty { get; set; } = false;
            public int height { get; set; } = 0;
            /// <summary>
            /// The hour is stored as text, so 9 becomes "9", and height is the number of minutes of
            /// that hour the cell covers. For example, an extended event from 9:00 to 11:30 yields
            /// cells 9/60, 10/60 and 11/30. HoursManager sets empty on the first cell whenever an
            /// event starts off the hour.
            /// </summary>
            public CalendarHour(int _hour, int _height, bool _empty = false)
            {
                hour = _hour.ToString();
                empty = _empty;
                height = _height;
            }
        }
    }
}
