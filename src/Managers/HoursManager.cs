using System;
using System.Collections.Generic;
using static DataClasses.AgendaData;

namespace Managers
{
    /// <summary>
    /// Turns one calendar entry into the hour cells the agenda view draws, one cell per clock hour
    /// the entry touches.
    /// </summary>
    public class HoursManager
    {
        /// <summary>
        /// Creates a list of individual CalendarHour with the correct height.
        /// The height is defined by the time value of minutes.
        /// </summary>
        /// <param name="_calendarData">The CalendarEvent info to be used</param>
        /// <returns>Returns a list of individual CalendarHour with the correct height</returns>
        public List<CalendarHour> ReturnNewHoursData(DayData.CalendarEvent _calendarData)
        {
            // Only the Hours and Minutes parts of these spans are read, so any day component is
            // ignored.
            TimeSpan fromTime = _calendarData.timeFrom;
            TimeSpan toTime = _calendarData.timeTo;
            List<CalendarHour> _temporaryHours = new List<CalendarHour>();
            /*Creates all the hours
             * To top part of the hour cell is at 0 minute 
             * and the bottom part is at the end of 59min the hour
             */

            // CASE 1: If starting time is at full hour at 0 minutes 
            if (fromTime.Minutes == 0)
            {
                // Small and normal entries always get a single cell of height 50, whatever their
                // length.
                if(_calendarData.dataType == (int)TypeOfEventView.small || _calendarData.dataType == (int)TypeOfEventView.normal)
                {
                    _temporaryHours.Add(new CalendarHour(fromTime.Hours, 50));
                }
                // else we start at the full hour 
                else
                {
                    // The loop is inclusive of toTime.Hours, so 9:00 to 11:30 gives cells 9 (60),
                    // 10 (60) and 11 (30).
                    for (int i = fromTime.Hours; i <= toTime.Hours; ++i)
                    {
                        if (i != toTime.Hours )
                        {
                            _temporaryHours.Add(new CalendarHour(i, 60));
                        }
                        // else it's the last hour which means we need to check the minutes to end  
                        else
                        {
                            // If the entry ends exactly on the hour, this last cell gets height 0;
                            // 9:00 to 11:00 ends with cell 11 at 0.
                            _temporaryHours.Add(new CalendarHour(i, toTime.Minutes));
                        }
                    }
                }
            }
            // we are not at full hour meaning we have minutes 
            else
            {
                // CASE 2: meeting point has no height == must be empty-hour 
                if (_calendarData.dataType == (int)TypeOfEventView.small || _calendarData.dataType == (int)TypeOfEventView.normal)
                {
                    // Same fixed height of 50 as the on-the-hour case, but the cell is flagged
                    // empty.
                    _temporaryHours.Add(new CalendarHour(fromTime.Hours, 50, true));
                }
                // we are not at meeting point 
                else
                {
                    /* 
                     * CASE 3:  start at minutes 
                     */
                    for (int i = fromTime.Hours; i <= toTime.Hours; ++i)
                    {
                        // special case if it's the first hour 
                        if (i == fromTime.Hours)
                        {
                            // if the event lasts longer than 50 min 
                            if ((toTime - fromTime) > (new TimeSpan(0, 50, 0)))
                            {
                                // if the event lasts longer than 1h fill the rest of the first hour 
                                if ((toTime - fromTime) > (new TimeSpan(1, 0, 0)))
                                {
                                    // Only the minutes left in the starting hour are used; 9:20 to
                                    // 11:00 gives a first cell of 40.
                                    _temporaryHours.Add(new CalendarHour(i, (60 - fromTime.Minutes), true));
                                }
                                else
                                {
                                    // The minutes left in the starting hour, or the whole span if
                                    // it ends within that hour; 9:10 to 10:05 gives 50.
                                    _temporaryHours.Add(new CalendarHour(i, Math.Min(60 - fromTime.Minutes, (int)(toTime - fromTime).TotalMinutes), true));
                                }
                            }
                            // else just the first one 
                            else
                            {
                                // Spans of 50 minutes or less get a first cell of height 1 that is
                                // flagged empty.
                                _temporaryHours.Add(new CalendarHour(i, 1, true));
                            }
                        }
                        // we are not at first hour
                        else
                        {
                            // We have reached the end
                            if (i == toTime.Hours)
                            {
                                // The final hour's height is its minutes past the hour, so an end
                                // of 11:00 again gives height 0.
                                _temporaryHours.Add(new CalendarHour(i, toTime.Minutes));
                            }
                            // we are in middle 
                            else
                            {
                                // Whole hours between the first and last hour are always full
                                // height.
                                _temporaryHours.Add(new CalendarHour(i, 60));
                            }
                        }
                    }
                }
            }

            // The list is never empty for a valid entry, because the first hour is always added.
            return _temporaryHours;
        }

        /// <summary>
        /// This method has no body and changes nothing.
        /// </summary>
        public void CreateHourCell()
        {

        }
    }
}
