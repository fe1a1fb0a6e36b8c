using System;
using UnityEngine;

namespace SoltaVex.Core
{
	/// <summary>
	/// A time span Unity can store in an asset, written as days, hours, minutes and seconds. It
	/// converts to and from TimeSpan.
	/// </summary>
	[Serializable]
	public struct SerializableTimeSpan
	{
		[SerializeField]
		private int _days;
		[SerializeField]
		private int _hours;
		[SerializeField]
		private int _minutes;
		[SerializeField]
		private int _seconds;

		public static SerializableTimeSpan zero
		{
			get { return new SerializableTimeSpan(TimeSpan.Zero); }
		}

		public SerializableTimeSpan(TimeSpan timeSpan)
		{
			_days = timeSpan.Days;
			_hours = timeSpan.Hours;
			_minutes = timeSpan.Minutes;
			_seconds = timeSpan.Seconds;
		}

		public TimeSpan timeSpan
		{
			get { return new TimeSpan(_days, _hours, _minutes, _seconds); }
		}

		public double totalSeconds
		{
			get { return timeSpan.TotalSeconds; }
		}

		public static implicit operator TimeSpan(SerializableTimeSpan value)
		{
			return value.timeSpan;
		}

		public static implicit operator SerializableTimeSpan(TimeSpan value)
		{
			return new SerializableTimeSpan(value);
		}

		public override string ToString()
		{
			return timeSpan.ToString();
		}
	}
}
