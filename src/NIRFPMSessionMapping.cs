using System;
namespace NationalInstruments.PinMapFramework
{
    [Serializable]
    internal class NIRFPMSessionMapping : InstrumentNameAndSessionMapping
    {
        /// <summary>
        /// Registers the session under the "niRFPM" type with an empty channel group id, as the
        /// DMM and FGen mappings also do.
        /// </summary>
        public NIRFPMSessionMapping(string instrumentName, ulong session, AlarmInfo alarmInfo) : base(instrumentName, session, alarmInfo) { }
        public override void ApplyToChannelMap(ChannelMap channelMap)
        {
            channelMap.SetInstrumentSession(InstrumentName, "niRFPM", string.Empty, Session, RegisteredAlarmInfo);
        }
    }
}
