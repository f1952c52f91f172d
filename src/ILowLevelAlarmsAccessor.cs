namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// The instruments' alarm driver, called once per alarm session. Channel and alarm name lists are
    /// comma-separated.
    /// </summary>
    public interface ILowLevelAlarmsAccessor
    {
        /// <summary>Registers an instrument driver session and hands out its alarm session.</summary>
        /// <param name="driverSession">The instrument driver session.</param>
        /// <param name="driverPrefix">The prefix of the instrument driver, such as niDCPower.</param>
        /// <param name="alarmSession">The alarm session; never 0.</param>
        void RegisterDriverSession(ulong driverSession, string driverPrefix, out ulong alarmSession);

        /// <summary>Unregisters an alarm session.</summary>
        /// <param name="alarmSession">The alarm session.</param>
        void UnregisterDriverSession(ulong alarmSession);

        /// <summary>Gets the alarms that the instrument supports.</summary>
        /// <param name="instrumentName">The name of the instrument.</param>
        /// <param name="supportedAlarmsList">A comma-separated list of the supported alarm names.</param>
        void GetSupportedAlarms(string instrumentName, out string supportedAlarmsList);

        /// <summary>Masks the alarms on the channels, so that they are not reported while masked.</summary>
        /// <param name="alarmSession">The alarm session.</param>
        /// <param name="channelList">A comma-separated list of channels.</param>
        /// <param name="alarmNameList">A comma-separated list of alarm names.</param>
        void MaskAlarms(ulong alarmSession, string channelList, string alarmNameList);

        /// <summary>Unmasks the alarms on the channels.</summary>
        /// <param name="alarmSession">The alarm session.</param>
        /// <param name="channelList">A comma-separated list of channels.</param>
        /// <param name="alarmNameList">A comma-separated list of alarm names.</param>
        void UnmaskAlarms(ulong alarmSession, string channelList, string alarmNameList);

        /// <summary>Tells whether any of the alarms is raised, and not masked, on any of the channels.</summary>
        /// <param name="alarmSession">The alarm session.</param>
        /// <param name="channelList">A comma-separated list of channels.</param>
        /// <param name="alarmNameList">A comma-separated list of alarm names.</param>
        /// <param name="isAlarmRaised">Whether an alarm is raised.</param>
        /// <param name="isInvalidSession">Whether the alarm session is not valid.</param>
        void GetAlarmRaised(ulong alarmSession, string channelList, string alarmNameList, out bool isAlarmRaised, out bool isInvalidSession);

        /// <summary>Clears the alarms on the channels.</summary>
        /// <param name="alarmSession">The alarm session.</param>
        /// <param name="channelList">A comma-separated list of channels.</param>
        /// <param name="alarmNameList">A comma-separated list of alarm names.</param>
        /// <param name="isInvalidSession">Whether the alarm session is not valid.</param>
        void ClearAlarms(ulong alarmSession, string channelList, string alarmNameList, out bool isInvalidSession);
    }
}
