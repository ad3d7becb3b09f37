/*
 * A log entry that also holds a list of nested entries; Contents stays null until assigned.
 */
namespace ca.veltania.wpf.Controls
{
	using System.Collections.Generic;

	public class CollapsibleLogEntry : LogEntry
	{
		private List<LogEntry> mContents;
		public List<LogEntry> Contents
		{
			get { return mContents; }
			set { mContents = value; }
		}
	}
}
