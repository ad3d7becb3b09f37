/*
 * Abstract base for log records, holding a time, an index and a message as plain settable values
 * that raise no change notification.
 */
namespace ca.veltania.wpf.Controls
{
	using System;

	public abstract class LogEntry
	{
		private DateTime mLogTime;
		private int mIndex;
		private string mMessage;

		protected LogEntry()
		{
		}

		public DateTime LogTime
		{
			get { return mLogTime; }
			set { mLogTime = value; }
		}

		public int Index
		{
			get { return mIndex; }
			set { mIndex = value; }
		}

		public string Message
		{
			get { return mMessage; }
			set { mMessage = value; }
		}
	}
}
