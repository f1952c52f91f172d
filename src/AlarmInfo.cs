using System;
using System.Collections.Generic;

namespace NationalInstruments.PinMapFramework;

/// <summary> Describes an alarm session, its alarm names and the driver-session-to-alarm-session map. </summary>
[Serializable]
public class AlarmInfo
{
    #region Constructors
    /// <summary>
    /// Starts with an empty, mutable driver-session-to-alarm map.
    /// </summary>
    public AlarmInfo(ulong session, string[] alarmNames) : this(session, alarmNames, new Dictionary<object, ulong>())
    {
    }

    public AlarmInfo(ulong session, string[] alarmNames, IDictionary<object, ulong> driverSessionToAlarmSessionMap)
    {
        Session = session;
        // The array is stored as given, so later changes the caller makes to it show up here.
        AlarmNames = alarmNames;
        // The map is stored by reference, so instances built from the same dictionary share their
        // entries.
        DriverSessionToAlarmSessionMap = driverSessionToAlarmSessionMap;
    }
    #endregion

    #region Properties

    #region Getter
    public ulong Session { get; set; }

    public string[] AlarmNames { get; set; }

    /// <summary>
    /// This is the mapping between the driver sessions and the alarms.
    /// When we want to unregister an alarm because we closed a driver session, we
    /// should lookup the key as the driver session and the value it maps to will
    /// give us the alarm to unregister.
    /// </summary>
    public IDictionary<object, ulong> DriverSessionToAlarmSessionMap { get; }
    #endregion

    #endregion
}
