/*
 * Creates log entries from a message, with an optional index that defaults to 0 and an optional
 * timestamp that defaults to the local time at construction. LogTime, Index and Message are set on
 * the base class.
 */
using System;

namespace ca.veltania.wpf.Controls
{
    public class RegularLogEntry : LogEntry
    {
        public RegularLogEntry(string message)
        {
            LogTime = DateTime.Now;
            Index = 0;
            Message = message;
        }        
        public RegularLogEntry(int index, string message)
        {
            LogTime = DateTime.Now;
            Index = index;
            Message = message;
        }

        public RegularLogEntry(DateTime logTime, int index, string message)
        {
            LogTime = logTime;
            Index = index;
            Message = message;   
        }
        
    }
}
