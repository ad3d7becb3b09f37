/*
 * Writes each message to trace and appends it to the LAN log entries, numbered by the list's count
 * before the add.
 */
using System.Diagnostics;
using ca.veltania.wpf.Controls;

public sealed partial class ScoreboardViewModel : ViewModelBase
{
    public void AddEntry(string message)
    {
        Trace.WriteLine(message);

        LocalAreaNetworkLogEntries.Add(new RegularLogEntry(LocalAreaNetworkLogEntries.Count, string.Format("{0}", message)));
    }
}
