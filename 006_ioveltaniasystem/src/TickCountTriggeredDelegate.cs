using System;

namespace io.veltania.system
{
	/// <summary>
	/// Delegates on the job are all new delegates. The job object creates
	/// a new instance of the timer
	/// </summary>
	public class TickCountTriggeredDelegate
	{
		private UInt32 ticks;
		private Delegate delegateToCall;
		private object[] delegateToCallParameters;

		public UInt32 Ticks { 
			get { return ticks; }
		}

		public TickCountTriggeredDelegate (Delegate delegateToCall, uint ticks, params object[] delegateToCallParameters)
		{
			this.ticks = ticks;
			this.delegateToCall = delegateToCall;
			this.delegateToCallParameters = delegateToCallParameters;
		}

		public event EventHandler<object> TargetDelegateCalled;

		/// <summary>
		/// Returns whether or not more ticks needed in job
		/// </summary>
		public bool RecordTick() {
			DoTick();
			return (ticks == 0) ? false: true;
		}

		public void DoTick()
		{
			// Same countdown as the Action version: a start of zero wraps to UInt32.MaxValue
			// rather than firing.
			ticks--;
			if (ticks == 0)
			{
				// The stored arguments must match the delegate's parameters; exceptions the
				// delegate throws come back wrapped in TargetInvocationException, and then no
				// event is raised.
				object result = delegateToCall.DynamicInvoke (delegateToCallParameters);
				// Listeners receive the delegate's return value, which is null for void delegates.
				if (TargetDelegateCalled != null)
					TargetDelegateCalled (this, result);
			}
		}
	}
}
