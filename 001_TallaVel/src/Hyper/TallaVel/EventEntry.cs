/*
 * Keeps a snapshot of an event log entry's time, type and message; the first constructor also logs
 * the message, and the second copies another snapshot.
 */
using System;
using System.Diagnostics;

namespace Hyper.TallaVel
{
public class EventEntry
{
	public EventLogEntryType EntryType;
	public string Message;
	public DateTime Date;

	public EventEntry( EventLogEntry Entry )
	{
		Log.Add( "saving event entry: " + Entry.Message );
		Date = Entry.TimeWritten;
		EntryType = Entry.EntryType;
		Message = Entry.Message;
	}

   public EventEntry(EventEntry Entry)
	{
      Date = Entry.Date;
		EntryType = Entry.EntryType;
		Message = Entry.Message;
   }

}

}
