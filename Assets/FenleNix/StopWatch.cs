/*
 * Logs, at Debug level, the milliseconds elapsed from construction to Dispose, tagged; meant for a
 * using block.
 */
using System;

namespace FenleNix
{
	public class StopWatch : IDisposable
	{
		private readonly string _tag;
		private readonly int _ticks;

		public StopWatch(string tag)
		{
			_tag = tag;
			_ticks = Environment.TickCount;
		}

		public void Dispose()
		{
			Log.D("[" + _tag + "] Duration: " + (Environment.TickCount - _ticks));
		}
	}
}
