using System.Collections.Generic;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Queries, clears, masks and unmasks instrument alarms, and registers instrument sessions for
    /// alarms. All per-session arrays passed to a method are indexed together with alarmSessions.
    /// </summary>
    public interface IAlarmsInterface
    {
        /// <summary>Gets the names of the alarms that the instrument supports.</summary>
        /// <param name="instrumentName">The name of the instrument.</param>
        /// <returns>The supported alarm names; empty when the instrument has no alarm driver.</returns>
        string[] GetSupportedAlarmNames(string instrumentName);

        /// <summary>Registers an instrument session for alarms and returns its alarm session.</summary>
        /// <param name="instrumentSession">The instrument driver session.</param>
        /// <param name="driverPrefix">The prefix of the instrument driver, such as niDCPower.</param>
        /// <returns>The alarm session.</returns>
        ulong GetAlarmSession(ulong instrumentSession, string driverPrefix);

        /// <summary>Unregisters the alarm sessions.</summary>
        /// <param name="alarmSessions">The alarm sessions.</param>
        void UnregisterAlarms(ulong[] alarmSessions);

        /// <summary>Clears the raised alarms of each alarm session.</summary>
        /// <param name="alarmSessions">The alarm sessions.</param>
        /// <param name="alarmNameLists">A comma-separated list of alarm names per session.</param>
        /// <param name="channelLists">A comma-separated list of channels per session.</param>
        /// <param name="invalidAlarmSessions">The alarm sessions that are not valid.</param>
        void ClearAlarms(ulong[] alarmSessions, string[] alarmNameLists, string[] channelLists, out IList<ulong> invalidAlarmSessions);

        /// <summary>Returns the alarms raised on the alarm sessions, one per pin and site.</summary>
        /// <param name="alarmSessions">The alarm sessions.</param>
        /// <param name="alarmNameLists">A comma-separated list of alarm names per session.</param>
        /// <param name="channelLists">A comma-separated list of channels per session.</param>
        /// <param name="pinSitePairs">The pins and sites connected to each channel, per session.</param>
        /// <param name="invalidAlarmSessions">The alarm sessions that are not valid.</param>
        /// <returns>The raised alarms.</returns>
        IList<IRaisedAlarm> QueryAlarms(ulong[] alarmSessions, string[] alarmNameLists, string[] channelLists, IPinSitePairsByChannel[] pinSitePairs, out IList<ulong> invalidAlarmSessions);

        /// <summary>Masks the alarms, so that they are not reported while masked.</summary>
        /// <param name="alarmSessions">The alarm sessions.</param>
        /// <param name="channelLists">A comma-separated list of channels per session.</param>
        /// <param name="alarmNameLists">A comma-separated list of alarm names per session.</param>
        void DisableAlarms(ulong[] alarmSessions, string[] channelLists, string[] alarmNameLists);

        /// <summary>Unmasks the alarms.</summary>
        /// <param name="alarmSessions">The alarm sessions.</param>
        /// <param name="channelLists">A comma-separated list of channels per session.</param>
        /// <param name="alarmNameLists">A comma-separated list of alarm names per session.</param>
        void EnableAlarms(ulong[] alarmSessions, string[] channelLists, string[] alarmNameLists);
    }
}
