/*
 * Static, level-filtered wrapper over Unity's Debug logging. A message prints only when Threshold
 * is at or below its level, so the default Warn shows warnings and errors. Mute, the highest
 * value, silences everything except Temp, which always prints.
 */
using System;
using UnityEngine;

namespace FenleNix
{
	public enum LogLevel
	{
		Debug,
		Info,
		Warn,
		Error,
		Mute
	}
}


namespace FenleNix
{
	public static class Log
	{
		private static LogLevel _threshold = LogLevel.Warn;
		public static LogLevel Threshold
		{
			get { return _threshold; }
			// Every assignment raises ThresholdChanged with the new value, even when the value is
			// unchanged.
			set
			{
				_threshold = value;
				if (_thresholdChanged != null)
					_thresholdChanged(_threshold);
			}
		}

		private static event Action<LogLevel> _thresholdChanged;
		public static event Action<LogLevel> ThresholdChanged
		{
			add { _thresholdChanged += value; }
			remove { _thresholdChanged -= value; }
		}


		public static void Temp(string message)
		{
			Debug.Log(message);
		}
		
		public static void D(string message)
		{
			if (_threshold <= LogLevel.Debug)
				Debug.Log(message);
		}

		public static void I(string message)
		{
			if (_threshold <= LogLevel.Info)
				Debug.Log(message);
		}

		public static void W(string message)
		{
			if (_threshold <= LogLevel.Warn)
				Debug.LogWarning(message);
		}

		public static void E(string message)
		{
			if (_threshold <= LogLevel.Error)
				Debug.LogError(message);
		}

		public static void E(string message, Exception ex)
		{
			if (_threshold <= LogLevel.Error)
				Debug.LogError(message + Environment.NewLine + ex);
		}
	}
}
