using System;

namespace io.veltania.system
{
	/// <summary>
	/// Actions on the job are all new delegates. The job object creates
	/// a new instance of the timer
	/// </summary>
	public class TickCountTriggeredAction
	{
		private UInt32 ticks;
		private Action action;
	
		public UInt32 Ticks { 
			get { return ticks; }
		}

		public TickCountTriggeredAction(Action action, UInt32 ticks)
		{
			this.ticks = ticks;
			this.action = action;
		}
	
		/// <summary>
		/// Returns whether or not more ticks needed in job
		/// </summary>
		public bool RecordTick() {
			DoTick();
			// False only on the tick that ran the action; ticking again afterwards wraps the count
			// and returns true.
			return (ticks == 0) ? false: true;
		}

		public void DoTick()
		{
			// Ticks is unsigned, so starting at zero wraps to UInt32.MaxValue and the action waits
			// about four billion ticks instead of running now.
			ticks--;
			if (this.ticks == 0)
				this.action();
		}
	}
}
