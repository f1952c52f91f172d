using System;
namespace NationalInstruments.PinMapFramework
{
    [Serializable]
    internal class NIRelayDriverSessionMapping : InstrumentNameAndSessionMapping
    {
        /// <summary>
        /// The relay driver module name is stored as the instrument name and registered under the
        /// "niRelayDriver" type with an empty channel group id.
        /// </summary>
        public NIRelayDriverSessionMapping(string relayDriverModuleName, ulong session, AlarmInfo alarmInfo) : base(relayDriverModuleName, session, alarmInfo) { }
        public override void ApplyToChannelMap(ChannelMap channelMap)
        {
            channelMap.SetInstrumentSession(InstrumentName, "niRelayDriver", string.Empty, Session, RegisteredAlarmInfo);
        }
    }
}
