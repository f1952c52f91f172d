/*
 * Defines the serializable records that ChannelMapRuntimeState fills and that each restore their
 * session into a ChannelMap. Instrument mappings call SetInstrumentSession with a fixed type ID
 * and a channel group argument. That argument is empty for digital, scope and HSDIO, "In" for
 * RFSA, and the stored ID for DCPower and custom instruments. Switch and Switch Executive mappings
 * instead look up the named multiplexer or virtual device and overwrite its Session or
 * SessionData. The RF port module and FPGA VI reference mappings are built with null alarm info.
 */
using System;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Shared base for mappings that hold one ulong session per instrument name. The private
    /// setters keep each record fixed after construction.
    /// </summary>
    [Serializable]
    internal abstract class InstrumentNameAndSessionMapping : IInstrumentSessionMapping
    {
        public string InstrumentName { get; private set; }

        public ulong Session { get; private set; }

        public AlarmInfo RegisteredAlarmInfo { get; private set; }

        /// <summary>
        /// Each subclass supplies its own type ID and channel group argument when writing the
        /// session back.
        /// </summary>
        public abstract void ApplyToChannelMap(ChannelMap channelMap);

        protected InstrumentNameAndSessionMapping(string instrumentName, ulong session, AlarmInfo alarmInfo)
        {
            InstrumentName = instrumentName;
            Session = session;
            RegisteredAlarmInfo = alarmInfo;
        }
    }

    /// <summary>
    /// Keeps the session as an arbitrary object along with its type ID, so drivers without a typed
    /// mapping can still be restored.
    /// </summary>
    [Serializable]
    internal class CustomInstrumentSessionMapping : IInstrumentSessionMapping
    {
        public string InstrumentTypeId { get; private set; }

        public string InstrumentName { get; private set; }

        public string ChannelGroupId { get; private set; }

        public object Session { get; private set; }

        public AlarmInfo RegisteredAlarmInfo { get; private set; }

        public CustomInstrumentSessionMapping(string instrumentTypeId, string instrumentName, string channelGroupId, object session, AlarmInfo alarmInfo)
        {
            InstrumentTypeId = instrumentTypeId;
            InstrumentName = instrumentName;
            ChannelGroupId = channelGroupId;
            Session = session;
            RegisteredAlarmInfo = alarmInfo;
        }

        public void ApplyToChannelMap(ChannelMap channelMap)
        {
            channelMap.SetInstrumentSession(InstrumentName, InstrumentTypeId, ChannelGroupId, Session, RegisteredAlarmInfo);
        }
    }

    [Serializable]
    internal class NIDigitalSessionMapping : InstrumentNameAndSessionMapping
    {
        public NIDigitalSessionMapping(string instrumentName, ulong session, AlarmInfo alarmInfo)
            : base(instrumentName, session, alarmInfo)
        {
        }

        public override void ApplyToChannelMap(ChannelMap channelMap)
        {
            // An empty channel group ID is passed because the digital mapping records no group.
            channelMap.SetInstrumentSession(InstrumentName, "niDigitalPattern", string.Empty, Session, RegisteredAlarmInfo);
        }
    }

    [Serializable]
    internal class NIDCPowerSessionMapping : InstrumentNameAndSessionMapping
    {
        public string ChannelGroupId { get; }

        public NIDCPowerSessionMapping(string instrumentName, string channelGroupId, ulong session, AlarmInfo alarmInfo)
            : base(instrumentName, session, alarmInfo)
        {
            ChannelGroupId = channelGroupId;
        }

        public override void ApplyToChannelMap(ChannelMap channelMap)
        {
            channelMap.SetInstrumentSession(InstrumentName, "niDCPower", ChannelGroupId, Session, RegisteredAlarmInfo);
            // Keep the old dictionary up to date just in case for compatibility
            channelMap.NIDCPowerAlarmSessions[Session] = RegisteredAlarmInfo?.Session ?? 0;
        }
    }

    [Serializable]
    internal class NIScopeSessionMapping : InstrumentNameAndSessionMapping
    {
        public NIScopeSessionMapping(string instrumentName, ulong session, AlarmInfo alarmInfo)
            : base(instrumentName, session, alarmInfo)
        {
        }

        public override void ApplyToChannelMap(ChannelMap channelMap)
        {
            channelMap.SetInstrumentSession(InstrumentName, "niScope", string.Empty, Session, RegisteredAlarmInfo);
        }
    }

    [Serializable]
    internal class NIHSDIOSessionMapping : IInstrumentSessionMapping
    {
        public string InstrumentName { get; private set; }

        public ulong AcquisitionSession { get; private set; }

        public ulong GenerationSession { get; private set; }

        public AlarmInfo RegisteredAlarmInfo { get; private set; }

        public NIHSDIOSessionMapping(string instrumentName, ulong acquisitionSession, ulong generationSession, AlarmInfo alarmInfo)
        {
            InstrumentName = instrumentName;
            AcquisitionSession = acquisitionSession;
            GenerationSession = generationSession;
            RegisteredAlarmInfo = alarmInfo;
        }

        public void ApplyToChannelMap(ChannelMap channelMap)
        {
            // Rebuilds a new session pair from the two stored handles, because the mapping kept
            // plain values rather than the original pair object.
            var sessionPair = new NIHSDIOInstrument.NIHSDIOSessionPair
            {
                AcquisitionSession = AcquisitionSession,
                GenerationSession = GenerationSession
            };
            channelMap.SetInstrumentSession(InstrumentName, "niHSDIO", string.Empty, sessionPair, RegisteredAlarmInfo);
        }
    }

    [Serializable]
    internal class SwitchSessionMapping : IInstrumentSessionMapping
    {
        public string SwitchTypeId { get; private set; }

        public string SwitchName { get; private set; }

        public object Session { get; private set; }

        public SwitchSessionMapping(string switchTypeId, string switchName, object session)
        {
            SwitchTypeId = switchTypeId;
            SwitchName = switchName;
            Session = session;
        }

        public void ApplyToChannelMap(ChannelMap channelMap)
        {
            // Finds the multiplexer by name in the target ChannelMap and replaces its SessionData
            // with the captured object.
            channelMap.TesterConfiguration.GetMultiplexer(SwitchName).SessionData = Session;
        }
    }

    [Serializable]
    internal class SwitchExecutiveSessionMapping : IInstrumentSessionMapping
    {
        public string SwitchExecutiveVirtualDeviceName { get; private set; }

        public ulong? Session { get; private set; }

        public SwitchExecutiveSessionMapping(string switchExecutiveVirtualDeviceName, ulong? session)
        {
            SwitchExecutiveVirtualDeviceName = switchExecutiveVirtualDeviceName;
            Session = session;
        }

        public void ApplyToChannelMap(ChannelMap channelMap)
        {
            // Assigns the nullable session as captured, so a null value would clear the device's
            // session.
            channelMap.TesterConfiguration.GetSwitchExecutiveVirtualDevice(SwitchExecutiveVirtualDeviceName).Session = Session;
        }
    }

    [Serializable]
    internal class NIRFSASessionMapping : InstrumentNameAndSessionMapping
    {
        public NIRFSASessionMapping(string instrumentName, ulong session, AlarmInfo alarmInfo)
            : base(instrumentName, session, alarmInfo)
        {
        }

        public override void ApplyToChannelMap(ChannelMap channelMap)
        {
            // RFSA sessions are restored under the fixed channel group "In" rather than a recorded
            // group ID.
            channelMap.SetInstrumentSession(InstrumentName, "niRFSA", "In", Session, RegisteredAlarmInfo);
        }
    }
}
