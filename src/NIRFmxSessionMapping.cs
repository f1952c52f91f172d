using System;
namespace NationalInstruments.PinMapFramework
{
    [Serializable]
    internal class NIRFmxSessionMapping : InstrumentNameAndSessionMapping
    {
        /// <summary>
        /// Registers the session under the "niRFmx" type with "In" as the channel group id, as
        /// the RFSA mapping also does.
        /// </summary>
        public NIRFmxSessionMapping(string instrumentName, ulong session, AlarmInfo alarmInfo) : base(instrumentName, session, alarmInfo) { }
        public override void ApplyToChannelMap(ChannelMap channelMap)
        {
            channelMap.SetInstrumentSession(InstrumentName, "niRFmx", "In", Session, RegisteredAlarmInfo);
        }
    }
}
