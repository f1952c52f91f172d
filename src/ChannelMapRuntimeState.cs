/*
 * Snapshots the driver sessions, alarm info and shared data held by a ChannelMap into typed,
 * serializable mapping lists. Each mapping type's ApplyToChannelMap can later write that state
 * back into a ChannelMap. The constructor does all the work: each static Get method walks the
 * ChannelMap's tester configuration for one instrument kind, and the results are kept in readonly
 * fields. Channel groups with a known type ID go to their typed builder, and any other type ID
 * goes to the custom list. The multiplexer builders split on the "ni5530RFPortModule" type ID, so
 * each multiplexer lands in at most one list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Encapsulates a runtime session for an instrument.
    /// </summary>
    [Serializable]
    public sealed class ChannelMapRuntimeState
    {
        /// <summary>
        /// Builds a fresh list on every access by chaining the sixteen typed lists in this fixed
        /// order, so callers that apply mappings see custom instruments first and relay drivers
        /// last. Adding to or removing from the returned list does not change the fields, but the
        /// mapping objects are the same instances stored here.
        /// </summary>
        internal List<IInstrumentSessionMapping> GetAllInstrumentSessionMappings => new List<IInstrumentSessionMapping>(
            new List<IInstrumentSessionMapping>()
                .Concat(mCustomInstrumentSessionMappings)
                .Concat(mNIDigitalSessionMappings)
                .Concat(mNIDCPowerSessionMappings)
                .Concat(mNIScopeSessionMappings)
                .Concat(mNIHSDIOSessionMappings)
                .Concat(mSwitchSessionMappings)
                .Concat(mSwitchExecutiveSessionMappings)
                .Concat(mNIRFSASessionMappings)
                .Concat(mNIRFmxSessionMappings)
                .Concat(mNIRFSGSessionMappings)
                .Concat(mNIRFPMSessionMappings)
                .Concat(mNIDmmSessionMappings)
                .Concat(mNIFGenSessionMappings)
                .Concat(mFPGAVIReferenceMappings)
                .Concat(mNI5530RFPortModuleSessionMappings)
                .Concat(mNIRelayDriverSessionMappings));

        /// <summary>
        /// Each list is filled once by the constructor and never reassigned. The lists themselves
        /// stay mutable through the internal properties below.
        /// </summary>
        private readonly List<CustomInstrumentSessionMapping> mCustomInstrumentSessionMappings;
        private readonly List<NIDigitalSessionMapping> mNIDigitalSessionMappings;
        private readonly List<NIDCPowerSessionMapping> mNIDCPowerSessionMappings;
        private readonly List<NIScopeSessionMapping> mNIScopeSessionMappings;
        private readonly List<NIHSDIOSessionMapping> mNIHSDIOSessionMappings;
        private readonly List<SwitchSessionMapping> mSwitchSessionMappings;
        private readonly List<SwitchExecutiveSessionMapping> mSwitchExecutiveSessionMappings;
        private readonly List<NIRFSASessionMapping> mNIRFSASessionMappings;
        private readonly List<NIRFmxSessionMapping> mNIRFmxSessionMappings;
        private readonly List<NIRFSGSessionMapping> mNIRFSGSessionMappings;
        private readonly List<NIRFPMSessionMapping> mNIRFPMSessionMappings;
        private readonly List<NIDmmSessionMapping> mNIDmmSessionMappings;
        private readonly List<NIFGenSessionMapping> mNIFGenSessionMappings;
        private readonly List<FPGAVIReferenceMapping> mFPGAVIReferenceMappings;
        private readonly List<NI5530RFPortModuleSessionMapping> mNI5530RFPortModuleSessionMappings;
        private readonly List<NIRelayDriverSessionMapping> mNIRelayDriverSessionMappings;
        /// <summary>
        /// A concurrent copy of the ChannelMap's global data, so entries can be read and written
        /// from several threads after construction.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> mGlobalDataDictionary;
        /// <summary>
        /// Site data keyed by name, with one array element per site. The value arrays are the same
        /// array instances held by the ChannelMap, not copies.
        /// </summary>
        private readonly Dictionary<string, object[]> mSiteDataDictionary;

        /// <summary>
        /// These properties return the backing lists themselves, so internal callers that modify
        /// them change this state directly.
        /// </summary>
        internal List<CustomInstrumentSessionMapping> CustomInstrumentSessionMappings => mCustomInstrumentSessionMappings;
        internal List<NIDigitalSessionMapping> NIDigitalSessionMappings => mNIDigitalSessionMappings;
        internal List<NIDCPowerSessionMapping> NIDCPowerSessionMappings => mNIDCPowerSessionMappings;
        internal List<NIScopeSessionMapping> NIScopeSessionMappings => mNIScopeSessionMappings;
        internal List<NIHSDIOSessionMapping> NIHSDIOSessionMappings => mNIHSDIOSessionMappings;
        internal List<SwitchSessionMapping> SwitchSessionMappings => mSwitchSessionMappings;
        internal List<SwitchExecutiveSessionMapping> SwitchExecutiveSessionMappings => mSwitchExecutiveSessionMappings;
        internal List<NIRFSASessionMapping> NIRFSASessionMappings => mNIRFSASessionMappings;
        internal List<NIRFmxSessionMapping> NIRFmxSessionMappings => mNIRFmxSessionMappings;
        internal List<NIRFSGSessionMapping> NIRFSGSessionMappings => mNIRFSGSessionMappings;
        internal List<NIRFPMSessionMapping> NIRFPMSessionMappings => mNIRFPMSessionMappings;
        internal List<NIDmmSessionMapping> NIDmmSessionMappings => mNIDmmSessionMappings;
        internal List<NIFGenSessionMapping> NIFGenSessionMappings => mNIFGenSessionMappings;
        internal List<FPGAVIReferenceMapping> FPGAVIReferenceMappings => mFPGAVIReferenceMappings;
        internal List<NI5530RFPortModuleSessionMapping> NI5530RFPortModuleSessionMappings => mNI5530RFPortModuleSessionMappings;
        internal List<NIRelayDriverSessionMapping> NIRelayDriverSessionMappings => mNIRelayDriverSessionMappings;
        internal ConcurrentDictionary<string, object> GlobalDataDictionary => mGlobalDataDictionary;
        internal Dictionary<string, object[]> SiteDataDictionary => mSiteDataDictionary;

        /// <summary>
        /// Each builder only reads channelMap, so the call order below does not matter. An
        /// exception from any builder, such as a failed cast, stops construction.
        /// </summary>
        internal ChannelMapRuntimeState(ChannelMap channelMap)
        {
            mCustomInstrumentSessionMappings = GetCustomInstrumentSessionMappings(channelMap);
            mNIDigitalSessionMappings = GetNIDigitalSessionMappings(channelMap);
            mNIDCPowerSessionMappings = GetNIDCPowerSessionMappings(channelMap);
            mNIScopeSessionMappings = GetNIScopeSessionMappings(channelMap);
            mNIHSDIOSessionMappings = GetNIHSDIOSessionMappings(channelMap);
            mSwitchSessionMappings = GetSwitchSessionMappings(channelMap);
            mSwitchExecutiveSessionMappings = GetSwitchExecutiveSessionMappings(channelMap);
            mNIRFSASessionMappings = GetNIRFSASessionMappings(channelMap);
            mNIRFmxSessionMappings = GetNIRFmxSessionMappings(channelMap);
            mNIRFSGSessionMappings = GetNIRFSGSessionMappings(channelMap);
            mNIRFPMSessionMappings = GetNIRFPMSessionMappings(channelMap);
            mNIDmmSessionMappings = GetNIDmmSessionMappings(channelMap);
            mNIFGenSessionMappings = GetNIFGenSessionMappings(channelMap);
            mFPGAVIReferenceMappings = GetFPGAVIReferenceMappings(channelMap);
            mNI5530RFPortModuleSessionMappings = GetNI5530RFPortModuleSessionMappings(channelMap);
            mNIRelayDriverSessionMappings = GetNIRelayDriverSessionMappings(channelMap);
            // Wraps the filtered copy in a ConcurrentDictionary. Later changes to this dictionary
            // and the ChannelMap's own dictionary do not affect each other's key sets.
            mGlobalDataDictionary = new ConcurrentDictionary<string, object>(GetGlobalDataDictionary(channelMap));
            mSiteDataDictionary = GetSiteDataDictionary(channelMap);
        }

        /// <summary>
        /// Returns true for any input, so every filter that calls it keeps every session and data
        /// entry.
        /// </summary>
        private static bool ShouldIncludeInRuntimeData(object obj)
        {
            return true;
        }

        /// <summary>
        /// Collects sessions for type IDs that no typed builder handles. It visits every channel
        /// group of every instrument, so a single group can yield several custom mappings, one per
        /// unknown type ID that has a session.
        /// </summary>
        private static List<CustomInstrumentSessionMapping> GetCustomInstrumentSessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<CustomInstrumentSessionMapping>();
            foreach (var instrument in channelMap.TesterConfiguration.Instruments)
            {
                foreach (var channelGroup in instrument.ChannelGroups)
                {
                    // Except uses the default case-sensitive string comparison and removes
                    // duplicates. For example, a group that supports {"niDCPower", "myType",
                    // "myType"} yields only "myType" here, while "NIDCPower" would be treated as
                    // unknown.
                    foreach (var instrumentTypeIdOfSessionAndAlarmInfo in channelGroup.SupportedTypeIds.Except(KnownInstrumentTypeIds))
                    {
                        // Even if we do not have knowledge of this instrument, we will still use the driver session and
                        // registered alarm info in the deserialized channel group.
                        if (channelGroup.GetDriverSession(instrumentTypeIdOfSessionAndAlarmInfo) is object sessionToMap &&
                            ShouldIncludeInRuntimeData(sessionToMap))
                        {
                            // The alarm info is looked up by the same type ID as the session, so
                            // each mapping pairs a session with its own alarm registration.
                            var registeredAlarmInfo = channelGroup.GetRegisteredAlarmInfo(instrumentTypeIdOfSessionAndAlarmInfo);
                            mappings.Add(new CustomInstrumentSessionMapping(instrumentTypeIdOfSessionAndAlarmInfo, instrument.Name, channelGroup.Id, sessionToMap, registeredAlarmInfo));
                        }
                    }
                }
            }
            return mappings;
        }

        /// <summary>
        /// Shared pattern for the ulong-session drivers: take each channel group for the type ID
        /// and skip it when the session is null. The session is then unboxed to ulong, which throws
        /// InvalidCastException if the stored object is not a boxed ulong.
        /// </summary>
        private static List<NIDigitalSessionMapping> GetNIDigitalSessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<NIDigitalSessionMapping>();
            foreach (var digitalChannelGroup in channelMap.TesterConfiguration.GetChannelGroups("niDigitalPattern"))
            {
                if (digitalChannelGroup.GetDriverSession("niDigitalPattern") is object session)
                {
                    var registeredAlarmInfo = digitalChannelGroup.GetRegisteredAlarmInfo("niDigitalPattern");
                    // Only the instrument name is recorded, not the channel group ID, so this
                    // mapping holds one session per instrument.
                    mappings.Add(new NIDigitalSessionMapping(digitalChannelGroup.Instrument.Name, (ulong)session, registeredAlarmInfo));
                }
            }
            return mappings;
        }

        private static List<NIDCPowerSessionMapping> GetNIDCPowerSessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<NIDCPowerSessionMapping>();
            foreach (var dcPowerChannelGroup in channelMap.TesterConfiguration.GetChannelGroups("niDCPower"))
            {
                if (dcPowerChannelGroup.GetDriverSession("niDCPower") is object session)
                {
                    var registeredAlarmInfo = dcPowerChannelGroup.GetRegisteredAlarmInfo("niDCPower");
                    // Unlike most typed mappings, DCPower keeps the channel group ID, so several
                    // groups of one instrument each keep their own session.
                    mappings.Add(new NIDCPowerSessionMapping(dcPowerChannelGroup.Instrument.Name, dcPowerChannelGroup.Id, (ulong)session, registeredAlarmInfo));
                }
            }
            return mappings;
        }

        private static List<NIScopeSessionMapping> GetNIScopeSessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<NIScopeSessionMapping>();
            foreach (var digitizerChannelGroup in channelMap.TesterConfiguration.GetChannelGroups("niScope"))
            {
                if (digitizerChannelGroup.GetDriverSession("niScope") is object session)
                {
                    var registeredAlarmInfo = digitizerChannelGroup.GetRegisteredAlarmInfo("niScope");
                    mappings.Add(new NIScopeSessionMapping(digitizerChannelGroup.Instrument.Name, (ulong)session, registeredAlarmInfo));
                }
            }
            return mappings;
        }

        private static List<NIHSDIOSessionMapping> GetNIHSDIOSessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<NIHSDIOSessionMapping>();
            foreach (var digitalChannelGroup in channelMap.TesterConfiguration.GetChannelGroups("niHSDIO"))
            {
                if (digitalChannelGroup.GetDriverSession("niHSDIO") is object sessionData)
                {
                    var registeredAlarmInfo = digitalChannelGroup.GetRegisteredAlarmInfo("niHSDIO");
                    // The HSDIO session is a pair object rather than a ulong. It is split into its
                    // acquisition and generation handles so the mapping stores plain values.
                    var session = (NIHSDIOInstrument.NIHSDIOSessionPair)sessionData;
                    mappings.Add(new NIHSDIOSessionMapping(digitalChannelGroup.Instrument.Name, session.AcquisitionSession, session.GenerationSession, registeredAlarmInfo));
                }
            }
            return mappings;
        }

        private static List<SwitchSessionMapping> GetSwitchSessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<SwitchSessionMapping>();
            foreach (var multiplexer in channelMap.TesterConfiguration.Multiplexers)
            {
                // The "ni5530RFPortModule" check keeps RF port modules out of this list because
                // GetNI5530RFPortModuleSessionMappings captures them with typed session data. A
                // null SessionData skips the multiplexer.
                if (multiplexer.TypeId != "ni5530RFPortModule" && multiplexer.SessionData is object sessionData && ShouldIncludeInRuntimeData(sessionData))
                {
                    mappings.Add(new SwitchSessionMapping(multiplexer.TypeId, multiplexer.Name, sessionData));
                }
            }
            return mappings;
        }

        private static List<SwitchExecutiveSessionMapping> GetSwitchExecutiveSessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<SwitchExecutiveSessionMapping>();
            foreach (var switchExecutiveDevice in channelMap.TesterConfiguration.SwitchExecutiveVirtualDevices)
            {
                // There is no need to check if the type is known or if the SessionData is serializable. We can assume the
                // Switch Executive sessions are serializable.
                if (switchExecutiveDevice.Session.HasValue)
                {
                    mappings.Add(new SwitchExecutiveSessionMapping(switchExecutiveDevice.Name, switchExecutiveDevice.Session));
                }
            }
            return mappings;
        }

        private static List<NIRFSASessionMapping> GetNIRFSASessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<NIRFSASessionMapping>();
            foreach (var rfsaChannelGroup in channelMap.TesterConfiguration.GetChannelGroups("niRFSA"))
            {
                if (rfsaChannelGroup.GetDriverSession("niRFSA") is object session)
                {
                    var registeredAlarmInfo = rfsaChannelGroup.GetRegisteredAlarmInfo("niRFSA");
                    // RFSA, RFmx, RFSG, RFPM, DMM, FGen and relay driver follow the same
                    // unbox-to-ulong pattern as the digital builder. Each stores only the
                    // instrument name.
                    mappings.Add(new NIRFSASessionMapping(rfsaChannelGroup.Instrument.Name, (ulong)session, registeredAlarmInfo));
                }
            }
            return mappings;
        }

        private static List<NIRFmxSessionMapping> GetNIRFmxSessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<NIRFmxSessionMapping>();
            foreach (var rfmxChannelGroup in channelMap.TesterConfiguration.GetChannelGroups("niRFmx"))
            {
                if (rfmxChannelGroup.GetDriverSession("niRFmx") is object session)
                {
                    var registeredAlarmInfo = rfmxChannelGroup.GetRegisteredAlarmInfo("niRFmx");
                    mappings.Add(new NIRFmxSessionMapping(rfmxChannelGroup.Instrument.Name, (ulong)session, registeredAlarmInfo));
                }
            }
            return mappings;
        }

        private static List<NIRFSGSessionMapping> GetNIRFSGSessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<NIRFSGSessionMapping>();
            foreach (var rfsgChannelGroup in channelMap.TesterConfiguration.GetChannelGroups("niRFSG"))
            {
                if (rfsgChannelGroup.GetDriverSession("niRFSG") is object session)
                {
                    var registeredAlarmInfo = rfsgChannelGroup.GetRegisteredAlarmInfo("niRFSG");
                    mappings.Add(new NIRFSGSessionMapping(rfsgChannelGroup.Instrument.Name, (ulong)session, registeredAlarmInfo));
                }
            }
            return mappings;
        }

        private static List<NIRFPMSessionMapping> GetNIRFPMSessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<NIRFPMSessionMapping>();
            foreach (var rfpmChannelGroup in channelMap.TesterConfiguration.GetChannelGroups("niRFPM"))
            {
                if (rfpmChannelGroup.GetDriverSession("niRFPM") is object session)
                {
                    var registeredAlarmInfo = rfpmChannelGroup.GetRegisteredAlarmInfo("niRFPM");
                    mappings.Add(new NIRFPMSessionMapping(rfpmChannelGroup.Instrument.Name, (ulong)session, registeredAlarmInfo));
                }
            }
            return mappings;
        }

        private static List<NIDmmSessionMapping> GetNIDmmSessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<NIDmmSessionMapping>();
            foreach (var dmmChannelGroup in channelMap.TesterConfiguration.GetChannelGroups("niDMM"))
            {
                if (dmmChannelGroup.GetDriverSession("niDMM") is object session)
                {
                    var registeredAlarmInfo = dmmChannelGroup.GetRegisteredAlarmInfo("niDMM");
                    mappings.Add(new NIDmmSessionMapping(dmmChannelGroup.Instrument.Name, (ulong)session, registeredAlarmInfo));
                }
            }
            return mappings;
        }

        private static List<NIFGenSessionMapping> GetNIFGenSessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<NIFGenSessionMapping>();
            foreach (var fGenChannelGroup in channelMap.TesterConfiguration.GetChannelGroups("niFGen"))
            {
                if (fGenChannelGroup.GetDriverSession("niFGen") is object session)
                {
                    var registeredAlarmInfo = fGenChannelGroup.GetRegisteredAlarmInfo("niFGen");
                    mappings.Add(new NIFGenSessionMapping(fGenChannelGroup.Instrument.Name, (ulong)session, registeredAlarmInfo));
                }
            }
            return mappings;
        }

        private static List<FPGAVIReferenceMapping> GetFPGAVIReferenceMappings(ChannelMap channelMap)
        {
            var mappings = new List<FPGAVIReferenceMapping>();
            foreach (var instrument in channelMap.TesterConfiguration.Instruments)
            {
                // No need to check if instrument type is known. Both known and unknown instruments are derived from the
                // FPGAInstrument.
                if (instrument is FPGAInstrument fpgaInstrument && fpgaInstrument.FPGAVIReference.HasValue)
                {
                    // FPGA VI reference mappings are built with null alarm info because none is
                    // looked up for them.
                    mappings.Add(new FPGAVIReferenceMapping(fpgaInstrument.Name, fpgaInstrument.FPGAVIReference.Value, null));
                }
                else if (instrument is NIModelBasedInstrument niMbInstrument
                    && niMbInstrument.SupportsFPGAInstrument
                    && niMbInstrument.GetFPGAVIReference() is ulong fpgaViReference)
                {
                    mappings.Add(new FPGAVIReferenceMapping(niMbInstrument.Name, fpgaViReference, null));
                }
            }
            return mappings;
        }

        private static List<NI5530RFPortModuleSessionMapping> GetNI5530RFPortModuleSessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<NI5530RFPortModuleSessionMapping>();
            foreach (var multiplexer in channelMap.TesterConfiguration.Multiplexers)
            {
                // The TypeId test selects exactly the multiplexers that the switch builder
                // excluded.
                if (multiplexer.TypeId == "ni5530RFPortModule" && multiplexer.SessionData is object sessionData)
                {
                    // Both casts assume that a multiplexer with this type ID is an
                    // NI5530RFPortModuleInstrument with matching session data. Any other type
                    // throws InvalidCastException.
                    var niRFPortModuleInstrument = (NI5530RFPortModuleInstrument)multiplexer;
                    var actualSessionData = (NI5530RFPortModuleInstrument.NI5530RFPortModuleSessionData)niRFPortModuleInstrument.SessionData;
                    mappings.Add(new NI5530RFPortModuleSessionMapping(
                        niRFPortModuleInstrument.Name,
                        actualSessionData.NI5530RFPortModuleSession,
                        actualSessionData.CalibrationStorageSession,
                        null));
                }
            }
            return mappings;
        }

        private static List<NIRelayDriverSessionMapping> GetNIRelayDriverSessionMappings(ChannelMap channelMap)
        {
            var mappings = new List<NIRelayDriverSessionMapping>();
            foreach (var relayDriverChannelGroup in channelMap.TesterConfiguration.GetChannelGroups("niRelayDriver"))
            {
                if (relayDriverChannelGroup.GetDriverSession("niRelayDriver") is object session)
                {
                    var registeredAlarmInfo = relayDriverChannelGroup.GetRegisteredAlarmInfo("niRelayDriver");
                    mappings.Add(new NIRelayDriverSessionMapping(relayDriverChannelGroup.Instrument.Name, (ulong)session, registeredAlarmInfo));
                }
            }
            return mappings;
        }

        private static Dictionary<string, object> GetGlobalDataDictionary(ChannelMap channelMap)
        {
            // Filters through ShouldIncludeInRuntimeData and then copies into a new dictionary, so
            // the ChannelMap's dictionary is never modified here.
            return channelMap.GlobalDataDictionary
                .Where(x => ShouldIncludeInRuntimeData(x.Value))
                .ToDictionary(x => x.Key, x => x.Value);
        }

        private static Dictionary<string, object[]> GetSiteDataDictionary(ChannelMap channelMap)
        {
            // Same filtering as the global data. Each kept object array is stored by reference, so
            // writing an element also changes the ChannelMap's site data.
            return channelMap.SiteDataDictionary
                .Where(x => ShouldIncludeInRuntimeData(x.Value))
                .ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// The type IDs handled by the typed builders or by the multiplexer split. Any channel
        /// group type ID outside this set falls to GetCustomInstrumentSessionMappings, so adding a
        /// typed builder without adding its ID here would capture those sessions twice.
        /// </summary>
        private static readonly HashSet<string> KnownInstrumentTypeIds = new HashSet<string>
        {
            "niDigitalPattern",
            "niDCPower",
            "niScope",
            "niHSDIO",
            "niRFSA",
            "niRFmx",
            "niRFSG",
            "niRFPM",
            "niDMM",
            "niFGen",
            "ni5530RFPortModule",
            "niRelayDriver"
        };
    }
}
