/*
 * Holds one type ID's driver session, the alarm registered with it, and alarms from replaced
 * sessions that ChannelGroup.SetDriverSession collects.
 */
using System.Collections.Generic;

namespace NationalInstruments.PinMapFramework;

public class SessionData
{
    public SessionData(object driverSession, AlarmInfo registeredAlarmInfo)
    {
        DriverSession = driverSession;
        RegisteredAlarmInfo = registeredAlarmInfo;
    }

    public object DriverSession { get; set; }

    public AlarmInfo RegisteredAlarmInfo { get; set; }

    public ICollection<AlarmInfo> StaleAlarms { get; } = new List<AlarmInfo>();
}
