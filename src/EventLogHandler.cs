using System.Diagnostics;

public static class EventLogHandler
{

    /// <summary>
    /// Both WriteMessageToLog overloads and both WriteWarningToLog overloads write under this
    /// source into the Application log.
    /// </summary>
    static string ewSource = "Garnevo - Jallatia Send Messages";
    static string ewLog = "Application";

    /// <summary>
    /// Write event messages to event log
    /// </summary>
    public static void WriteMessageToLog(string Message)
    {
        // Checking for and creating an event source needs administrative rights; without them this
        // throws before any entry is written.
        if (!EventLog.SourceExists(ewSource))
            EventLog.CreateEventSource(ewSource, ewLog);

        EventLog.WriteEntry(ewSource, Message, EventLogEntryType.Information);
    }

    /// <summary>
    /// Write event message with custom event type
    /// </summary>
    /// <param name="EventType">EventLogEntryType</param>
    public static void WriteMessageToLog(string Message, EventLogEntryType EventType)
    {
        if (!EventLog.SourceExists(ewSource))
            EventLog.CreateEventSource(ewSource, ewLog);

        EventLog.WriteEntry(ewSource, Message, EventType);
    }

    /// <summary>
    /// Write warning message to event log
    /// </summary>
    public static void WriteWarningToLog(string Message)
    {
        if (!EventLog.SourceExists(ewSource))
            EventLog.CreateEventSource(ewSource, ewLog);

        // Warnings written with this overload always carry event ID 12000, unlike the overload
        // below that takes its own ID.
        EventLog.WriteEntry(ewSource, Message, EventLogEntryType.Warning, 12000);
    }

    /// <summary>
    /// Write warning message to event log, with custom event ID.
    /// </summary>
    public static void WriteWarningToLog(string Message, int EventID)
    {
        if (!EventLog.SourceExists(ewSource))
            EventLog.CreateEventSource(ewSource, ewLog);

        EventLog.WriteEntry(ewSource, Message, EventLogEntryType.Warning, EventID);
    }

}
