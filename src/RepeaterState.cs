/*
 * Persists one UTC start time; the constructor writes DateTime.MinValue so a fresh object reads as
 * not started.
 */
using System;
using SoltaVex.GenericStore;

public class RepeaterState : GSObject {
	
    private const string START_TIME_UTC_KEY = "startTimeUtc";

    public RepeaterState()
    {
        startTimeUtc = DateTime.MinValue;
	}

    public DateTime startTimeUtc
    {
        get { return GetProperty(DateTime.MinValue, START_TIME_UTC_KEY); }
        set { SetProperty(value, START_TIME_UTC_KEY); }
    }
}
