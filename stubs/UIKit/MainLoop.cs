// Stand-in for the iOS main run loop: work posted to the main thread, and timers that fire on it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UIKit
{
	/// <summary>
	/// The main loop runs on the thread that UIApplication.Main (or a test's NSRunLoop.Main.RunUntil) runs it on.
	/// Work is posted with a due time; with no loop running, InvokeOnMainThread runs the work at once.
	/// </summary>
	public static class MainLoop
	{
		static readonly object gate = new object();
		static readonly List<(DateTime due, long seq, Action action)> queue = new List<(DateTime, long, Action)>();
		static long sequence;
		static int loopThreadId = -1;
		static bool hostRunning;

		public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == loopThreadId;

		/// <summary>Runs the action on the main loop after the delay (never inline).</summary>
		public static void RunLater(double seconds, Action action)
		{
			lock (gate)
			{
				queue.Add((DateTime.UtcNow.AddSeconds(Math.Max(0, seconds)), sequence++, action));
				Monitor.PulseAll(gate);
			}
		}

		public static void Post(Action action) => RunLater(0, action);

		public static void Invoke(Action action)
		{
			if (!hostRunning || IsMainThread)
			{
				action();
				return;
			}
			using (var done = new ManualResetEventSlim())
			{
				Exception error = null;
				Post(() =>
				{
					try { action(); }
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				});
				done.Wait();
				if (error != null)
					throw error;
			}
		}

		/// <summary>Runs due work on the calling thread until the time has come.</summary>
		public static void RunUntil(DateTime until) => Run(() => DateTime.UtcNow >= until.ToUniversalTime(), false);

		/// <summary>The host's loop: runs work until stop() holds and nothing is due.</summary>
		internal static void Run(Func<bool> stop, bool host)
		{
			var previous = loopThreadId;
			loopThreadId = Thread.CurrentThread.ManagedThreadId;
			hostRunning |= host;
			try
			{
				while (true)
				{
					Action next = null;
					lock (gate)
					{
						var now = DateTime.UtcNow;
						int index = -1;
						for (int i = 0; i < queue.Count; i++)
							if (queue[i].due <= now && (index < 0 || queue[i].due < queue[index].due || (queue[i].due == queue[index].due && queue[i].seq < queue[index].seq)))
								index = i;
						if (index >= 0)
						{
							next = queue[index].action;
							queue.RemoveAt(index);
						}
						else if (stop())
							return;
						else
							Monitor.Wait(gate, 10);
					}
					next?.Invoke();
				}
			}
			finally
			{
				loopThreadId = previous;
				if (host)
					hostRunning = false;
			}
		}

		internal static void Wake()
		{
			lock (gate)
				Monitor.PulseAll(gate);
		}
	}
}
