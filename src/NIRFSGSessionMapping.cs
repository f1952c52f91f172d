using System;
namespace NationalInstruments.PinMapFramework
{
    [Serializable]
    internal class NIRFSGSessionMapping : InstrumentNameAndSessionMapping
    {
        /// <summary>
        /// Registers the session under the "niRFSG" type and passes "Out" as the channel
        /// group id, unlike the RFmx mapping's "In".
        /// </summary>
        public NIRFSGSessionMapping(string instrumentName, ulong session, AlarmInfo alarmInfo) : base(instrumentName, session, alarmInfo) { }
        public override void ApplyToChannelMap(ChannelMap channelMap)
        {
            channelMap.SetInstrumentSession(InstrumentName, "niRFSG", "Out", Session, RegisteredAlarmInfo);
        }
    }
}
