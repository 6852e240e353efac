/*
 * Keeps each day as a list of cells whose inclusive minute ranges run from 00:00 to 23:59; the
 * number in dataType marks a cell as empty (6), free (7) or one of several event kinds, and the
 * code starts each cell one minute after the previous one ends. AddEvent builds a day by appending
 * events in ascending time and adjusting only the cells at the tail. IntroduceEvent places an
 * event inside whichever free cell holds it and splits that cell, while RemoveEvent turns a cell
 * back into free time and merges it with free neighbours. NewUserDay and NewCollatedDay seed each
 * day with one whole-day empty cell and feed source cells to AddEvent in list order.
 * CollateAgendas then marks a contact's busy time inside each free cell through IntroduceEvent,
 * changing days and cells in place.
 */
using System;
using System.Collections.Generic;

using DataClasses;

namespace Managers
{
/// <summary>
/// Holds no state of its own; every method works on the days and agendas passed in, and
/// NewCollatedDay and CollateAgendas also read TaltaTra.Application.
/// </summary>
public class CalendarManager
{
	// ================================================= //
	// ================= [AGENDA METHODS] ============== //
	// ================================================= //

	public void AddEvent(AgendaData.DayData _calendarData,AgendaData.DayData.CalendarEvent _data)
	{

		// Expects a list with at least one cell, as NewUserDay and NewCollatedDay seed it, and
		// events given in ascending start order. Each branch appends the event, then adjusts only
		// the cell just before it (index Count-2 after the append) and adds a new tail cell. An
		// empty list matches neither Count test, so nothing is added. Types 2, 6, 7 and 10, and
		// any number not listed, change nothing.
		switch (_data.dataType)
		{
			// Type 0 leaves empty time (6) before it and free time (7) after it, and the tail
			// starts one minute after the event's timeFrom, not its timeTo. Example: the seed
			// 00:00-23:59 and an event at 09:00 give empty 00:00-08:59, the event, then free
			// 09:01-23:59.
			case 0:
				if (_calendarData.calendarEvent.Count == 1)
				{
					_calendarData.calendarEvent.Add(_data);

					// The seed at index 0 is replaced rather than edited, so it becomes a fresh
					// empty cell that ends one minute before the event.
					_calendarData.calendarEvent[0] = CreateBasicEmptyCell(new TimeSpan(0, 0, 0), _data.timeFrom - new TimeSpan(0, 1, 0));
					_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeFrom + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
				}
				else if (_calendarData.calendarEvent.Count > 1)
				{
					_calendarData.calendarEvent.Add(_data);


                    // The previous tail cell becomes an empty cell cut to end one minute before
                    // this event. Only dataType and timeTo change, so its title and description
                    // stay as they were.
                    _calendarData.calendarEvent[_calendarData.calendarEvent.Count-2].dataType = 6;
                    _calendarData.calendarEvent[_calendarData.calendarEvent.Count-2].timeTo = _data.timeFrom-new TimeSpan(0,1,0);

					_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeFrom + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
				}
				break;
			// Type 1 mirrors type 0: time before it is free (7) and the new tail after it is empty
			// (6). After a type-0 event at 09:00, a type-1 event at 17:00 yields free 09:01-16:59,
			// the event, then empty 17:01-23:59.
			case 1:
				if (_calendarData.calendarEvent.Count == 1)
				{
					_calendarData.calendarEvent[0].dataType = 2;
					_calendarData.calendarEvent[0].title = "Free time";
					_calendarData.calendarEvent.Add(_data);

					// Index 0 ends up as a new free cell from 00:00 to one minute before the
					// event, so the day before the first type-1 event counts as free time.
					_calendarData.calendarEvent[0] = CreateBasicNothingCell(new TimeSpan(0, 0, 0), _data.timeFrom - new TimeSpan(0, 1, 0));
					_calendarData.calendarEvent.Add(CreateBasicEmptyCell(_data.timeFrom + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
				}
				else if (_calendarData.calendarEvent.Count > 1)
				{
					_calendarData.calendarEvent.Add(_data);

					Console.WriteLine(_calendarData.calendarEvent[_calendarData.calendarEvent.Count-2].timeFrom + "  ---------------  " + _data.timeFrom + " ------------ " + _calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].dataType);
					// A free tail that starts before this event is cut to end one minute before
					// it. Otherwise the tail is dropped, either because it is not free or because
					// cutting it would make it end before it starts.
					if (_calendarData.calendarEvent[_calendarData.calendarEvent.Count-2].timeFrom != _data.timeFrom && _calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].dataType == 7)
					{
						_calendarData.calendarEvent[_calendarData.calendarEvent.Count-2] = CreateBasicNothingCell(_calendarData.calendarEvent[_calendarData.calendarEvent.Count-2].timeFrom,_data.timeFrom - new TimeSpan(0, 1, 0));
					}
					else
					{
						_calendarData.calendarEvent.Remove(_calendarData.calendarEvent[_calendarData.calendarEvent.Count-2]);
					}

					_calendarData.calendarEvent.Add(CreateBasicEmptyCell(_data.timeFrom + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
				}
				break;
			// Type 2 is accepted but changes nothing.
			case 2:
				
				break;
			// Types 3, 4, 5, 8 and 9 share the same steps. The event keeps its own span, the cell
			// before it is cut back, and a free tail runs from one minute after the event's timeTo
			// to 23:59.
			case 3:
				if (_calendarData.calendarEvent.Count == 1)
				{
					_calendarData.calendarEvent.Add(_data);

					_calendarData.calendarEvent[0].timeFrom = new TimeSpan(0, 0, 0);

					// Index 0 is moved to start at 00:00. It is cut to end before the event unless
					// it is a type-0 or type-1 cell, which keeps its end.
					if (_calendarData.calendarEvent[0].dataType != 1 && _calendarData.calendarEvent[0].dataType != 0)
					{
						_calendarData.calendarEvent[0].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
					}

					_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
				}
				else if (_calendarData.calendarEvent.Count > 1)
				{


					_calendarData.calendarEvent.Add(_data);

					// Type-0 and type-1 cells are never trimmed. Any other cell before the event
					// is cut to end a minute before it, or removed when it starts at the same
					// minute. Example: tail free 09:01-23:59 and an event 10:00-11:00 give free
					// 09:01-09:59, the event, then free 11:01-23:59.
					if (_calendarData.calendarEvent[_calendarData.calendarEvent.Count-2].dataType != 1 && _calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].dataType != 0)
                    {
						if(_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].timeFrom != _data.timeFrom)
                        {
							_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
						}
                        else
                        {
							_calendarData.calendarEvent.Remove(_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2]);
						}
                    }

					// No tail is added when the event runs to 23:59, since no minutes of the day
					// are left after it.
					if (_data.timeTo != new TimeSpan(23, 59, 0))
					{
						_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
					}


				}
				break;
			// Handled exactly like type 3 above.
			case 4:
				if (_calendarData.calendarEvent.Count == 1)
				{
					_calendarData.calendarEvent.Add(_data);

					_calendarData.calendarEvent[0].timeFrom = new TimeSpan(0, 0, 0);

					if (_calendarData.calendarEvent[0].dataType != 1 && _calendarData.calendarEvent[0].dataType != 0)
					{
						_calendarData.calendarEvent[0].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
					}
					
					_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
				}
				else if (_calendarData.calendarEvent.Count > 1)
				{

					_calendarData.calendarEvent.Add(_data);

					if (_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].dataType != 1 && _calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].dataType != 0)
					{
						if (_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].timeFrom != _data.timeFrom)
						{
							_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
						}
						else
						{
							_calendarData.calendarEvent.Remove(_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2]);
						}
					}

					if (_data.timeTo != new TimeSpan(23, 59, 0))
					{
						_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
					}

				}
				break;
			// Handled exactly like type 3 above.
			case 5:
				if (_calendarData.calendarEvent.Count == 1)
				{
					_calendarData.calendarEvent.Add(_data);

					_calendarData.calendarEvent[0].timeFrom = new TimeSpan(0, 0, 0);

					if (_calendarData.calendarEvent[0].dataType != 1 && _calendarData.calendarEvent[0].dataType != 0)
					{
						_calendarData.calendarEvent[0].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
					}

					_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
				}
				else if (_calendarData.calendarEvent.Count > 1)
				{

					_calendarData.calendarEvent.Add(_data);

					if (_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].dataType != 1 && _calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].dataType != 0)
					{
						if (_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].timeFrom != _data.timeFrom)
						{
							_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
						}
						else
						{
							_calendarData.calendarEvent.Remove(_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2]);
						}
					}

					if (_data.timeTo != new TimeSpan(23, 59, 0))
					{
						_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
					}
				}
				break;
			// Handled exactly like type 3 above.
			case 8:
				if (_calendarData.calendarEvent.Count == 1)
				{
					_calendarData.calendarEvent.Add(_data);

					_calendarData.calendarEvent[0].timeFrom = new TimeSpan(0, 0, 0);

					if (_calendarData.calendarEvent[0].dataType != 1 && _calendarData.calendarEvent[0].dataType != 0)
					{
						_calendarData.calendarEvent[0].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
					}

					_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
				}
				else if (_calendarData.calendarEvent.Count > 1)
				{
					_calendarData.calendarEvent.Add(_data);

					if (_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].dataType != 1 && _calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].dataType != 0)
					{
						if (_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].timeFrom != _data.timeFrom)
						{
							_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
						}
						else
						{
							_calendarData.calendarEvent.Remove(_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2]);
						}
					}

					if (_data.timeTo != new TimeSpan(23, 59, 0))
					{
						_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
					}


				}
				break;
			// Handled exactly like type 3 above.
			case 9:
				if (_calendarData.calendarEvent.Count == 1)
				{
					_calendarData.calendarEvent.Add(_data);

					_calendarData.calendarEvent[0].timeFrom = new TimeSpan(0, 0, 0);

					if (_calendarData.calendarEvent[0].dataType != 1 && _calendarData.calendarEvent[0].dataType != 0)
					{
						_calendarData.calendarEvent[0].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
					}

					_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
				}
				else if (_calendarData.calendarEvent.Count > 1)
				{

					_calendarData.calendarEvent.Add(_data);

					if (_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].dataType != 1 && _calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].dataType != 0)
					{
						if (_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].timeFrom != _data.timeFrom)
						{
							_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
						}
						else
						{
							_calendarData.calendarEvent.Remove(_calendarData.calendarEvent[_calendarData.calendarEvent.Count - 2]);
						}
					}

					if (_data.timeTo != new TimeSpan(23, 59, 0))
					{
						_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
					}

				}
				break;
		}
	}

	/// <summary>
	/// Places one event inside an existing free (type 7) cell anywhere in the day; AddEvent, by
	/// contrast, only works at the tail. For each handled type it scans from the start for the
	/// first cell whose span holds the event's whole span. If that cell is free it is split and the
	/// scan stops; if not, the scan goes on. An event that lies within no free cell therefore
	/// leaves the day unchanged. Types 0, 1 and 2, and numbers not listed, change nothing. The same
	/// DayData is returned, edited in place.
	/// </summary>
	public AgendaData.DayData IntroduceEvent(AgendaData.DayData _calendarData,AgendaData.DayData.CalendarEvent _data)
	{
		switch (_data.dataType)
		{
			case 0:

				break;
			case 1:

				break;
			case 2:

				break;
			case 3:
				for (int i = 0; i < _calendarData.calendarEvent.Count; i++)
				{

					// For an event whose timeFrom is not after its timeTo, the four tests come
					// down to the cell starting at or before the event and ending at or after it.
					// An event that crosses a cell boundary matches no cell.
					if (_data.timeFrom <= _calendarData.calendarEvent[i].timeTo && _data.timeFrom >= _calendarData.calendarEvent[i].timeFrom && _data.timeTo <= _calendarData.calendarEvent[i].timeTo && _data.timeTo >= _calendarData.calendarEvent[i].timeFrom)
					{
						if (_calendarData.calendarEvent[i].dataType == 7)
						{
							// Three placements follow: same start, same end, or strictly inside.
							// The free cell is split into up to three pieces, one minute apart.
							if (_data.timeFrom == _calendarData.calendarEvent[i].timeFrom)
							{
								Console.WriteLine(_calendarData.calendarEvent[i].timeTo);
								if (_data.timeTo == _calendarData.calendarEvent[i].timeTo)
								{
									// Exact fit: the free cell is replaced by an assist cell built
									// from the event's fields.
									_calendarData.calendarEvent[i] = CreateAssistCell(_data.timeFrom, _data.timeTo, _data.title, _data.description, _data.linkedID, _data.eventArea);
								}
								else
								{
									TimeSpan _saveTime = _calendarData.calendarEvent[i].timeTo;
									_calendarData.calendarEvent[i] = CreateAssistCell(_data.timeFrom, _data.timeTo,_data.title,_data.description, _data.linkedID, _data.eventArea);
									// The remainder runs up to the free cell's end, saved before the
									// cell is replaced, so no following cell is needed. With free
									// 09:00-12:00 and an event of 09:00-10:00, it is 10:01-12:00.
									_calendarData.calendarEvent.Insert(i + 1, CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), _saveTime));

								}
							}
							else if (_data.timeTo == _calendarData.calendarEvent[i].timeTo)
							{
								// Same end: a free piece from the cell's start to one minute
								// before the event is inserted at i. This pushes the old free cell
								// to i+1, where it is then replaced. Example: free 09:00-12:00 and
								// an event 11:00-12:00 give free 09:00-10:59, then the event.
								_calendarData.calendarEvent.Insert(i, CreateBasicNothingCell(_calendarData.calendarEvent[i].timeFrom, _data.timeFrom - new TimeSpan(0, 1, 0)));
								_calendarData.calendarEvent[i + 1] = CreateAssistCell(_data.timeFrom, _data.timeTo, _data.title, _data.description, _data.linkedID, _data.eventArea);
							}
							else
							{

                                // Strictly inside: the assist cell goes in at i+1, and the cell
                                // that followed shifts to i+2. The free remainder ends one minute
                                // before that cell starts, or at cell i's own end when there is
                                // none. Example: free 09:00-12:00 followed by a cell at 12:01 and
                                // an event 10:00-11:00 give free 09:00-09:59, the event, then free
                                // 11:01-12:00.
                                _calendarData.calendarEvent.Insert(i + 1, CreateAssistCell(_data.timeFrom, _data.timeTo, _data.title, _data.description, _data.linkedID, _data.eventArea));
                                if(_calendarData.calendarEvent.Count != i + 2)
								{
									_calendarData.calendarEvent.Insert(i + 2, CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), _calendarData.calendarEvent[i + 2].timeFrom - new TimeSpan(0, 1, 0)));
								}
                                else
								{
									_calendarData.calendarEvent.Add(CreateBasicNothingCell(_calendarData.calendarEvent[i+1].timeTo + new TimeSpan(0, 1, 0), _calendarData.calendarEvent[i].timeTo));
								}
								// Cutting cell i must come last, because the branch above may
								// still read its original timeTo.
								_calendarData.calendarEvent[i].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
							}

							// Ends the scan after the first free cell that holds the event, so the
							// cells just inserted are not scanned again.
							break;
						}
					}
				}
				

				break;
			// Same placement rules as type 3, but the stored cell is a new occupied cell from
			// CreateOccupedCell. It carries the event's title, description and linked fields, and
			// an empty title brings in that method's default text.
			case 4:
				for (int i = 0; i < _calendarData.calendarEvent.Count; i++)
				{

					if (_data.timeFrom <= _calendarData.calendarEvent[i].timeTo && _data.timeFrom >= _calendarData.calendarEvent[i].timeFrom && _data.timeTo <= _calendarData.calendarEvent[i].timeTo && _data.timeTo >= _calendarData.calendarEvent[i].timeFrom)
					{
						if (_calendarData.calendarEvent[i].dataType == 7)
						{
							if (_data.timeFrom == _calendarData.calendarEvent[i].timeFrom)
							{
								if (_data.timeTo == _calendarData.calendarEvent[i].timeTo)
								{
									_calendarData.calendarEvent[i] = CreateOccupedCell(_data.timeFrom, _data.timeTo, _data.title, _data.description, _data.linkedNotificationTimeReceived,_data.waitingForUser);
								}
								else
								{
									TimeSpan _saveTime = _calendarData.calendarEvent[i].timeTo;
									_calendarData.calendarEvent[i] = CreateOccupedCell(_data.timeFrom, _data.timeTo, _data.title, _data.description, _data.linkedNotificationTimeReceived, _data.waitingForUser);
									_calendarData.calendarEvent.Insert(i + 1, CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), _saveTime));

								}
							}
							else if (_data.timeTo == _calendarData.calendarEvent[i].timeTo)
							{
								_calendarData.calendarEvent.Insert(i, CreateBasicNothingCell(_calendarData.calendarEvent[i].timeFrom, _data.timeFrom - new TimeSpan(0, 1, 0)));
								_calendarData.calendarEvent[i + 1] = CreateOccupedCell(_data.timeFrom, _data.timeTo, _data.title, _data.description, _data.linkedNotificationTimeReceived, _data.waitingForUser);
							}
							else
							{

								// Cell i is shortened before the inserts. The free piece at i+2
								// takes cell i's end, saved before the shortening.
								TimeSpan _saveTime = _calendarData.calendarEvent[i].timeTo;
								_calendarData.calendarEvent[i].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
								_calendarData.calendarEvent.Insert(i + 1, CreateOccupedCell(_data.timeFrom, _data.timeTo, _data.title, _data.description, _data.linkedNotificationTimeReceived, _data.waitingForUser));
								_calendarData.calendarEvent.Insert(i + 2, CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), _saveTime));

							}

							break;
						}
					}
				}
				break;
			// Same placement rules, but the caller's own object is stored in the list rather than
			// a new cell. Later edits to that list cell therefore also change the caller's object.
			case 5:
				for (int i = 0; i < _calendarData.calendarEvent.Count; i++)
				{

					if (_data.timeFrom <= _calendarData.calendarEvent[i].timeTo && _data.timeFrom >= _calendarData.calendarEvent[i].timeFrom && _data.timeTo <= _calendarData.calendarEvent[i].timeTo && _data.timeTo >= _calendarData.calendarEvent[i].timeFrom)
					{
						if (_calendarData.calendarEvent[i].dataType == 7)
						{
							if (_data.timeFrom == _calendarData.calendarEvent[i].timeFrom)
							{

								if (_data.timeTo == _calendarData.calendarEvent[i].timeTo)
								{
									_calendarData.calendarEvent[i] = _data;
								}
								else
								{
									TimeSpan _saveTime = _calendarData.calendarEvent[i].timeTo;
									_calendarData.calendarEvent[i] = _data;
									_calendarData.calendarEvent.Insert(i + 1, CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), _saveTime));

								}
							}
							else if (_data.timeTo == _calendarData.calendarEvent[i].timeTo)
							{
								_calendarData.calendarEvent.Insert(i, CreateBasicNothingCell(_calendarData.calendarEvent[i].timeFrom, _data.timeFrom - new TimeSpan(0, 1, 0)));
								_calendarData.calendarEvent[i + 1] = _data;
							}
							else
							{

								// As for type 4, cell i's end is saved before the cut so the free
								// remainder can run up to it.
								TimeSpan _saveTime = _calendarData.calendarEvent[i].timeTo;
								_calendarData.calendarEvent[i].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
								_calendarData.calendarEvent.Insert(i + 1, _data);
								_calendarData.calendarEvent.Insert(i + 2, CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), _saveTime));

							}

							break;
						}
					}
				}
				break;
			// Stores a new selected cell that holds only the span. Where a free remainder is
			// needed, its end is one minute before the start of the following cell.
			case 8:
				for (int i = 0; i < _calendarData.calendarEvent.Count; i++)
				{

					if (_data.timeFrom <= _calendarData.calendarEvent[i].timeTo && _data.timeFrom >= _calendarData.calendarEvent[i].timeFrom && _data.timeTo <= _calendarData.calendarEvent[i].timeTo && _data.timeTo >= _calendarData.calendarEvent[i].timeFrom)
					{
						if (_calendarData.calendarEvent[i].dataType == 7)
						{
							
							if (_data.timeFrom == _calendarData.calendarEvent[i].timeFrom)
							{
								if (_data.timeTo == _calendarData.calendarEvent[i].timeTo)
								{
									_calendarData.calendarEvent[i] = CreateSelectedCell(_data.timeFrom, _data.timeTo);
								}
								else
								{
									
									_calendarData.calendarEvent[i] = CreateSelectedCell(_data.timeFrom, _data.timeTo);
									// When the selected cell is last, reading index i+1 throws
									// before anything is inserted. The handler prints the error
									// and appends a free tail up to 23:59 instead.
									try
									{
										_calendarData.calendarEvent.Insert(i + 1, CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), _calendarData.calendarEvent[i + 1].timeFrom - new TimeSpan(0, 1, 0)));
									}
									catch(Exception _e)
                                    {
										Console.WriteLine(_e);
										_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
									}

								}
							}
							else if (_data.timeTo == _calendarData.calendarEvent[i].timeTo)
							{
								_calendarData.calendarEvent.Insert(i, CreateBasicNothingCell(_calendarData.calendarEvent[i].timeFrom, _data.timeFrom - new TimeSpan(0, 1, 0)));
								_calendarData.calendarEvent[i + 1] = CreateSelectedCell(_data.timeFrom, _data.timeTo);
							}
							else
							{

								_calendarData.calendarEvent[i].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
								_calendarData.calendarEvent.Insert(i + 1, CreateSelectedCell(_data.timeFrom, _data.timeTo));
								// Same fallback for the middle split: with no cell after the new
								// selected cell, the free remainder runs to 23:59.
								try
								{
									_calendarData.calendarEvent.Insert(i + 2, CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), _calendarData.calendarEvent[i + 2].timeFrom - new TimeSpan(0, 1, 0)));
								}
								catch (Exception _e)
								{
									Console.WriteLine(_e);
									_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
								}

							}

							break;
						}
					}
				}

				break;
			// Stores the caller's object, as type 5 does. The same-start split keeps the free
			// cell's saved end, while the middle split takes its end from the next cell and falls
			// back to 23:59, as type 8 does.
			case 9:
				for (int i = 0; i < _calendarData.calendarEvent.Count; i++)
				{

					if (_data.timeFrom <= _calendarData.calendarEvent[i].timeTo && _data.timeFrom >= _calendarData.calendarEvent[i].timeFrom && _data.timeTo <= _calendarData.calendarEvent[i].timeTo && _data.timeTo >= _calendarData.calendarEvent[i].timeFrom)
					{
						if (_calendarData.calendarEvent[i].dataType == 7)
						{
							if (_data.timeFrom == _calendarData.calendarEvent[i].timeFrom)
							{

								if (_data.timeTo == _calendarData.calendarEvent[i].timeTo)
								{
									_calendarData.calendarEvent[i] = _data;
								}
								else
								{
									TimeSpan _saveTime = _calendarData.calendarEvent[i].timeTo;
									_calendarData.calendarEvent[i] = _data;
									_calendarData.calendarEvent.Insert(i + 1, CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), _saveTime));

								}
							}
							else if (_data.timeTo == _calendarData.calendarEvent[i].timeTo)
							{
								_calendarData.calendarEvent.Insert(i, CreateBasicNothingCell(_calendarData.calendarEvent[i].timeFrom, _data.timeFrom - new TimeSpan(0, 1, 0)));
								_calendarData.calendarEvent[i + 1] = _data;
							}
							else
							{

								_calendarData.calendarEvent[i].timeTo = _data.timeFrom - new TimeSpan(0, 1, 0);
								_calendarData.calendarEvent.Insert(i + 1, _data);
								try
								{
									_calendarData.calendarEvent.Insert(i + 2, CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), _calendarData.calendarEvent[i + 2].timeFrom - new TimeSpan(0, 1, 0)));
								}
								catch (Exception _e)
								{
									Console.WriteLine(_e);
									_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), new TimeSpan(23, 59, 0)));
								}

							}

							break;
						}
					}
				}

				break;

			// Handles only an event that starts where a free cell starts and ends before that cell
			// does. The cell becomes a CreateUselessCell cell followed by a free remainder up to
			// the saved end. Any other placement changes nothing, and the scan stops only in this
			// branch.
			case 10:
				for (int i = 0; i < _calendarData.calendarEvent.Count; i++)
				{

					if (_data.timeFrom <= _calendarData.calendarEvent[i].timeTo && _data.timeFrom >= _calendarData.calendarEvent[i].timeFrom && _data.timeTo <= _calendarData.calendarEvent[i].timeTo && _data.timeTo >= _calendarData.calendarEvent[i].timeFrom)
					{
						if (_calendarData.calendarEvent[i].dataType == 7)
						{
							if (_data.timeFrom == _calendarData.calendarEvent[i].timeFrom)
							{
								if (_data.timeTo == _calendarData.calendarEvent[i].timeTo)
								{
								}
								else
								{
									TimeSpan _saveTime = _calendarData.calendarEvent[i].timeTo;
									_calendarData.calendarEvent[i]  = CreateUselessCell(_data.timeFrom,_data.timeTo);
									try
									{
										_calendarData.calendarEvent.Insert(i + 1, CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0),_saveTime));
									}
									catch (Exception _e)
									{
										Console.WriteLine(_e);
										_calendarData.calendarEvent.Add(CreateBasicNothingCell(_data.timeTo + new TimeSpan(0, 1, 0), _saveTime));
									}

									break;
								}
							}
						}
					}
				}

				break;
		}

        return _calendarData;
	}

	/// <summary>
	/// Turns the cell at _position back into free time and merges it with free (type 7) cells on
	/// either side, so no free cell is left next to the new free span. _position must be a valid
	/// index, and at index 0 the list also needs a second cell because index 1 is read. Example:
	/// free 08:00-09:59, event 10:00-10:59, free 11:00-12:00; removing index 1 leaves one free cell
	/// 08:00-12:00.
	/// </summary>
	public void RemoveEvent(AgendaData.DayData _calendarData,int _position)
	{
		if (_position > 0)
		{
			// Previous cell free: it is stretched over the removed cell, and also over the next
			// cell when that one is free too.
			if (_calendarData.calendarEvent[_position - 1].dataType == 7)
			{
				if (_position != _calendarData.calendarEvent.Count-1)
				{
					if (_calendarData.calendarEvent[_position+1].dataType == 7)
					{
						_calendarData.calendarEvent[_position - 1].timeTo = _calendarData.calendarEvent[_position + 1].timeTo;
						// After the first Remove, the following free cell has shifted into
						// _position, so the second Remove deletes it. Its span is already covered
						// by the stretched previous cell.
						_calendarData.calendarEvent.Remove(_calendarData.calendarEvent[_position]);
						_calendarData.calendarEvent.Remove(_calendarData.calendarEvent[_position]);
					}
					else
					{
						_calendarData.calendarEvent[_position - 1].timeTo = _calendarData.calendarEvent[_position].timeTo;
						_calendarData.calendarEvent.Remove(_calendarData.calendarEvent[_position]);
					}
				}
				else
				{
					_calendarData.calendarEvent[_position - 1].timeTo = _calendarData.calendarEvent[_position].timeTo;
					_calendarData.calendarEvent.Remove(_calendarData.calendarEvent[_position]);
				}

				
			}
			else
			{
				// Previous cell not free: the removed span is given to the next cell when that one
				// is free. Otherwise the cell is swapped for a free cell with the same span.
				if (_calendarData.calendarEvent.Count != _position+1)
				{
					Console.WriteLine(_calendarData.calendarEvent[_position + 1].dataType);
					Console.WriteLine("");
					if (_calendarData.calendarEvent[_position + 1].dataType == 7)
					{
						_calendarData.calendarEvent[_position + 1].timeFrom = _calendarData.calendarEvent[_position].timeFrom;
						_calendarData.calendarEvent.Remove(_calendarData.calendarEvent[_position]);
					}
					else
					{
						_calendarData.calendarEvent[_position] = CreateBasicNothingCell(_calendarData.calendarEvent[_position].timeFrom,_calendarData.calendarEvent[_position].timeTo);
					}
				}
				else
				{
					// Last cell: inserting the free copy at _position pushes the event to
					// _position+1, which is then removed. The net effect is a replacement.
					_calendarData.calendarEvent.Insert(_position, CreateBasicNothingCell(_calendarData.calendarEvent[_position].timeFrom,_calendarData.calendarEvent[_position].timeTo));
					_calendarData.calendarEvent.Remove(_calendarData.calendarEvent[_position + 1]);
				}

				
			}
			
		}
		else
		{
			// Index 0 has no previous cell, so only the next cell is checked for merging. The null
			// test covers a null entry, not a missing one.
			if (_calendarData.calendarEvent[_position + 1] != null && _calendarData.calendarEvent[_position + 1].dataType == 7)
            {
				_calendarData.calendarEvent[_position + 1].timeFrom = _calendarData.calendarEvent[_position].timeFrom;
				_calendarData.calendarEvent.Remove(_calendarData.calendarEvent[_position]);
			}
			else
			{
				_calendarData.calendarEvent.Insert(_position, CreateBasicNothingCell(_calendarData.calendarEvent[_position].timeFrom, _calendarData.calendarEvent[_position].timeTo));
				_calendarData.calendarEvent.Remove(_calendarData.calendarEvent[_position + 1]);
			}
			
		}
			
	}

	/// <summary>
	/// Builds an empty cell (type 6) with no title. AddEvent gives this type to time before a
	/// type-0 event and after a type-1 event.
	/// </summary>
	public AgendaData.DayData.CalendarEvent CreateBasicEmptyCell(TimeSpan _timeFrom,TimeSpan _timeTo)
	{
		return new AgendaData.DayData.CalendarEvent
		{
			dataType = 6,
			timeFrom = _timeFrom,
			timeTo = _timeTo,
			description = "Empty cell"
		};
	}

	/// <summary>
	/// Builds a free cell (type 7). This is the only type that IntroduceEvent splits, that
	/// RemoveEvent merges with and that CollateAgendas checks against a contact's day.
	/// </summary>
	public AgendaData.DayData.CalendarEvent CreateBasicNothingCell(TimeSpan _timeFrom,TimeSpan _timeTo)
	{
		return new AgendaData.DayData.CalendarEvent
		{
			dataType = 7,
			timeFrom = _timeFrom,
			timeTo = _timeTo,
			title = "Free time",
			description = "You have no events at this time"
		};
	}

	/// <summary>
	/// Builds a type-3 cell; linkedID and eventArea are 0 when omitted.
	/// </summary>
	public AgendaData.DayData.CalendarEvent CreateAssistCell(TimeSpan _timeFrom,TimeSpan _timeTo,string _title,string _description, int _linkedID = 0, int _eventArea = 0)
	{
		return new AgendaData.DayData.CalendarEvent
		{
			dataType = 3,
			timeFrom = _timeFrom,
			timeTo = _timeTo,
			title = _title,
			description = _description,
			linkedID = _linkedID,
			eventArea = _eventArea,
		};
	}

	/// <summary>
	/// Builds a type-4 cell with a fixed default title and description. A non-empty title replaces
	/// both, so a title given with no description leaves the description empty. _timeSet is stored
	/// as linkedNotificationTimeReceived.
	/// </summary>
	public AgendaData.DayData.CalendarEvent CreateOccupedCell(TimeSpan _timeFrom,TimeSpan _timeTo, string title = "", string description = "", string _timeSet = "", string _waitingForUser = "")
	{
		AgendaData.DayData.CalendarEvent _event = new AgendaData.DayData.CalendarEvent
		{
			dataType = 4,
			timeFrom = _timeFrom,
			timeTo = _timeTo,
			title = "Occuped",
			description = "This time is occuped by you or your contact",
			linkedNotificationTimeReceived = _timeSet,
			waitingForUser = _waitingForUser
			
		};

		if(title != "")
        {
			_event.title = title;
			_event.description = description;
        }

		return _event;
	}
	/// <summary>
	/// Builds a type-8 cell with only a span and a fixed title. IntroduceEvent uses it for type-8
	/// events, so their other fields are not kept.
	/// </summary>
	public AgendaData.DayData.CalendarEvent CreateSelectedCell(TimeSpan _timeFrom,TimeSpan _timeTo)
	{
		return new AgendaData.DayData.CalendarEvent
		{
			dataType = 8,
			timeFrom = _timeFrom,
			timeTo = _timeTo,
			title = "Selected Time",
			description = ""
		};
	}

	/// <summary>
	/// Builds a type-9 cell carrying the waiting user and the received-time text.
	/// </summary>
	public AgendaData.DayData.CalendarEvent CreateWaitingMeetingResponseCell(TimeSpan _timeFrom, TimeSpan _timeTo,string _title,string _description, string _waitingForUser,string _linkedNotificationTimeReceived)
	{
		return new AgendaData.DayData.CalendarEvent
		{
			dataType = 9,
			timeFrom = _timeFrom,
			timeTo = _timeTo,
			title = _title,
			description = _description,
			waitingForUser = _waitingForUser,
			linkedNotificationTimeReceived = _linkedNotificationTimeReceived,
		};
	}

	/// <summary>
	/// Builds a type-5 cell with the same fields as CreateWaitingMeetingResponseCell; only the type
	/// number differs.
	/// </summary>
	public AgendaData.DayData.CalendarEvent CreateMeetingSomeoneCell(TimeSpan _timeFrom,TimeSpan _timeTo,string _title,string _description, string _waitingForUser, string _linkedNotificationTimeReceived)
	{
		return new AgendaData.DayData.CalendarEvent
		{
			dataType = 5,
			timeFrom = _timeFrom,
			timeTo = _timeTo,
			title = _title,
			description = _description,
			waitingForUser = _waitingForUser,
			linkedNotificationTimeReceived = _linkedNotificationTimeReceived
		};
	}

	/// <summary>
	/// Builds a type-10 cell holding only a span; title and description are left unset.
	/// </summary>
	public AgendaData.DayData.CalendarEvent CreateUselessCell(TimeSpan _timeFrom,TimeSpan _timeTo)
    {
		return new AgendaData.DayData.CalendarEvent
		{
			dataType = 10,
			timeFrom = _timeFrom,
			timeTo = _timeTo,
		};
	}

	// ================================================= //
	// ================= [OTHER METHODS] =============== //
	// ================================================= //
  	
	public AgendaData.DayData NewUserDay(AgendaData.DayData eventCalendar, AgendaData.DayData userCalendar)
    {

        // Appends one empty cell spanning the whole day without clearing the list, so userCalendar
        // is expected to be empty on entry. Only type-0 and type-1 cells from eventCalendar then
        // go to AddEvent, in list order, which must be ascending time. Example: a type-0 cell at
        // 09:00 and a type-1 cell at 17:00 give empty, the 09:00 cell, free 09:01-16:59, the 17:00
        // cell, then empty 17:01-23:59.
        userCalendar.calendarEvent.Add(new AgendaData.DayData.CalendarEvent { dataType = 6,timeFrom = new TimeSpan(0,0,0),timeTo = new TimeSpan(23,59,0)});

		for (int i = 0; i< eventCalendar.calendarEvent.Count; i++)
        {
			Console.WriteLine(i);
			// A failure on one cell is printed and skipped, so the loop carries on and the day may
			// be left partly built.
			try
			{
				if (eventCalendar.calendarEvent[i].dataType == 0 || eventCalendar.calendarEvent[i].dataType == 1)
				{

					AddEvent(userCalendar,eventCalendar.calendarEvent[i]);
				}
			}
			catch(Exception _e)
			{
				Console.WriteLine(_e);
			}
        }

        return userCalendar;
    }

	/// <summary>
	/// Builds one collated day per day of the agenda held by TaltaTra.Application, taking day
	/// number and month from there. The events come from personalAgenda at the same index, so
	/// personalAgenda needs at least as many days. collatedAgenda.dayData should be empty on entry,
	/// since each new day is added and then read back at index i.
	/// </summary>
	public AgendaData.PersonalAgenda NewCollatedDay(AgendaData.PersonalAgenda personalAgenda, AgendaData.PersonalAgenda collatedAgenda)
    {
		Console.WriteLine(TaltaTra.Application.agendaData.personalAgenda.dayData.Count);
		Console.WriteLine("");
        for (int i = 0; i < TaltaTra.Application.agendaData.personalAgenda.dayData.Count;i++)
        {
			AgendaData.DayData _tempDay = new AgendaData.DayData();
			_tempDay.dayNumber = TaltaTra.Application.agendaData.personalAgenda.dayData[i].dayNumber;
			_tempDay.dayMonth = TaltaTra.Application.agendaData.personalAgenda.dayData[i].dayMonth;
            collatedAgenda.dayData.Add(_tempDay);
			// Seeds the day with one whole-day empty cell so that AddEvent's single-cell branch
			// handles the first event.
			collatedAgenda.dayData[i].calendarEvent.Add(new AgendaData.DayData.CalendarEvent { dataType = 6, timeFrom = new TimeSpan(0, 0, 0), timeTo = new TimeSpan(23, 59, 0) });
            for (int j = 0; j < personalAgenda.dayData[i].calendarEvent.Count;j++)
            {
                // Types 0, 1, 9 and 5 are added as the very objects from personalAgenda, so both
                // agendas hold the same cells. Types 4 and 3 are rebuilt as new cells, and the
                // occupied copy keeps only span, title and description. Other types are skipped,
                // and AddEvent needs the source cells in ascending time.
                if(personalAgenda.dayData[i].calendarEvent[j].dataType == 0 || personalAgenda.dayData[i].calendarEvent[j].dataType == 1 )
                {
					AddEvent(collatedAgenda.dayData[i], personalAgenda.dayData[i].calendarEvent[j]);
				}

				if (personalAgenda.dayData[i].calendarEvent[j].dataType == 4)
				{
					AddEvent(collatedAgenda.dayData[i], CreateOccupedCell(personalAgenda.dayData[i].calendarEvent[j].timeFrom, personalAgenda.dayData[i].calendarEvent[j].timeTo, personalAgenda.dayData[i].calendarEvent[j].title,
					personalAgenda.dayData[i].calendarEvent[j].description));
				}

				if (personalAgenda.dayData[i].calendarEvent[j].dataType == 3)
				{
					AddEvent(collatedAgenda.dayData[i], CreateAssistCell(personalAgenda.dayData[i].calendarEvent[j].timeFrom, personalAgenda.dayData[i].calendarEvent[j].timeTo, personalAgenda.dayData[i].calendarEvent[j].title,personalAgenda.dayData[i].calendarEvent[j].description, personalAgenda.dayData[i].calendarEvent[j].linkedID, personalAgenda.dayData[i].calendarEvent[j].eventArea));
				}

				if(personalAgenda.dayData[i].calendarEvent[j].dataType == 9)
                {
					AddEvent(collatedAgenda.dayData[i], personalAgenda.dayData[i].calendarEvent[j]);
                }

				if(personalAgenda.dayData[i].calendarEvent[j].dataType == 5)
                {
					AddEvent(collatedAgenda.dayData[i], personalAgenda.dayData[i].calendarEvent[j]);
				}
				
            }
        }


		return collatedAgenda;
    }

    
 
	/// <summary>
	/// Marks the contact's busy time inside each free cell of preCollatedAgenda, matching days with
	/// contactAgenda by index. _outPut is the same object as preCollatedAgenda, so that agenda is
	/// changed in place and returned.
	/// </summary>
	public AgendaData.PersonalAgenda CollateAgendas(AgendaData.PersonalAgenda contactAgenda,AgendaData.PersonalAgenda preCollatedAgenda, UserProfile contactProfile)
    {
		AgendaData.PersonalAgenda _outPut = preCollatedAgenda;

		for (int i = 0; i < preCollatedAgenda.dayData.Count; i++)
		{
            for (int j = 0; j < preCollatedAgenda.dayData[i].calendarEvent.Count; j++)
            {
                // Only free cells are checked. The loop bound is read again on each pass, so cells
                // that IntroduceEvent inserts on this day are visited too, including new free
                // remainders.
                if (preCollatedAgenda.dayData[i].calendarEvent[j].dataType == 7)
                {
					TimeSpan _timeFrom = preCollatedAgenda.dayData[i].calendarEvent[j].timeFrom;
					TimeSpan _timeTo = preCollatedAgenda.dayData[i].calendarEvent[j].timeTo;

					List<AgendaData.DayData.CalendarEvent> _temporalList = new List<AgendaData.DayData.CalendarEvent>();
					// If contactAgenda has fewer days, indexing it throws. The error is printed,
					// and whatever was gathered before it is still applied below.
					try
                    {
						Console.WriteLine(preCollatedAgenda.dayData.Count);
						Console.WriteLine(contactAgenda.dayData[i].calendarEvent.Count);

						Console.WriteLine("");
						for (int z = 0; z < contactAgenda.dayData[i].calendarEvent.Count; z++)
						{
							Console.WriteLine("=================> " + z);
							Console.WriteLine("");
							// Contact cells of types 7, 0, 1, 8 and 6 do not count as busy and are
							// skipped; every other type does.
							if (contactAgenda.dayData[i].calendarEvent[z].dataType != 7 && contactAgenda.dayData[i].calendarEvent[z].dataType != 0 && contactAgenda.dayData[i].calendarEvent[z].dataType != 1 && contactAgenda.dayData[i].calendarEvent[z].dataType != 8 && contactAgenda.dayData[i].calendarEvent[z].dataType != 6)
							{
								// Overlap test with inclusive ends. The contact cell matches if it
								// starts inside the free span, or starts earlier and ends inside
								// it, or covers it whole. Example: free 09:00-12:00 and contact
								// 08:00-10:00 match by the second test.
								if ((contactAgenda.dayData[i].calendarEvent[z].timeFrom >= _timeFrom && contactAgenda.dayData[i].calendarEvent[z].timeFrom <= _timeTo) || (contactAgenda.dayData[i].calendarEvent[z].timeFrom <= _timeFrom && contactAgenda.dayData[i].calendarEvent[z].timeTo <= _timeTo && contactAgenda.dayData[i].calendarEvent[z].timeTo >= _timeFrom) || (contactAgenda.dayData[i].calendarEvent[z].timeFrom <= _timeFrom && contactAgenda.dayData[i].calendarEvent[z].timeTo >= _timeTo))
								{
									TimeSpan _tempTimeFrom = contactAgenda.dayData[i].calendarEvent[z].timeFrom;
									TimeSpan _tempTimeTo = contactAgenda.dayData[i].calendarEvent[z].timeTo;
									AgendaData.DayData.CalendarEvent _tempCell = new AgendaData.DayData.CalendarEvent
									{
										title = contactAgenda.dayData[i].calendarEvent[z].title,
										dataType = contactAgenda.dayData[i].calendarEvent[z].dataType,
										timeFrom = contactAgenda.dayData[i].calendarEvent[z].timeFrom,
										timeTo = contactAgenda.dayData[i].calendarEvent[z].timeTo,
										linkedNotificationTimeReceived = contactAgenda.dayData[i].calendarEvent[z].linkedNotificationTimeReceived,
										waitingForUser = contactAgenda.dayData[i].calendarEvent[z].waitingForUser
									};


									// Clips the copy to the free span, so 08:00-10:00 against free
									// 09:00-12:00 becomes 09:00-10:00. The clipped piece then lies
									// within the free cell as IntroduceEvent requires.
									if (_tempTimeFrom < _timeFrom)
									{
										_tempTimeFrom = _timeFrom;
									}

									if (_tempTimeTo > _timeTo)
									{
										_tempTimeTo = _timeTo;
									}

									_tempCell.timeFrom = _tempTimeFrom;
									_tempCell.timeTo = _tempTimeTo;

									_temporalList.Add(_tempCell);
								}
							}
						}
					}
					catch(Exception _e)
                    {
						Console.WriteLine(_e);
						Console.WriteLine("");
					}


					// Each piece becomes a type-4 cell titled with the contact's first and last
					// name. It is placed through the calendarManager held by TaltaTra.Application
					// rather than this instance. A piece that no longer lies wholly inside one
					// free cell, such as one overlapping a piece placed just before, is dropped.
					for (int k = 0; k < _temporalList.Count; k++)
					{
						_outPut.dayData[i] = TaltaTra.Application.calendarManager.IntroduceEvent(_outPut.dayData[i], TaltaTra.Application.calendarManager.CreateOccupedCell(_temporalList[k].timeFrom, _temporalList[k].timeTo, contactProfile.name + " " + contactProfile.lastName + " is occupied", "",_temporalList[k].linkedNotificationTimeReceived,_temporalList[k].waitingForUser));
					}

				}
            }
		}


		return _outPut;
    }


}
}
