/*
 * Carries a port module name with its port module and calibration session handles and pushes both
 * onto that module in a channel map. ApplyToChannelMap finds the multiplexer by name and casts it.
 * A multiplexer of another type yields null from the cast, and the SetSessions call then throws.
 */
using System;
using NationalInstruments.PinMapFramework.Properties;
namespace NationalInstruments.PinMapFramework
{
    [Serializable]
    internal class NI5530RFPortModuleSessionMapping : IInstrumentSessionMapping
    {
        public string PortModuleName { get; private set; }
        public ulong PortModuleSession { get; private set; }
        public ulong CalibrationSession { get; private set; }
        public AlarmInfo RegisteredAlarmInfo { get; private set; }
        public NI5530RFPortModuleSessionMapping(string portModuleName, ulong portModuleSession, ulong calibrationSession, AlarmInfo alarmInfo)
        {
            PortModuleName = portModuleName;
            PortModuleSession = portModuleSession;
            CalibrationSession = calibrationSession;
            RegisteredAlarmInfo = alarmInfo;
        }

        public void ApplyToChannelMap(ChannelMap channelMap)
        {
            var portModule = channelMap.TesterConfiguration.GetMultiplexer(PortModuleName) as NI5530RFPortModuleInstrument;
            portModule.SetSessions(PortModuleSession, CalibrationSession);
        }
    }
}
