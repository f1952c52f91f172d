using System;
namespace NationalInstruments.PinMapFramework
{
    [Serializable]
    internal class NIFGenSessionMapping : InstrumentNameAndSessionMapping
    {
        /// <summary>
        /// Registers the session under the "niFGen" type with an empty channel group id, matching
        /// the RFPM and DMM mappings.
        /// </summary>
        public NIFGenSessionMapping(string instrumentName, ulong session, AlarmInfo alarmInfo) : base(instrumentName, session, alarmInfo) { }
        public override void ApplyToChannelMap(ChannelMap channelMap)
        {
            channelMap.SetInstrumentSession(InstrumentName, "niFGen", string.Empty, Session, RegisteredAlarmInfo);
        }
    }
}
