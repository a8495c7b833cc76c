// Stand-in for the Google Analytics V4 plugin (GoogleAnalyticsV4, global namespace): sessions, screens
// and events are recorded ("analytics"), nothing is sent. The instance is made on first use, so the
// scene needs no analytics object.
using System.Globalization;
using UnityEngine;

public class GoogleAnalyticsV4
{
    public static GoogleAnalyticsV4 instance { get; } = new GoogleAnalyticsV4();

    /// <summary>Seconds between sends of the queued hits; recorded only, as nothing is sent.</summary>
    public int dispatchPeriod
    {
        set { Host.Record("analytics", "dispatchPeriod " + value.ToString(CultureInfo.InvariantCulture)); }
    }

    public void StartSession()
    {
        Host.Record("analytics", "StartSession");
    }

    public void StopSession()
    {
        Host.Record("analytics", "StopSession");
    }

    public void LogScreen(string _title)
    {
        Host.Record("analytics", "LogScreen " + _title);
    }

    public void LogEvent(string _eventCategory, string _eventAction, string _eventLabel, long _value)
    {
        Host.Record("analytics", "LogEvent " + _eventCategory + ", " + _eventAction + ", " + _eventLabel + ", "
            + _value.ToString(CultureInfo.InvariantCulture));
    }

}
