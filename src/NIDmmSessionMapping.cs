using System;
namespace NationalInstruments.PinMapFramework
{
    [Serializable]
    internal class NIDmmSessionMapping : InstrumentNameAndSessionMapping
    {
        /// <summary>
        /// Registers the session under the "niDMM" type with an empty channel group id, matching
        /// the RFPM and FGen mappings.
        /// </summary>
        public NIDmmSessionMapping(string instrumentName, ulong session, AlarmInfo alarmInfo) : base(instrumentName, session, alarmInfo) { }
        public override void ApplyToChannelMap(ChannelMap channelMap)
        {
            channelMap.SetInstrumentSession(InstrumentName, "niDMM", string.Empty, Session, RegisteredAlarmInfo);
        }
    }
}
