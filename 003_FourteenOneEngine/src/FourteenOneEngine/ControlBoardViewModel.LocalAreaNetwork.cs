/*
 * Sends a snapshot of the match to interested network peers when broadcasting is on, and records
 * networking messages both in the trace output and in an on-screen log list.
 */
using ca.veltania.wpf.Controls;
using System.Diagnostics;
using Trace = System.Diagnostics.Trace;

namespace FourteenOneEngine
{
    public partial class ControlBoardViewModel : ViewModelBase
    {
        private void SendMatchState(FourteenOneEngine.Serialization.LiveEventParameters liveEvtParams = null)
        {
            if (DoBroadcastMatchState)
            {
                AddLocalAreaNetworkLoggingLine($"Match state changed. Sending update to {_localNetworkMessaging.InterestsCount} interested peers.");
                var match = CreateMatchStateObject();
                // Live-event parameters are attached to the snapshot only when the caller supplies
                // them; otherwise the field stays null.
                match.LiveEvtParams = liveEvtParams;
                _localNetworkMessaging.SendMatchState(match);
            }
        }

        public void AddLocalAreaNetworkLoggingLine(string lineText)
        {
            Trace.WriteLine(lineText);
            // Each entry is numbered with the list count before it is added, so entries run 0, 1,
            // 2 and so on. Null text is stored as an empty string.
            LocalAreaNetworkLogEntries.Add(new RegularLogEntry(LocalAreaNetworkLogEntries.Count, lineText ?? ""));
        }
    }
}
