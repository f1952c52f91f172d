/*
 * Stores instrument sessions, custom session data, switch sessions and FPGA VI references against
 * the tester configuration, and reads sessions back by pin. Most setters pass a fixed instrument
 * type id and channel group id to InternalSetSessionDataWithErrorProvider, along with exception
 * factories, so the shared routine reports failures in the caller's terms of instrument, channel
 * group or channel. Getters first replace their pin arguments with the validated, expanded result,
 * then delegate to InternalGetSession, InternalGetSessions or InternalGetSessionData.
 * Single-result getters call the array form and throw unless exactly one entry comes back.
 * NI-DCPower setters check the configuration's DCPowerLegacyMode and keep a channel-map table of
 * alarm sessions keyed by session value. NI-RFPM getters delegate to accessor classes and reshape
 * their per-site results.
 */
using NationalInstruments.PinMapFramework.Properties;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Implements the <see cref="IPinMapContext"/> interface.
    /// </summary>
    public partial class PinMapContext : IPinMapContext
    {
        #region Error Handling

        /// <inheritdoc cref="ErrorProvider.CreateInstrumentNotInContextException(string, string)"/>
        private PinMapArgumentException CreateInstrumentNotInContextException(string instrumentName, string channelGroupId)
        {
            // Shares its signature with the channel-group factories so it can be passed as a
            // channelGroupNotInContextExceptionProvider for instrument-level types. The message is
            // built from instrumentName and the context's name, and the exception names
            // "instrumentName" as the bad argument.
            return new PinMapArgumentException(string.Format(
                ErrorMessages.InstrumentNotInContextErrorMessage,
                instrumentName,
                State.ErrorMessageInformation.PinMapContextName),
                "instrumentName");
        }

        /// <inheritdoc cref="ErrorProvider.CreateChannelGroupNotInContextException(string, string)"/>
        private PinMapArgumentException CreateChannelGroupNotInContextException(string instrumentName, string channelGroupId)
        {
            // Used when the channel group exists on the instrument but belongs to another context.
            // The message includes the group, the instrument and the context name, and the
            // exception names "channelGroupId".
            return new PinMapArgumentException(string.Format(
                ErrorMessages.ChannelGroupNotInContextErrorMessage,
                channelGroupId,
                instrumentName,
                State.ErrorMessageInformation.PinMapContextName),
                "channelGroupId");
        }

        /// <inheritdoc cref="ErrorProvider.CreateChannelNotInContextException(string, string)" />
        private PinMapArgumentException CreateChannelNotInContextException(string instrumentName, string channelGroupId)
        {
            // Takes the same message arguments as the channel-group version, but the exception
            // names "channelId". This suits the NI-DCPower setter, where the caller passes a
            // channel rather than a channel group.
            return new PinMapArgumentException(string.Format(
                ErrorMessages.ChannelNotInContextErrorMessage,
                channelGroupId,
                instrumentName,
                State.ErrorMessageInformation.PinMapContextName),
                "channelId");
        }

        /// <inheritdoc cref="ErrorProvider.CreateInvalidChannelGroupException(string, string)" />
        private static PinMapArgumentException CreateInvalidChannelGroupException(string instrumentName, string channelGroupId)
        {
            // Static because it reads no context state. The message leaves out the context name
            // because it reports a group that the instrument lacks, not one held by another
            // context.
            return new PinMapArgumentException(string.Format(
                ErrorMessages.InvalidChannelGroupIdErrorMessage,
                channelGroupId,
                instrumentName),
                "channelGroupId");
        }

        /// <inheritdoc cref="ErrorProvider.CreateInvalidChannelInInstrumentException(string, string)" />
        private PinMapArgumentException CreateInvalidChannelInInstrumentException(string instrumentName, string channelGroupId)
        {
            // Channel-flavoured counterpart of CreateInvalidChannelGroupException, used by the
            // NI-DCPower setter so that the exception names "channelId".
            return new PinMapArgumentException(string.Format(
                ErrorMessages.InvalidChannelInInstrumentErrorMessage,
                channelGroupId,
                instrumentName),
                "channelId");
        }
        #endregion Error Handling

        #region Set Sessions
        /// <inheritdoc/>
        public void SetSessionData(string instrumentTypeId, string instrumentName, string channelGroupId, object sessionData)
        {
            // The type id is checked before the shared setter runs, so a rejected id never reaches
            // the instrument lookup.
            ValidateCustomInstrumentTypeId(instrumentTypeId);
            // The generic path reports both failure kinds in channel group terms, unlike the
            // NI-DCPower path, which uses channel terms.
            InternalSetSessionDataWithErrorProvider(
                instrumentTypeId: instrumentTypeId,
                instrumentName: instrumentName,
                channelGroupId: channelGroupId,
                sessionData: sessionData,
                channelGroupMissingExceptionProvider: CreateInvalidChannelGroupException,
                channelGroupNotInContextExceptionProvider: CreateChannelGroupNotInContextException);
        }

        /// <summary>
        /// Assigns NI-DCPower session to map it to the specified instrument and channel in the TesterConfiguration.
        /// </summary>
        /// <param name="instrumentName">
        /// The name of the instrument that will be mapped to the assigned session.
        /// </param>
        /// <param name="channelId">
        /// The channel that will be mapped to the assigned session. It can also be null or empty string if the
        /// instrument represents a single channel.
        /// </param>
        /// <param name="session">
        /// The NI-DCPower session that will be mapped to the instrument and channel.
        /// </param>
        public void SetNIDCPowerSession(string instrumentName, string channelId, ulong session)
        {
            // With true, this throws OldDCPowerAPICalledOnNewPinMap when the configuration has at
            // least one NI-DCPower instrument and DCPowerLegacyMode is false. A configuration with
            // no NI-DCPower instruments passes either way.
            ValidateDCPowerLegacyMode(true);
            // An empty alarm-name array and alarm session 0 mean the five-argument overload builds
            // no AlarmInfo, but it still records 0 as this session's alarm session.
            SetNIDCPowerSession(instrumentName, channelId, session, new string[0], 0);
        }

        /// <summary>
        /// Assigns NI-DCPower session to map it to the specified instrument and channel in the TesterConfiguration.
        /// </summary>
        /// <param name="instrumentName">
        /// The name of the instrument that will be mapped to the assigned session.
        /// </param>
        /// <param name="channelId">
        /// The channel that will be mapped to the assigned session. It can also be null or empty string if the
        /// instrument represents a single channel.
        /// </param>
        /// <param name="session">
        /// The NI-DCPower session that will be mapped to the instrument and channel.
        /// </param>
        /// <param name="alarmNames">Alarm names.</param>
        /// <param name="alarmSession">Alarm session.</param>
        public void SetNIDCPowerSession(string instrumentName, string channelId, ulong session, string[] alarmNames, ulong alarmSession)
        {
            // This is the channel map's shared table. It goes into AlarmInfo and is written again
            // after the mapping is set, so each call updates the same state.
            var alarmSessions = State.ChannelMap.NIDCPowerAlarmSessions;
            // An alarm session of 0 means "no alarm" and leaves alarmInfo null. For example,
            // alarmSession 5 with names {"a"} builds an AlarmInfo, while 0 passes null whatever
            // names are given.
            var alarmInfo = (alarmSession != 0) ? 
                new AlarmInfo(alarmSession, alarmNames, alarmSessions) : null;
            // A null channelId becomes "", which the parameter docs tie to an instrument that
            // represents a single channel. Both error factories use channel terms here.
            InternalSetSessionDataWithErrorProvider(
                instrumentTypeId: "niDCPower",
                instrumentName: instrumentName,
                channelGroupId: channelId ?? "",
                sessionData: session,
                channelGroupMissingExceptionProvider: CreateInvalidChannelInInstrumentException,
                channelGroupNotInContextExceptionProvider: CreateChannelNotInContextException,
                alarmInfo: alarmInfo);
            // The alarm session is recorded for this session even when it is 0, so a later call
            // with no alarm overwrites any alarm session stored for the same session value. It is
            // recorded after the channel group drops the mapping of the session it replaces, which
            // may be this same session value.
            alarmSessions[session] = alarmSession;
        }

        /// <summary>
        /// Assigns NI-DCPower session to map it to the resource string in the TesterConfiguration.
        /// This should only be used with tester configurations in DC Power Legacy Mode.
        /// </summary>
        /// <param name="resourceString">
        /// The name of the DC power resource that will be mapped to the assigned session.
        /// </param>
        /// <param name="session">
        /// The NI-DCPower session that will be mapped to the resource string.
        /// </param>
        /// <param name="alarmNames">
        /// The NI-DCPower alarm source names.
        /// </param>
        /// <param name="alarmSession">
        /// The NI-DCPower alarm session.
        /// </param>
        public void SetNIDCPowerSession(string resourceString, ulong session, string[] alarmNames, ulong alarmSession)
        {
            // With false, this throws NewDCPowerAPICalledOnNewPinMap's counterpart,
            // NewDCPowerAPICalledOnOldPinMap, when the configuration holds NI-DCPower instruments
            // and DCPowerLegacyMode is true. It is the opposite requirement to the three-argument
            // overload.
            ValidateDCPowerLegacyMode(false);
            // The resource string is used as the instrument name with a null channel, which the
            // five-argument overload turns into "".
            SetNIDCPowerSession(resourceString, null, session, alarmNames, alarmSession);
        }

        /// <inheritdoc/>
        public void SetNIScopeSession(string instrumentName, ulong session)
        {
            // NI-Scope sessions are kept at instrument level under channel group "". No
            // missing-group factory is given, and the not-in-context error is reported against the
            // instrument.
            InternalSetSessionDataWithErrorProvider("niScope", instrumentName, "", session, null, CreateInstrumentNotInContextException);
        }

        /// <inheritdoc/>
        public void SetNIHSDIOSessions(string instrumentName, ulong acquisitionSession, ulong generationSession)
        {
            // Both NI-HSDIO sessions are packed into one object so they fit the single
            // session-data slot. InternalGetNIHSDIOSessions unpacks this pair on the way back.
            var sessionPair = new NIHSDIOInstrument.NIHSDIOSessionPair()
            {
                AcquisitionSession = acquisitionSession,
                GenerationSession = generationSession
            };

            // Uses the same instrument-level mapping as NI-Scope, with channel group "" and errors
            // in instrument terms.
            InternalSetSessionDataWithErrorProvider("niHSDIO", instrumentName, "", sessionPair, null, CreateInstrumentNotInContextException);
        }

        /// <inheritdoc/>
        public void SetSwitchSession(string switchTypeId, string switchName, object switchSession)
        {
            // Switches skip the shared setter. The multiplexer is looked up by name in the tester
            // configuration, and its SessionData is set directly.
            var multiplexer = State.ChannelMap.TesterConfiguration.GetMultiplexer(switchName);
            if (multiplexer == null)
            {
                throw new PinMapArgumentException(string.Format(ErrorMessages.InvalidSwitchNameErrorMessage, switchName), "switchName");
            }
            // Existence and ownership are checked separately, so an unknown name and a switch
            // owned by another context give different errors.
            if (!SwitchIsInThisContext(multiplexer))
            {
                throw new PinMapArgumentException(string.Format(ErrorMessages.SwitchNotInContextErrorMessage, switchName, State.ErrorMessageInformation.PinMapContextName), "switchName");
            }
            // The type check runs last and uses string inequality, which is ordinal and
            // case-sensitive, so "abc" and "ABC" count as different types.
            if (multiplexer.TypeId != switchTypeId)
            {
                throw new PinMapArgumentException(string.Format(ErrorMessages.InvalidSwitchType, switchName, switchTypeId), "switchTypeId");
            }
            // Replaces any earlier session. GetSwitchSessions reads this value and throws
            // NoSessionSetSwitchErrorMessage when it is null, so storing null makes later lookups
            // for this switch fail.
            multiplexer.SessionData = switchSession;
        }

        /// <inheritdoc/>
        public void SetSwitchExecutiveSession(string switchExecutiveVirtualDeviceName, ulong switchExecutiveSession)
        {
            // Only existence in the tester configuration is checked here before the session is
            // stored on the virtual device.
            var switchExecutiveVirtualDevice = State.ChannelMap.TesterConfiguration.GetSwitchExecutiveVirtualDevice(switchExecutiveVirtualDeviceName);
            if (switchExecutiveVirtualDevice == null)
            {
                throw new PinMapArgumentException(string.Format(ErrorMessages.InvalidSwitchExecutiveVirtualDeviceNameErrorMessage, switchExecutiveVirtualDeviceName), "switchExecutiveVirtualDeviceName");
            }
            // Overwrites any session stored earlier for this virtual device.
            switchExecutiveVirtualDevice.Session = switchExecutiveSession;
        }

        /// <inheritdoc/>
        public void SetNIRFSASession(string instrumentName, ulong instrumentSession)
        {
            // NI-RFSA sessions are stored under the fixed channel group "In". The NI-RFSA getters
            // read them back through the same type id.
            InternalSetSessionDataWithErrorProvider("niRFSA", instrumentName, "In", instrumentSession, null, CreateInstrumentNotInContextException);
        }

        /// <inheritdoc/>
        public void SetNIRFmxSession(string instrumentName, ulong instrumentSession)
        {
            // Stored with the same "In" channel group as NI-RFSA, but under the "niRFmx" type id.
            InternalSetSessionDataWithErrorProvider("niRFmx", instrumentName, "In", instrumentSession, null, CreateInstrumentNotInContextException);
        }
        
        /// <inheritdoc/>
        public void SetNIRFSGSession(string instrumentName, ulong instrumentSession)
        {
            // NI-RFSG sessions use the fixed channel group "Out".
            InternalSetSessionDataWithErrorProvider("niRFSG", instrumentName, "Out", instrumentSession, null, CreateInstrumentNotInContextException);
        }
        
        /// <inheritdoc/>
        public void SetNIRFPMSession(string instrumentName, ulong instrumentSession)
        {
            // NI-RFPM sessions are stored at instrument level under "". The NI-RFPM getters read
            // them through accessor classes rather than InternalGetSession.
            InternalSetSessionDataWithErrorProvider("niRFPM", instrumentName, "", instrumentSession, null, CreateInstrumentNotInContextException);
        }

        /// <inheritdoc/>
        public void SetNIDmmSession(string instrumentName, ulong instrumentSession)
        {
            // NI-DMM sessions are stored at instrument level, with errors in instrument terms.
            InternalSetSessionDataWithErrorProvider("niDMM", instrumentName, "", instrumentSession, null, CreateInstrumentNotInContextException);
        }

        /// <inheritdoc/>
        public void SetNIFGenSession(string instrumentName, ulong session)
        {
            // NI-FGen sessions are stored at instrument level, with errors in instrument terms.
            InternalSetSessionDataWithErrorProvider("niFGen", instrumentName, "", session, null, CreateInstrumentNotInContextException);
        }

        /// <inheritdoc />
        public void SetFPGAVIReference(string instrumentName, ulong fpgaVIReference)
        {
            // FPGA references are stored on the instrument object itself, not in the session-data
            // store, so this method does its own lookup and checks.
            var instrument = TesterConfiguration.GetInstrument(instrumentName);

            if (instrument == null)
            {
                throw new PinMapArgumentException(string.Format(ErrorMessages.InvalidInstrumentNameErrorMessage, instrumentName), "instrumentName");
            }
            // Checks the same two conditions as SetSwitchSession: the name must exist in the
            // configuration, and the instrument must belong to this context.
            if (!InstrumentIsInThisContext(instrument))
            {
                throw new PinMapArgumentException(string.Format(ErrorMessages.InstrumentNotInContextErrorMessage, instrumentName, State.ErrorMessageInformation.PinMapContextName), "instrumentName");
            }

            // An FPGAInstrument is matched first and has its reference set directly. A model-based
            // instrument is accepted only when SupportsFPGAInstrument is true. Any other
            // instrument type gets the invalid-type error.
            if (instrument is FPGAInstrument fpgaInstrument)
            {
                fpgaInstrument.FPGAVIReference = fpgaVIReference;
            }
            else if (instrument is NIModelBasedInstrument niModelBasedInstrument && niModelBasedInstrument.SupportsFPGAInstrument)
            {
                niModelBasedInstrument.SetFPGAVIReference(fpgaVIReference);
            }
            else
            {
                throw new PinMapArgumentException(string.Format(ErrorMessages.InvalidInstrumentTypeErrorMessage, instrumentName, "niVST or niRFPM"), "instrumentName");
            }
        }

        /// <inheritdoc/>
        public void SetNIDAQmxTask(string taskName, object task)
        {
            // The DAQmx task name takes the instrument-name position, and the task object is
            // stored unchanged as session data.
            InternalSetSessionDataWithErrorProvider("niDAQmx", taskName, "", task, null, CreateInstrumentNotInContextException);
        }

        /// <inheritdoc/>
        public void SetNIRelayDriverSession(string relayDriverName, ulong switchSession)
        {
            // A relay driver is handled as an instrument-level mapping under channel group "".
            InternalSetSessionDataWithErrorProvider("niRelayDriver", relayDriverName, "", switchSession, null, CreateInstrumentNotInContextException);
        }

        #endregion Set Sessions

        #region Get Sessions and Session Data

        /// <inheritdoc/>
        public void GetSessionData(
            string instrumentTypeId,
            string[] pins,
            out object sessionData,
            out string channelGroupId,
            out string channelList)
        {
            // Delegates to the array overload, which does the type-id and pin validation.
            GetSessionData(instrumentTypeId, pins, out object[] sessionDataArray, out string[] channelGroupIdArray, out string[] channelListArray);

            // The pins must resolve to exactly one session. For example, two pins spread over two
            // instruments give a length of 2 and throw, and the message includes that count.
            if (sessionDataArray.Length != 1)
            {
                throw new PinMapException(string.Format(ErrorMessages.IncorrectNumberOfSessions, sessionDataArray.Length));
            }

            // The three arrays are parallel, so index 0 of each describes the same session.
            sessionData = sessionDataArray[0];
            channelGroupId = channelGroupIdArray[0];
            channelList = channelListArray[0];
        }

        /// <inheritdoc/>
        public void GetSessionData(
            string instrumentTypeId,
            string[] pins,
            out object[] sessionData,
            out string[] channelGroupIds,
            out string[] channelLists)
        {
            // Checked before the pins are expanded, so an invalid type id fails before any pin
            // validation.
            ValidateCustomInstrumentTypeId(instrumentTypeId);
            // The expanded, validated list replaces the caller's array, and the lookup uses only
            // that list.
            pins = ValidateAndExpandPinNames(pins, nameof(pins));

            InternalGetSessionData(instrumentTypeId, pins, out sessionData, out channelGroupIds, out channelLists);
        }
        
        /// <inheritdoc/>
        public void GetNIDCPowerSessions(string pin, out ulong[] sessions, out string[] channelLists)
        {
            // Even a single pin string yields an array, so the plural lookup returns one entry for
            // each session the pin touches.
            var pins = ValidateAndExpandPinNames(pin, nameof(pin));

            InternalGetSessions("niDCPower", pins, out sessions, out channelLists);
        }

        /// <inheritdoc/>
        public void GetNIDCPowerSessions(string[] pins, out ulong[] sessions, out string[] channelLists)
        {
            pins = ValidateAndExpandPinNames(pins, nameof(pins));

            InternalGetSessions("niDCPower", pins, out sessions, out channelLists);
        }

        /// <inheritdoc/>
        public void GetNIDCPowerSession(string pin, out ulong session, out string channelList)
        {
            // The singular validator returns one name, and the singular lookup combines that pin's
            // channels into one session and channel list.
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            InternalGetSession("niDCPower", pin, out session, out channelList);
        }
        
        /// <inheritdoc/>
        public void GetNIDCPowerSession(string[] pins, out ulong session, out string channelList)
        {
            pins = ValidateAndExpandPinNames(pins, nameof(pins));

            // The whole expanded list has to map to one session, which comes back with a combined
            // channel list.
            InternalGetSession("niDCPower", pins, out session, out channelList);
        }

        /// <summary>
        /// Shared by the NI-DCPower setters. The argument is the DCPowerLegacyMode value that the
        /// calling overload requires.
        /// </summary>
        private void ValidateDCPowerLegacyMode(bool expectedPinMapDCPowerLegacyMode)
        {
            // Configurations without any NI-DCPower instrument always pass. For example, one
            // NIDCPowerInstrument with DCPowerLegacyMode false and an expected value of true makes
            // the condition true and the method throw.
            if (TesterConfiguration.Instruments.OfType<NIDCPowerInstrument>().Any() &&
                expectedPinMapDCPowerLegacyMode != TesterConfiguration.DCPowerLegacyMode)
            {
                // The message depends on which mode was expected: true gives the old-API message,
                // and false gives the new-API message.
                throw new PinMapException(expectedPinMapDCPowerLegacyMode
                        ? ErrorMessages.OldDCPowerAPICalledOnNewPinMap
                        : ErrorMessages.NewDCPowerAPICalledOnOldPinMap);
            }
        }

        /// <inheritdoc/>
        public UInt64 GetNIDmmSession(string pin)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            // Returns the single session directly rather than through out parameters. No channel
            // list is returned.
            return InternalGetSession("niDMM", pin);
        }

        /// <inheritdoc/>
        public UInt64[] GetNIDmmSessions(string pin)
        {
            var pins = ValidateAndExpandPinNames(pin, nameof(pin));

            // Returns sessions only; the NI-DMM overloads drop the channel lists.
            return InternalGetSessions("niDMM", pins);
        }

        /// <inheritdoc/>
        public UInt64[] GetNIDmmSessions(string[] pins)
        {
            pins = ValidateAndExpandPinNames(pins, nameof(pins));

            return InternalGetSessions("niDMM", pins);
        }

        /// <inheritdoc/>
        public void GetNIFGenSessions(string pin, out UInt64[] sessions, out string[] channelLists)
        {
            var pins = ValidateAndExpandPinNames(pin, nameof(pin));

            InternalGetSessions("niFGen", pins, out sessions, out channelLists);
        }

        /// <inheritdoc/>
        public void GetNIFGenSession(string pin, out UInt64 session, out string channelList)
        {
            // Uses the plural validator even for one pin and passes the array to
            // InternalGetSession, so every name the pin expands to must share one session.
            var pins = ValidateAndExpandPinNames(pin, nameof(pin));
            InternalGetSession("niFGen", pins, out session, out channelList);
        }

        /// <inheritdoc/>
        public void GetNIFGenSession(string[] pins, out UInt64 session, out string channelList)
        {
            pins = ValidateAndExpandPinNames(pins, nameof(pins));

            InternalGetSession("niFGen", pins, out session, out channelList);
        }

        /// <inheritdoc/>
        public void GetNIFGenSessions(string[] pins, out UInt64[] sessions, out string[] channelLists)
        {
            pins = ValidateAndExpandPinNames(pins, nameof(pins));

            InternalGetSessions("niFGen", pins, out sessions, out channelLists);
        }

        /// <inheritdoc/>
        public void GetNIScopeSession(string pin, out UInt64 session, out string channelList)
        {
            // The single-pin string is expanded to an array, and the result must still come down
            // to one session.
            var pins = ValidateAndExpandPinNames(pin, nameof(pin));

            InternalGetSession("niScope", pins, out session, out channelList);
        }

        /// <inheritdoc/>
        public void GetNIScopeSessions(string pin, out UInt64[] sessions, out string[] channelLists)
        {
            var pins = ValidateAndExpandPinNames(pin, nameof(pin));

            InternalGetSessions("niScope", pins, out sessions, out channelLists);
        }

        /// <inheritdoc/>
        public void GetNIScopeSession(string[] pins, out UInt64 session, out string channelList)
        {
            pins = ValidateAndExpandPinNames(pins, nameof(pins));

            InternalGetSession("niScope", pins, out session, out channelList);
        }

        /// <inheritdoc/>
        public void GetNIScopeSessions(string[] pins, out UInt64[] sessions, out string[] channelLists)
        {
            pins = ValidateAndExpandPinNames(pins, nameof(pins));

            InternalGetSessions("niScope", pins, out sessions, out channelLists);
        }

        /// <inheritdoc/>
        public void GetNIHSDIOSessions(string pin, out UInt64[] acquisitionSessions, out UInt64[] generationSessions, out string[] channelLists)
        {
            var pins = ValidateAndExpandPinNames(pin, nameof(pin));

            InternalGetNIHSDIOSessions(pins, out acquisitionSessions, out generationSessions, out channelLists);
        }

        /// <inheritdoc/>
        public void GetNIHSDIOSessions(string[] pins, out UInt64[] acquisitionSessions, out UInt64[] generationSessions, out string[] channelLists)
        {
            pins = ValidateAndExpandPinNames(pins, nameof(pins));

            InternalGetNIHSDIOSessions(pins, out acquisitionSessions, out generationSessions, out channelLists);
        }

        /// <inheritdoc/>
        public void GetNIHSDIOSession(string pin, out UInt64 acquisitionSession, out UInt64 generationSession, out string channelList)
        {
            var pins = ValidateAndExpandPinNames(pin, nameof(pin));

            // Read through the pair-unpacking helper, because NI-HSDIO data is stored as an
            // acquisition/generation pair.
            InternalGetNIHSDIOSessions(pins, out UInt64[] acquisitionSessionData, out UInt64[] generationSessionData, out string[] channelListData);

            // Only the acquisition array is counted. The helper sizes all three arrays from the
            // same session-data length, so they always match.
            if (acquisitionSessionData.Length != 1)
            {
                throw new PinMapException(string.Format(ErrorMessages.IncorrectNumberOfSessions, acquisitionSessionData.Length));
            }

            acquisitionSession = acquisitionSessionData[0];
            generationSession = generationSessionData[0];
            channelList = channelListData[0];
        }

        /// <inheritdoc/>
        public void GetNIHSDIOSession(string[] pins, out UInt64 acquisitionSession, out UInt64 generationSession, out string channelList)
        {
            pins = ValidateAndExpandPinNames(pins, nameof(pins));

            // Same check as the single-pin overload. The expanded pins must resolve to exactly one
            // session pair.
            InternalGetNIHSDIOSessions(pins, out ulong[] acquisitionSessionData, out ulong[] generationSessionData, out string[] channelListData);

            if (acquisitionSessionData.Length != 1)
            {
                throw new PinMapException(string.Format(ErrorMessages.IncorrectNumberOfSessions, acquisitionSessionData.Length));
            }

            acquisitionSession = acquisitionSessionData[0];
            generationSession = generationSessionData[0];
            channelList = channelListData[0];
        }

        // This is needed because NIHSDIO stores an acquisition/generation session pair. This allows us to correctly map the return value.
        private void InternalGetNIHSDIOSessions(string[] pinNames, out ulong[] acquisitionSessions, out ulong[] generationSessions, out string[] channelLists)
        {
            // Channel group ids are discarded because the NI-HSDIO getters return only sessions
            // and channel lists.
            InternalGetSessionData("niHSDIO", pinNames, out object[] sessionDataArray, out _, out channelLists);

            // Both arrays are sized to the session-data count and stay index-aligned with
            // channelLists.
            acquisitionSessions = new UInt64[sessionDataArray.Length];
            generationSessions = new UInt64[sessionDataArray.Length];
            for (int i = 0; i < sessionDataArray.Length; i++)
            {
                // The cast expects each entry to be the pair stored by SetNIHSDIOSessions. Data of
                // any other type makes the cast throw.
                var sessionPair = (NIHSDIOInstrument.NIHSDIOSessionPair)sessionDataArray[i];
                acquisitionSessions[i] = sessionPair.AcquisitionSession;
                generationSessions[i] = sessionPair.GenerationSession;
            }
        }
        #endregion Get Sessions and Session Data

        #region Get Switch Sessions

        /// <inheritdoc/>
        public void GetSwitchSessions(string switchTypeId, string pin, out IPinMapContext[] pinMapContexts, out object[] switchSessions, out string[] switchRoutes)
        {
            // Three parallel lists hold one entry per site, in the order of Sites.
            List<IPinMapContext> pinMapContextsList = new List<IPinMapContext>();
            List<object> switchSessionsList = new List<object>();
            List<string> switchRoutesList = new List<string>();

            pin = ValidateAndExpandPinName(pin, nameof(pin));

            // Any site that fails a check throws and ends the call, so the caller gets results for
            // every site or none.
            foreach (Site s in Sites)
            {
                // Each site gets its own site-scoped context, at the same index as that site's
                // session and route.
                pinMapContextsList.Add(CreatePinMapContextWithSite(s.SiteNumber));
                // A pin with no DUT pins on a site is treated as a system pin and rejected,
                // because switch routes are read only from DUT pins.
                var dutPins = s.GetDUTPins(pin);
                if (!dutPins.Any())
                {
                    throw new PinMapException(string.Format(ErrorMessages.SystemPinsNotAllowed, pin));
                }

                // Only the first DUT pin's route is used. Any further DUT pins for the same name
                // on this site are not read.
                MultiplexerRoute multiplexerRoute = dutPins.First().MultiplexerRoute;

                if (multiplexerRoute == null)
                {
                    throw new PinMapException(string.Format(ErrorMessages.RouteNotFoundInPin, pin));
                }

                var multiplexer = multiplexerRoute.Multiplexer;
                // The route's multiplexer must match the requested type id exactly, or the pin is
                // rejected as the wrong switch type.
                if (multiplexer.TypeId != switchTypeId)
                {
                    throw new PinMapArgumentException(string.Format(ErrorMessages.InvalidSwitchTypeForPin, pin, switchTypeId), nameof(pin));
                }

                switchRoutesList.Add(multiplexerRoute.RouteName);

                // This value was set by SetSwitchSession. Null means no session has been assigned
                // to this multiplexer.
                var switchSession = multiplexer.SessionData;

                if (switchSession == null)
                {
                    throw new PinMapException(string.Format(ErrorMessages.NoSessionSetSwitchErrorMessage, multiplexer.Name));
                }

                switchSessionsList.Add(switchSession);
            }

            // The lists are converted only after every site has passed, so the out arrays are
            // never partly filled.
            pinMapContexts = pinMapContextsList.ToArray();
            switchSessions = switchSessionsList.ToArray();
            switchRoutes = switchRoutesList.ToArray();
        }
        #endregion Get Switch Sessions

        #region Get NIRFSA Sessions

        /// <inheritdoc/>
        public ulong GetNIRFSASession(string pin, out string port)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            // The pin is wrapped in a one-element array. The channel list returned by the lookup
            // becomes the port.
            InternalGetSession("niRFSA", new[] { pin }, out ulong sessionData, out port);
            // The port string must name a single channel, because the caller receives it as one
            // port.
            VerifyChannelListContainsSingleChannel(port);

            return sessionData;
        }

        /// <inheritdoc/>
        public ulong[] GetNIRFSASessions(string pin, out string[] ports)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            InternalGetSessions("niRFSA", new[] { pin }, out ulong[] sessionData, out ports);
            // Each returned channel list must hold a single port, one for each session.
            VerifyChannelListsContainSingleChannel(ports);

            // ToArray returns a new array rather than the one filled by the lookup.
            return sessionData.ToArray();
        }

        /// <inheritdoc/>
        public void GetNIRFSADeembeddingData(string pin, out string deembeddingFilePath, out int deembeddingOrientation)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            // Deembedding data is looked up by the "niRFSA" type id for this pin.
            InternalGetDeembeddingData("niRFSA", pin, out deembeddingFilePath, out deembeddingOrientation);
        }

        /// <inheritdoc/>
        public void GetNIRFSADeembeddingData(string pin, out string[] deembeddingFilePaths, out int[] deembeddingOrientations)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            // The plural overload returns parallel arrays, one path and orientation for each
            // mapped entry.
            InternalGetDeembeddingData("niRFSA", pin, out deembeddingFilePaths, out deembeddingOrientations);
        }
        #endregion Get NIRFSA Sessions

        #region Get NIRFSG Sessions

        /// <inheritdoc/>
        public ulong GetNIRFSGSession(string pin, out string port)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            // Follows the NI-RFSA single-session path under the "niRFSG" type id.
            InternalGetSession("niRFSG", new[] { pin }, out ulong sessionData, out port);
            VerifyChannelListContainsSingleChannel(port);

            return sessionData;
        }
        
        /// <inheritdoc/>
        public ulong[] GetNIRFSGSessions(string pin, out string[] ports)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            InternalGetSessions("niRFSG", new[] { pin }, out ulong[] sessionData, out ports);
            // Each port string must hold a single channel, as on the NI-RFSA path.
            VerifyChannelListsContainSingleChannel(ports);

            return sessionData.ToArray();
        }

        /// <inheritdoc/>
        public void GetNIRFSGDeembeddingData(string pin, out string deembeddingFilePath, out int deembeddingOrientation)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            InternalGetDeembeddingData("niRFSG", pin, out deembeddingFilePath, out deembeddingOrientation);
        }

        /// <inheritdoc/>
        public void GetNIRFSGDeembeddingData(string pin, out string[] deembeddingFilePaths, out int[] deembeddingOrientations)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            InternalGetDeembeddingData("niRFSG", pin, out deembeddingFilePaths, out deembeddingOrientations);
        }
        #endregion Get NIRFSG Sessions

        #region Get NIRFmx Sessions

        /// <inheritdoc/>
        public ulong GetNIRFmxSession(string pin, out string port)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            // Follows the NI-RFSA single-session path under the "niRFmx" type id.
            InternalGetSession("niRFmx", new[] { pin }, out ulong sessionData, out port);
            VerifyChannelListContainsSingleChannel(port);

            return sessionData;
        }

        /// <inheritdoc/>
        public ulong[] GetNIRFmxSessions(string pin, out string[] ports)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            InternalGetSessions("niRFmx", new[] { pin }, out ulong[] sessionData, out ports);
            // Each port string must hold a single channel, as on the NI-RFSA path.
            VerifyChannelListsContainSingleChannel(ports);

            return sessionData.ToArray();
        }

        /// <inheritdoc/>
        public void GetNIRFmxDeembeddingData(string pin, out string deembeddingFilePath, out int deembeddingOrientation)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            // Deembedding data is read under the "niRFmx" type id.
            InternalGetDeembeddingData("niRFmx", pin, out deembeddingFilePath, out deembeddingOrientation);
        }

        /// <inheritdoc/>
        public void GetNIRFmxDeembeddingData(string pin, out string[] deembeddingFilePaths, out int[] deembeddingOrientations)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            InternalGetDeembeddingData("niRFmx", pin, out deembeddingFilePaths, out deembeddingOrientations);
        }

        #endregion Get NIRFmx Sessions

        #region Get NIRFPM Sessions

        /// <inheritdoc/>
        public void GetNIRFPMSessions(string pin, out IPinMapContext[] pinMapContexts, out ulong[] sessions, out string[] portLists, out string[] deembeddingFilePaths, out int[] deembeddingOrientations)
        {
            // Only DUT pins are accepted. System pins go through GetNIRFPMSession instead.
            pin = ValidateAndExpandPinName(pin, nameof(pin), validPinTypes: ValidPinTypes.DUTPinsOnly);

            // The accessor returns jagged arrays with one row per context and one column per pin.
            // Only one pin is passed, so each row holds a single entry.
            NIRFPMDutPinSessionDataAccessor.GetDUTPinSessionData(
                this,
                new string[] { pin },
                out pinMapContexts,
                out sessions,
                out string[][] portListsNested,
                out string[][] deembeddingFilePathsNested,
                out int[][] deembeddingOrientationsNested);

            // The loop bound is the site count, so the accessor's outer arrays are read one row
            // per site.
            var numContexts = Sites.Count;

            portLists = new string[numContexts];
            deembeddingFilePaths = new string[numContexts];
            deembeddingOrientations = new int[numContexts];

            for (int i = 0; i < numContexts; i++)
            {
                // Column 0 is the only pin. For example, the third site's port list is
                // portListsNested[2][0].
                portLists[i] = portListsNested[i][0];
                deembeddingFilePaths[i] = deembeddingFilePathsNested[i][0];
                deembeddingOrientations[i] = deembeddingOrientationsNested[i][0];
            }
        }

        /// <inheritdoc/>
        public void GetNIRFPMSession(string systemPin, out ulong session, out string portList, out string deembeddingFilePath, out int deembeddingOrientation)
        {
            // Only system pins are accepted. Their data has no site dimension, so there is one
            // result per pin.
            systemPin = ValidateAndExpandPinName(systemPin, nameof(systemPin), validPinTypes: ValidPinTypes.SystemPinsOnly);

            NIRFPMSystemPinSessionDataAccessor.GetSystemPinSessionData(
                this,
                new string[] { systemPin },
                out ulong[] sessionsArray,
                out string[] portListsArray,
                out string[] deembeddingFilePathsArray,
                out int[] deembeddingOrientationsArray);

            // Index 0 is the single system pin that was passed in.
            session = sessionsArray[0];
            portList = portListsArray[0];
            deembeddingFilePath = deembeddingFilePathsArray[0];
            deembeddingOrientation = deembeddingOrientationsArray[0];
        }

        /// <inheritdoc/>
        public void GetNIRFPMSessions(string pin1, string pin2, out IPinMapContext[] pinMapContexts, out ulong[] sessions, out string[] portLists1, out string[] portLists2, out string[] deembeddingFilePaths1, out string[] deembeddingFilePaths2, out int[] deembeddingOrientations1, out int[] deembeddingOrientations2)
        {
            // Both pins are validated before any lookup, so an invalid pin2 fails before any
            // session data is read.
            pin1 = ValidateAndExpandPinName(pin1, nameof(pin1), validPinTypes: ValidPinTypes.DUTPinsOnly);
            pin2 = ValidateAndExpandPinName(pin2, nameof(pin2), validPinTypes: ValidPinTypes.DUTPinsOnly);
            // The order fixes the columns: pin1 becomes column 0 and pin2 becomes column 1 of the
            // rectangular results.
            var pinNames = new string[] { pin1, pin2 };

            NIRFPMDutPinSessionDataAccessor.GetDUTPinSessionData(
                this,
                pinNames,
                out pinMapContexts,
                out sessions,
                out string[,] portLists,
                out string[,] deembeddingFilePaths,
                out int[,] deembeddingOrientations);

            var numContexts = Sites.Count;
            portLists1 = new string[numContexts];
            portLists2 = new string[numContexts];
            deembeddingFilePaths1 = new string[numContexts];
            deembeddingFilePaths2 = new string[numContexts];
            deembeddingOrientations1 = new int[numContexts];
            deembeddingOrientations2 = new int[numContexts];

            for (int i = 0; i < numContexts; i++)
            {
                // Each site's row is split into two flat arrays, taking column 0 for pin1 and
                // column 1 for pin2.
                portLists1[i] = portLists[i, 0];
                portLists2[i] = portLists[i, 1];
                deembeddingFilePaths1[i] = deembeddingFilePaths[i, 0];
                deembeddingFilePaths2[i] = deembeddingFilePaths[i, 1];
                deembeddingOrientations1[i] = deembeddingOrientations[i, 0];
                deembeddingOrientations2[i] = deembeddingOrientations[i, 1];
            }
        }

        /// <inheritdoc/>
        public void GetNIRFPMSessions(string[] pins, out IPinMapContext[] pinMapContexts, out ulong[] sessions, out string[,] portList, out string[,] deembeddingFilePaths, out int[,] deembeddingOrientations)
        {
            // This overload differs from the next only in output shape. The rectangular arrays
            // here select the accessor's two-dimensional overload.
            pins = ValidateAndExpandPinNames(pins, nameof(pins), validPinTypes: ValidPinTypes.DUTPinsOnly);

            NIRFPMDutPinSessionDataAccessor.GetDUTPinSessionData(
                this,
                pins,
                out pinMapContexts,
                out sessions,
                out portList,
                out deembeddingFilePaths,
                out deembeddingOrientations);
        }

        /// <inheritdoc/>
        public void GetNIRFPMSessions(string[] pins, out IPinMapContext[] pinMapContexts, out ulong[] sessions, out string[][] portList, out string[][] deembeddingFilePaths, out int[][] deembeddingOrientations)
        {
            // The jagged output arrays select the accessor's jagged overload. The validation is
            // the same as in the rectangular form.
            pins = ValidateAndExpandPinNames(pins, nameof(pins), validPinTypes: ValidPinTypes.DUTPinsOnly);

            NIRFPMDutPinSessionDataAccessor.GetDUTPinSessionData(
                this,
                pins,
                out pinMapContexts,
                out sessions,
                out portList,
                out deembeddingFilePaths,
                out deembeddingOrientations);
        }

        /// <inheritdoc/>
        public void GetNIRFPMSessions(string[] systemPins, out ulong[] sessions, out string[] portList, out string[] deembeddingFilePaths, out int[] deembeddingOrientations)
        {
            // System pins give flat arrays with one entry per pin and no context dimension.
            systemPins = ValidateAndExpandPinNames(systemPins, nameof(systemPins), validPinTypes: ValidPinTypes.SystemPinsOnly);

            NIRFPMSystemPinSessionDataAccessor.GetSystemPinSessionData(
                this,
                systemPins,
                out sessions,
                out portList,
                out deembeddingFilePaths,
                out deembeddingOrientations);
        }

        /// <inheritdoc/>
        public void GetNIRFPMDeembeddingDataForDutPins(out ulong[,] sessions, out string[,] portLists, out string[,] deembeddingFilePaths, out int[,] deembeddingOrientations)
        {
            // No pin arguments are taken. The accessor collects DUT-pin deembedding data into
            // rectangular arrays.
            NIRFPMDutPinDeembeddingDataAccessor.GetDeembeddingData(this, out sessions, out portLists, out deembeddingFilePaths, out deembeddingOrientations);
        }

        /// <inheritdoc/>
        public void GetNIRFPMDeembeddingDataForDutPins(out ulong[][] sessions, out string[][] portLists, out string[][] deembeddingFilePaths, out int[][] deembeddingOrientations)
        {
            // Jagged-array form of the DUT-pin deembedding query.
            NIRFPMDutPinDeembeddingDataAccessor.GetDeembeddingData(this, out sessions, out portLists, out deembeddingFilePaths, out deembeddingOrientations);
        }

        /// <inheritdoc/>
        public void GetNIRFPMDeembeddingDataForSystemPins(out ulong[] sessions, out string[] portLists, out string[] deembeddingFilePaths, out int[] deembeddingOrientations)
        {
            // System-pin deembedding data has no site dimension, so flat arrays are returned.
            NIRFPMSystemPinDeembeddingDataAccessor.GetDeembeddingData(this, out sessions, out portLists, out deembeddingFilePaths, out deembeddingOrientations);
        }

        #endregion Get NIRFPM Sessions
        #region Get FPGAVI Reference
        /// <inheritdoc />
        public ulong GetFPGAVIReference(string pin)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin));

            // The expanded pin must resolve to exactly one FPGA VI reference. For example, a pin
            // mapped on two sites gives a length of 2 and throws.
            var dataArray = GetFPGAVIReferences(pin);

            if (dataArray.Length != 1)
            {
                throw new PinMapException(string.Format(ErrorMessages.IncorrectNumberOfSessions, dataArray.Length));
            }

            return dataArray[0];
        }
        #endregion Get FPGAVI Reference
    }
}
