/*
 * Extends MessageData with display text and the calendar event a notification refers to. The
 * static usings let CalendarEvent be named without its nesting.
 */
using static DataClasses.AgendaData;
using static DataClasses.AgendaData.DayData;

namespace DataClasses
{
    public class NotificationsData : MessageData
    {
        public string title { get; set; } = "";
        public string subTitle { get; set; } = "";
        public string timePosted { get; set; } = "";
        public string nameAndLastNameOfTheOtherGuy { get; set; } = "";
        public CalendarEvent selectedCell { get; set; }
    }
}
