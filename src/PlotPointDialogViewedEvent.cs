/*
 * Logs a "dialogEvent" analytics event for one dialog screen of a plot point. It carries the plot
 * point's name and number, the screen's position, the total number of screens and the viewing
 * time. The duration is floored to whole seconds at construction.
 */
using System.Collections;
using UnityEngine;

public class PlotPointDialogViewedEvent : TPBMentorEvent
{
    public const int PLOT_POINT_NAME_SIZE = 64;


    private string _plotPointName;
    private int    _plotPointNumber;
    private int    _dialogScreenNumber;
    private int    _totalDialogScreens;
    private float  _duration; // seconds

    public PlotPointDialogViewedEvent(string plotPointName, int plotPointNumber, int dialogScreenNumber, int totalDialogScreens, float duration)
        : base("dialogEvent")
    {
        _plotPointName      = FormatString(plotPointName, PLOT_POINT_NAME_SIZE);
        _plotPointNumber    = plotPointNumber;
        _dialogScreenNumber = dialogScreenNumber;
        _totalDialogScreens = totalDialogScreens;
        // FloorToInt drops the fraction before the value is stored back in a float, so 3.9 becomes
        // 3 and -0.5 becomes -1.
        _duration           = Mathf.FloorToInt(duration);
    }

    public override void AddEventData(Hashtable data)
    {
        base.AddEventData(data);

        data["name"]            = _plotPointName;
        data["plot_point"]      = _plotPointNumber;
        data["dialog_screen"]   = _dialogScreenNumber;
        data["total_dialog"]    = _totalDialogScreens;
        data["duration"]        = _duration;
    }
}
