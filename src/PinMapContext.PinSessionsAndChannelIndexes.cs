/*
 * Resolves pin and relay names into instrument sessions, FPGA VI references, DAQmx tasks, HSDIO
 * channel masks and channel-group/channel indexes, and maps DAQmx analog output data arrays onto
 * task channels. Each public method first validates and expands its pin or relay names, then
 * passes the result to private helpers. Those helpers call shared session-data routines and
 * reshape the per-instrument results into a single value, a flat array, a 2-D array or a jagged
 * array. The single-result variants throw a PinMapException when the query resolves to any count
 * other than one. The DAQmx analog output methods keep each caller-supplied pin or group as one
 * data entry, reject duplicate pins across entries, and give every task channel the entry index
 * that feeds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.PinMapFramework.InstrumentLibrary;
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Provides access to PinMap data.
    /// </summary>
    public partial class PinMapContext : IPinMapContext
    {
        /// <inheritdoc/>
        public ulong[] GetFPGAVIReferences(string pin)
        {
            // The expanded name replaces the argument, so both exception messages below report the
            // expanded form. ClassifyPins then splits it into DUT and system pin names.
            pin = ValidateAndExpandPinName(pin, nameof(pin), ValidPinTypes.AllPins);
            ClassifyPins(new[] { pin }, out var dutPins, out var systemPins);
            var references = new List<ulong>();
            // The result lists all DUT pin references before any system pin reference. A DUT pin
            // adds one reference per site in Sites order and a system pin adds one in total, so a
            // DUT pin on 2 sites yields 2 references.
            foreach (var dutPinName in dutPins)
            {
                foreach (var site in Sites)
                {
                    // First() takes the first DUT pin with this name on the site and throws
                    // InvalidOperationException if the site has none.
                    var dutPin = site.GetDUTPins(dutPinName).First();
                    // The factory ignores its pName argument and builds the message from the
                    // expanded pin and the current site number.
                    references.Add(GetFPGAVIReference(dutPin, (string pName) => new PinMapException(string.Format(ErrorMessages.DUTPinFPGAWrongInstrumentTypeErrorMessage, pin, site.SiteNumber))));
                }
            }
            foreach (var systemPinName in systemPins)
            {
                // System pins are looked up once in the channel map, with no per-site lookup, so
                // each adds exactly one reference.
                var systemPin = State.ChannelMap.GetSystemPin(systemPinName);
                references.Add(GetFPGAVIReference(systemPin, (string pName) => new PinMapException(string.Format(ErrorMessages.SystemPinFPGAWrongInstrumentTypeErrorMessage, pin))));
            }
            return references.ToArray();
        }

        /// <summary>
        /// Checks run in a fixed order: a plain FPGAInstrument with its stored reference, then a
        /// model-based instrument that reports FPGA support. Any other instrument throws the
        /// caller-built exception. Either matching instrument type throws NoFPGAVIReferenceSet when
        /// its reference has no value.
        /// </summary>
        private static ulong GetFPGAVIReference(Pin pin, Func<string, Exception> wrongInstrumentTypeExceptionProvider)
        {
            if (pin.Channel.Instrument is FPGAInstrument fpgaInstrument)
            {
                if (!fpgaInstrument.FPGAVIReference.HasValue)
                {
                    throw new PinMapException(string.Format(ErrorMessages.NoFPGAVIReferenceSetErrorMessage, fpgaInstrument.Name));
                }

                return fpgaInstrument.FPGAVIReference.Value;
            }

            if (pin.Channel.Instrument is NIModelBasedInstrument instrument && instrument.SupportsFPGAInstrument)
            {
                // The model-based instrument supplies its reference through a method call instead
                // of a stored property, but it gets the same null-value check as the
                // FPGAInstrument branch.
                var fpgaVi = instrument.GetFPGAVIReference();
                if (!fpgaVi.HasValue)
                {
                    throw new PinMapException(string.Format(ErrorMessages.NoFPGAVIReferenceSetErrorMessage, instrument.Name));
                }

                return fpgaVi.Value;
            }

            // The provider receives the pin name and returns the exception, which is thrown here.
            // This lets each caller word the DUT-pin and system-pin messages differently.
            throw wrongInstrumentTypeExceptionProvider.Invoke(pin.Name);
        }

        /// <inheritdoc/>
        public void GetNIDAQmxTask(string pin, out object task, out string channelList)
        {
            // The singular overloads take one name that may expand into several pins. They pass
            // the expanded array on unchanged, so only the output shape (one task or many) differs
            // between the overload pairs.
            var actualPins = ValidateAndExpandPinNames(pin, nameof(pin), ValidPinTypes.AllPins);
            InternalGetTaskData(actualPins, out task, out channelList);
        }

        /// <inheritdoc/>
        public void GetNIDAQmxTask(string[] pins, out object task, out string channelList)
        {
            // The array overload replaces its argument with the validated, expanded list before
            // querying.
            pins = ValidateAndExpandPinNames(pins, nameof(pins), ValidPinTypes.AllPins);
            InternalGetTaskData(pins, out task, out channelList);
        }

        /// <inheritdoc/>
        public void GetNIDAQmxTasks(string pin, out object[] tasks, out string[] channelLists)
        {
            var actualPins = ValidateAndExpandPinNames(pin, nameof(pin), ValidPinTypes.AllPins);
            InternalGetTaskData(actualPins, out tasks, out channelLists);
        }

        /// <inheritdoc/>
        public void GetNIDAQmxTasks(string[] pins, out object[] tasks, out string[] channelLists)
        {
            pins = ValidateAndExpandPinNames(pins, nameof(pins), ValidPinTypes.AllPins);
            InternalGetTaskData(pins, out tasks, out channelLists);
        }

        /// <inheritdoc/>
        public void GetNIRelayDriverSession(string relay, out ulong niSwitchSession, out string niSwitchRelayNames)
        {
            // Relay names go through their own validation and expansion path, with
            // ValidRelayTypes.AllRelays, before the session lookup.
            var actualRelays = ValidateAndExpandRelayNames(relay, nameof(relay), ValidRelayTypes.AllRelays);
            InternalGetSessionForRelayDriverModule(actualRelays, out niSwitchSession, out niSwitchRelayNames);
        }

        /// <inheritdoc/>
        public void GetNIRelayDriverSession(string[] relays, out ulong niSwitchSession, out string niSwitchRelayNames)
        {
            // Same as the string overload but takes several relay or relay group names; the
            // expanded set must still resolve to exactly one session.
            var actualRelays = ValidateAndExpandRelayNames(relays, nameof(relays), ValidRelayTypes.AllRelays);
            InternalGetSessionForRelayDriverModule(actualRelays, out niSwitchSession, out niSwitchRelayNames);
        }

        /// <inheritdoc/>
        public void GetNIRelayDriverSessions(string relay, out ulong[] niSwitchSessions, out string[] niSwitchRelayNames)
        {
            // The plural variant accepts any number of sessions, and the relay name lists come
            // back aligned with the sessions by index.
            var actualRelays = ValidateAndExpandRelayNames(relay, nameof(relay), ValidRelayTypes.AllRelays);
            InternalGetSessionsForRelayDriverModule(actualRelays, out niSwitchSessions, out niSwitchRelayNames);
        }

        /// <inheritdoc/>
        public void GetNIRelayDriverSessions(string[] relays, out ulong[] niSwitchSessions, out string[] niSwitchRelayNames)
        {
            var actualRelays = ValidateAndExpandRelayNames(relays, nameof(relays), ValidRelayTypes.AllRelays);
            InternalGetSessionsForRelayDriverModule(actualRelays, out niSwitchSessions, out niSwitchRelayNames);
        }

        /// <inheritdoc/>
        public void ReportInvalidArray(string parameterName, string elementType)
        {
            // Each Report method always throws and never returns normally, so callers can use it
            // as a terminating validation step.
            throw new PinMapArgumentException(string.Format(ErrorMessages.InvalidArrayMessage, parameterName, elementType), parameterName);
        }

        /// <inheritdoc/>
        public void ReportIncompatibleArrayLengths(string arrayParameterName1, string arrayParameterName2)
        {
            // Only the first array's name is attached as the exception's parameter name; the
            // second appears only in the message.
            throw new PinMapArgumentException(string.Format(ErrorMessages.IncompatibleArrayLengthsMessage, arrayParameterName1, arrayParameterName2), arrayParameterName1);
        }

        /// <inheritdoc/>
        public void ReportInvalidTimeToWait(string parameterName)
        {
            // The message takes no format arguments; the parameter name is attached only through
            // the exception.
            throw new PinMapArgumentException(string.Format(ErrorMessages.InvalidTimeToWait), parameterName);
        }

        /// <inheritdoc/>
        public void ReportMissingDriver(string driverName)
        {
            throw new PinMapException(string.Format(ErrorMessages.DriverNotFound, driverName));
        }

        /// <summary>
        /// Wraps a single pin in a one-element array so that single and multiple pin queries share
        /// the same session-count check.
        /// </summary>
        private ulong InternalGetSession(string instrumentTypeId, string pin)
        {
            return InternalGetSession(instrumentTypeId, new[] { pin });
        }
        private ulong InternalGetSession(string instrumentTypeId, string[] pins)
        {
            object[] sessions;
            string[] channelLists;
            string[] channelGroupIds;

            // The channel group ids and channel lists are discarded; only the session handles are
            // used here.
            InternalGetSessionData(instrumentTypeId, pins, out sessions, out channelGroupIds, out channelLists);

            // Exactly one session is required. Pins spread over 2 instruments give 2 sessions and
            // throw with a count of 2; an empty result throws with 0.
            if (sessions.Length != 1)
            {
                throw new PinMapException(string.Format(ErrorMessages.IncorrectNumberOfSessions, sessions.Length));
            }

            // Sessions come back as object, so this is an unboxing cast and requires the boxed
            // value to be exactly a ulong.
            return (ulong)sessions[0];
        }

        private ulong[] InternalGetSessions(string instrumentTypeId, string[] pins)
        {
            object[] sessions;
            string[] channelLists;
            string[] channelGroupIds;

            InternalGetSessionData(instrumentTypeId, pins, out sessions, out channelGroupIds, out channelLists);

            // Cast<ulong> unboxes each element and keeps the order of the session data.
            return sessions.Cast<ulong>().ToArray();
        }

        private void InternalGetSession(string instrumentTypeId, string pin, out ulong session, out string channelList)
        {
            InternalGetSession(instrumentTypeId, new[] { pin }, out session, out channelList);
        }

        private void InternalGetSession(string instrumentTypeId, string[] pins, out ulong session, out string channelList)
        {
            object[] sessions;
            string[] channelLists;
            string[] channelGroupIds;

            // This is the same one-session query as above, but it also keeps the channel list for
            // that session.
            InternalGetSessionData(instrumentTypeId, pins, out sessions, out channelGroupIds, out channelLists);

            if (sessions.Length != 1)
            {
                throw new PinMapException(string.Format(ErrorMessages.IncorrectNumberOfSessions, sessions.Length));
            }

            session = (ulong)sessions[0];
            // Channel lists are parallel to sessions, so index 0 is the channel list of the only
            // session.
            channelList = channelLists[0];
        }

        private void InternalGetSessions(string instrumentTypeId, string[] pins, out ulong[] sessions, out string[] channelLists)
        {
            object[] multiSessions;
            string[] channelGroupIds;

            // Channel lists go to the caller unchanged and stay index-aligned with the converted
            // sessions.
            InternalGetSessionData(instrumentTypeId, pins, out multiSessions, out channelGroupIds, out channelLists);

            sessions = multiSessions.Cast<ulong>().ToArray();
        }

        private void InternalGetSessionForRelayDriverModule(string[] relays, out ulong niSwitchSession, out string niSwitchRelayNames)
        {
            object[] sessions;
            string[] niSwitchRelayNameLists;

            // Relay session data returns sessions and relay name lists as parallel arrays.
            InternalGetSessionDataForRelayDriverModule(relays, out sessions, out niSwitchRelayNameLists);

            // A relay query touching more than one relay driver module yields several sessions and
            // fails here, using the relay-specific message.
            if (sessions.Length != 1)
            {
                throw new PinMapException(string.Format(ErrorMessages.IncorrectNumberOfSessionsForRelayQuery, sessions.Length));
            }

            niSwitchSession = (ulong)sessions[0];
            // The relay names for the single session are taken from the first relay name list.
            niSwitchRelayNames = niSwitchRelayNameLists[0];
        }

        private void InternalGetSessionsForRelayDriverModule(string[] relays, out ulong[] niSwitchSessions, out string[] niSwitchRelayNames)
        {
            object[] sessions;

            // The relay name lists are passed straight out and remain aligned by index with
            // niSwitchSessions.
            InternalGetSessionDataForRelayDriverModule(relays, out sessions, out niSwitchRelayNames);

            niSwitchSessions = sessions.Cast<ulong>().ToArray();
        }

        /// <summary>
        /// Stops at the first channel list that names more than one channel and throws for it.
        /// </summary>
        private static void VerifyChannelListsContainSingleChannel(string[] channelLists)
        {
            foreach (var channelList in channelLists)
            {
                VerifyChannelListContainsSingleChannel(channelList);
            }
        }

        private static void VerifyChannelListContainsSingleChannel(string channelList)
        {
            if (ChannelListContainsMultipleChannels(channelList))
            {
                throw new PinMapException(string.Format(ErrorMessages.IncorrectNumberOfChannels, GetNumberOfChannelsInChannelList(channelList)));
            }
        }

        private static int GetNumberOfChannelsInChannelList(string channelList)
        {
            // Counts channels as commas plus one, e.g. "a,b,c" gives 3. Any string without a
            // comma, including an empty one, counts as 1.
            return channelList.Count(c => c == ',') + 1;
        }

        private static bool ChannelListContainsMultipleChannels(string channelList)
        {
            // A single comma anywhere makes the list multi-channel; no other separator is
            // recognized.
            return (channelList.IndexOf(',') != -1);
        }

        /// <inheritdoc/>
        public void GetNIHSDIOChannelMasks(string[] pins, out uint[] masks)
        {
            // The 2-D result has one row per HSDIO instrument and one column per site. This
            // overload requires exactly one row, so pins spread over 2 instruments throw with a
            // count of 2.
            pins = ValidateAndExpandPinNames(pins, nameof(pins), ValidPinTypes.AllPins);
            InternalGetNIHSDIOChannelMasks(pins, out uint[,] multiMasks);
            if (multiMasks.GetLength(0) != 1)
            {
                throw new PinMapException(string.Format(ErrorMessages.IncorrectNumberOfMasks, multiMasks.GetLength(0)));
            }

            // Copies the only row into a flat per-site array, keeping the column order.
            masks = new uint[multiMasks.GetLength(1)];
            for (int siteIndex = 0; siteIndex < multiMasks.GetLength(1); siteIndex++)
            {
                masks[siteIndex] = multiMasks[0, siteIndex];
            }
        }

        /// <inheritdoc/>
        public void GetNIHSDIOChannelMasks(string[] pins, out uint[,] masks)
        {
            pins = ValidateAndExpandPinNames(pins, nameof(pins), ValidPinTypes.AllPins);
            InternalGetNIHSDIOChannelMasks(pins, out masks);
        }

        /// <inheritdoc/>
        public void GetNIHSDIOChannelMasks(string[] pins, out uint[][] masks)
        {
            pins = ValidateAndExpandPinNames(pins, nameof(pins), ValidPinTypes.AllPins);
            InternalGetNIHSDIOChannelMasks(pins, out masks);
        }

        /// <summary>
        /// Rows follow the enumeration order of the returned instruments. Columns follow the order
        /// of SiteNumbers, while the lookup itself is keyed by site number and not by column
        /// position.
        /// </summary>
        private void InternalGetNIHSDIOChannelMasks(IList<string> pinNames, out uint[,] masks)
        {
            var masksByInstrumentAndSite = GetHSDIOInstrumentData(pinNames, out var instruments);

            // The column count comes from Sites.Count, while the loop below walks SiteNumbers, so
            // both must have the same length.
            masks = new uint[instruments.Count, Sites.Count];

            var instrumentIndex = 0;
            foreach (var instrument in instruments)
            {
                var siteIndex = 0;
                foreach (var site in SiteNumbers)
                {
                    // The dictionaries are indexed directly, so every returned instrument must
                    // have a mask entry for every site number; a missing key throws
                    // KeyNotFoundException.
                    masks[instrumentIndex, siteIndex] = masksByInstrumentAndSite[instrument][site];
                    siteIndex++;
                }

                instrumentIndex++;
            }
        }

        /// <summary>
        /// Builds the same instrument-by-site layout as the 2-D overload, but as a jagged array
        /// with one row per instrument.
        /// </summary>
        private void InternalGetNIHSDIOChannelMasks(IList<string> pinNames, out uint[][] masks)
        {
            var masksByInstrumentAndSite = GetHSDIOInstrumentData(pinNames, out var instruments);

            masks = new uint[instruments.Count][];

            var instrumentIndex = 0;
            foreach (var instrument in instruments)
            {
                masks[instrumentIndex] = new uint[Sites.Count];

                var siteIndex = 0;
                foreach (var site in SiteNumbers)
                {
                    masks[instrumentIndex][siteIndex] = masksByInstrumentAndSite[instrument][site];
                    siteIndex++;
                }

                instrumentIndex++;
            }
        }

        /// <inheritdoc/>
        public void GetChannelGroupAndChannelIndex(string[] pins, out int[] numberOfPinsPerChannelGroup, out int[,] channelGroupIndices, out int[,] channelIndices)
        {
            // Forwards with a null instrument type id to the overload that builds the pin query.
            GetChannelGroupAndChannelIndex(null, pins, out numberOfPinsPerChannelGroup, out channelGroupIndices, out channelIndices);
        }

        /// <inheritdoc/>
        public void GetChannelGroupAndChannelIndex(string[] pins, string pin, int siteNumber, out int channelGroupIndex, out int channelIndex)
        {
            // Forwards with a null instrument type id to the overload that picks one pin and one
            // site from the full index tables.
            GetChannelGroupAndChannelIndex(null, pins, pin, siteNumber, out channelGroupIndex, out channelIndex);
        }

        /// <inheritdoc/>
        public void GetChannelGroupAndChannelIndex(string instrumentTypeId, string[] pins, out int[] numberOfPinsPerChannelGroup, out int[,] channelGroupIndices, out int[,] channelIndices)
        {
            // Builds pin query data for the expanded pins and instrument type id, and lets it
            // produce the per-group counts and the two index tables.
            pins = ValidateAndExpandPinNames(pins, nameof(pins), ValidPinTypes.AllPins);
            var pinQueryData = PinQueryData.CreateForSpecificInstrumentTypePinQuery(this, instrumentTypeId, pins);
            pinQueryData.GetChannelGroupAndChannelIndex(out numberOfPinsPerChannelGroup, out channelGroupIndices, out channelIndices);
        }

        /// <inheritdoc/>
        public void GetChannelGroupAndChannelIndex(string instrumentTypeId, string[] pins, string pin, int siteNumber, out int channelGroupIndex, out int channelIndex)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin), ValidPinTypes.AllPins);
            // Positions are taken in the expanded pin list and in SiteNumbers. For example, pins
            // expanding to [A, B, C], pin B and SiteNumbers [0, 2] with siteNumber 2 give pinIndex
            // 1 and siteIndex 1.
            var pinIndex = Array.IndexOf(ValidateAndExpandPinNames(pins, nameof(pins), ValidPinTypes.AllPins), pin);
            var siteIndex = Array.IndexOf(SiteNumbers, siteNumber);
            // Both lookups finish before either check, but the pin check runs first, so a call
            // with both a bad pin and a bad site reports the pin.
            if (0 > pinIndex)
            {
                throw new PinMapArgumentException(string.Format(ErrorMessages.PinNotInLookupErrorMessage, pin), nameof(pin));
            }

            if (0 > siteIndex)
            {
                throw new PinMapArgumentException(string.Format(ErrorMessages.SiteNotInContextErrorMessage, siteNumber), nameof(siteNumber));
            }

            // The full tables are computed for the original pins argument, which is expanded again
            // inside, so the pin order matches pinIndex. Then one cell [pinIndex, siteIndex] is
            // read from each table.
            GetChannelGroupAndChannelIndex(instrumentTypeId, pins, out var _, out var channelGroupIndices, out var channelIndices);
            channelGroupIndex = channelGroupIndices[pinIndex, siteIndex];
            channelIndex = channelIndices[pinIndex, siteIndex];
        }

        /// <inheritdoc/>
        public void GetNI5530RFPortModuleNames(out string[] ni5530RFPortModuleNames, out string[] calibrationFilePaths)
        {
            // filter to get only switches in this context
            var switchModules = State.ChannelMap.TesterConfiguration.Multiplexers.Where(SwitchIsInThisContext);

            var moduleNames = new List<string>();
            var calibPaths = new List<string>();
            foreach (var module in switchModules)
            {
                // Matches the type id exactly. Each matching module adds one name and one
                // calibration path, so the two output arrays stay parallel.
                if (module.TypeId == "ni5530RFPortModule")
                {
                    moduleNames.Add(module.Name);
                    var instrument = module as NI5530RFPortModuleInstrument;
                    // A relative calibration file path is resolved before being returned; the
                    // instrument's stored value is not changed.
                    calibPaths.Add(ResolvePathIfRelative(instrument.CalibrationFilePath));
                }
            }
            ni5530RFPortModuleNames = moduleNames.ToArray();
            calibrationFilePaths = calibPaths.ToArray();
        }

        /// <inheritdoc/>
        public void SetNI5530RFPortModuleSession(string ni5530RFPortModuleName, ulong ni5530RFPortModuleSession, ulong calibrationSession)
        {
            // The as cast gives null when the named multiplexer is not an
            // NI5530RFPortModuleInstrument, and that case becomes an argument error.
            var ni5530RFPortModule = TesterConfiguration.GetMultiplexer(ni5530RFPortModuleName) as NI5530RFPortModuleInstrument;
            if (ni5530RFPortModule == null)
            {
                throw new PinMapArgumentException(string.Format(ErrorMessages.InvalidSwitchNameErrorMessage, ni5530RFPortModuleName), nameof(ni5530RFPortModuleName));
            }
            // Both the module session and its calibration session are stored together on the
            // instrument.
            ni5530RFPortModule.SetSessions(ni5530RFPortModuleSession, calibrationSession);
        }

        /// <inheritdoc/>
        public void GetNI5530RFPortModuleSessions(out ulong[] ni5530RFPortModuleSessions, out ulong[] calibrationSessions)
        {
            // Each session data entry supplies one element to each output array, so the module
            // session and calibration session arrays are parallel.
            var sessionData = GetSwitchSessions("ni5530RFPortModule").Cast<NI5530RFPortModuleInstrument.NI5530RFPortModuleSessionData>().ToList();
            ni5530RFPortModuleSessions = sessionData.Select(x => x.NI5530RFPortModuleSession).ToArray();
            calibrationSessions = sessionData.Select(x => x.CalibrationStorageSession).ToArray();
        }

        /// <inheritdoc/>
        public void GetNI5530RFPortModuleSessions(string pin, out IPinMapContext[] pinMapContexts, out ulong[] ni5530RFPortModuleSessions, out ulong[] calibrationSessions, out string[] ni5530RFChannel1, out string[] ni5530RFChannel2)
        {
            pin = ValidateAndExpandPinName(pin, nameof(pin), ValidPinTypes.AllPins);
            // Session data and routes are gathered for this pin, along with the pin map contexts,
            // and each output array below is built from them in enumeration order.
            GetSwitchSessions("ni5530RFPortModule", pin, out pinMapContexts, out var sessionData, out var routes);

            var newSessions = new List<NI5530RFPortModuleInstrument.NI5530RFPortModuleSessionData>();
            foreach (var session in sessionData)
            {
                // The explicit cast throws InvalidCastException if any entry is not NI5530 session
                // data.
                newSessions.Add((NI5530RFPortModuleInstrument.NI5530RFPortModuleSessionData)session);
            }
            ni5530RFPortModuleSessions = newSessions.Select(x => x.NI5530RFPortModuleSession).ToArray();
            calibrationSessions = newSessions.Select(x => x.CalibrationStorageSession).ToArray();
            // Both channel arrays are sized from the route count, and the i-th route fills the
            // i-th element of each.
            ni5530RFChannel1 = new string[routes.Count()];
            ni5530RFChannel2 = new string[routes.Count()];
            var index = 0;

            foreach (var route in routes)
            {
                // Out arguments can target array elements, so each route writes its two halves
                // directly into the output arrays.
                SplitNI5530Route(route, out ni5530RFChannel1[index], out ni5530RFChannel2[index]);
                index++;
            }
        }

        private static void SplitNI5530Route(string route, out string channel1, out string channel2)
        {
            // Only the whole route is trimmed, so " X : Y " gives "X " and " Y". A route with no
            // colon or with two colons throws.
            var channels = route.Trim().Split(':');
            if (channels.Length != 2)
            {
                throw new PinMapException(string.Format(ErrorMessages.NI5530RouteNotProperlyFormatted, route));
            }
            channel1 = channels[0];
            channel2 = channels[1];
        }

        /// <inheritdoc/>
        public void GetDAQmxAnalogOutputDataIndexesForSingleTaskWithSameDataForAllSites(string[] pinNames, int samplesPerPinArrayLength, string parameterName, out int[] channelPinIndexes)
        {
            // The data length is checked against the number of pinNames entries, where a pin group
            // counts as a single entry and not as its member pins.
            ValidatePerPinDataLength(samplesPerPinArrayLength, pinNames.Length, parameterName);

            GetTasksAndChannelListsForDAQmxAnalogOutput(pinNames, out var actualPinNames, out var tasks, out var channelLists);

            // This variant needs the pins to fit one task and throws with the task count
            // otherwise.
            ValidateAndGetSingleTaskAndChannelList(tasks, channelLists, out var task, out var channelList);
            // Each channel of the task gets the index of the pinNames entry that feeds it, or -1
            // when the channel is not in this query's channel list.
            GetChannelIndexesForSingleTaskWithSameDataForAllSites(task, channelList, actualPinNames, out channelPinIndexes);
        }

        /// <inheritdoc/>
        public void GetDAQmxAnalogOutputDataIndexesForMultipleTasksWithSameDataForAllSites(string[] pinNames, int samplesPerPinArrayLength, string parameterName, out int[,] perTaskChannelPinIndexes, out int[] numberOfChannelsPerTask)
        {
            ValidatePerPinDataLength(samplesPerPinArrayLength, pinNames.Length, parameterName);

            GetTasksAndChannelListsForDAQmxAnalogOutput(pinNames, out var actualPinNames, out var tasks, out var channelLists);

            // Rows are as wide as the task with the most channels. Max throws
            // InvalidOperationException if no task is returned.
            numberOfChannelsPerTask = tasks.Select(task => task.Channels.Count).ToArray();
            var maxChannels = numberOfChannelsPerTask.Max();
            perTaskChannelPinIndexes = new int[tasks.Length, maxChannels];

            for (var taskIndex = 0; taskIndex < tasks.Length; taskIndex++)
            {
                var task = tasks[taskIndex];
                var channelList = channelLists[taskIndex];
                GetChannelIndexesForSingleTaskWithSameDataForAllSites(task, channelList, actualPinNames, out var channelIndexes);
                // Each task's index row is copied into its row of the table, passing -1 as the
                // last argument, which is also the index for channels outside this query.
                CopyRowTo2DArray(perTaskChannelPinIndexes, taskIndex, channelIndexes, -1);
            }
        }

        /// <inheritdoc/>
        public void GetDAQmxAnalogOutputDataIndexesForSingleTaskWithDifferentDataForEachSite(string[] pinNames, int samplesPerSiteArrayLength, int samplesPerPinArrayLength, string parameterName, out int[] channelSiteIndexes, out int[] channelPinIndexes)
        {
            // Both the per-site data length and the per-pin data length are checked before any
            // task lookup.
            ValidatePerSitePerPinDataLength(samplesPerSiteArrayLength, parameterName);
            ValidatePerPinDataLength(samplesPerPinArrayLength, pinNames.Length, parameterName);

            // The pin query data is kept here because finding each channel's site index needs it.
            var pinQueryData = GetTasksAndChannelListsForDAQmxAnalogOutput(pinNames, out var actualPinNames, out var tasks, out var channelLists);

            ValidateAndGetSingleTaskAndChannelList(tasks, channelLists, out var task, out var channelList);
            // Each channel gets both a site index and a pin entry index from this single task.
            GetChannelIndexesForSingleTaskWithDifferentDataForEachSite(task, channelList, pinQueryData, actualPinNames, out channelSiteIndexes, out channelPinIndexes);
        }

        /// <inheritdoc/>
        public void GetDAQmxAnalogOutputDataIndexesForMultipleTasksWithDifferentDataForEachSite(string[] pinNames, int samplesPerSiteArrayLength, int samplesPerPinArrayLength, string parameterName, out int[,] perTaskChannelSiteIndexes, out int[,] perTaskChannelPinIndexes, out int[] numberOfChannelsPerTask)
        {
            ValidatePerSitePerPinDataLength(samplesPerSiteArrayLength, parameterName);
            ValidatePerPinDataLength(samplesPerPinArrayLength, pinNames.Length, parameterName);

            // Tasks, channel lists and actual pin names are produced as in the same-data variant;
            // the query data is kept for the per-site lookups.
            var pinQueryData = GetTasksAndChannelListsForDAQmxAnalogOutput(pinNames, out var actualPinNames, out var tasks, out var channelLists);

            numberOfChannelsPerTask = tasks.Select(task => task.Channels.Count).ToArray();
            var maxChannels = numberOfChannelsPerTask.Max();
            // Both tables share one width, the largest channel count across tasks, so each task
            // uses one row index in both.
            perTaskChannelSiteIndexes = new int[tasks.Length, maxChannels];
            perTaskChannelPinIndexes = new int[tasks.Length, maxChannels];

            for (var i = 0; i < tasks.Length; i++)
            {
                var task = tasks[i];
                var channelList = channelLists[i];
                // Site and pin indexes are computed per task and written into the same row of
                // their two tables.
                GetChannelIndexesForSingleTaskWithDifferentDataForEachSite(task, channelList, pinQueryData, actualPinNames, out var channelSiteIndexes, out var channelPinIndexes);
                CopyRowTo2DArray(perTaskChannelSiteIndexes, i, channelSiteIndexes, -1);
                CopyRowTo2DArray(perTaskChannelPinIndexes, i, channelPinIndexes, -1);
            }
        }

        /// <summary>
        /// Keeps the caller's grouping in actualPinNames but queries with a flattened list. For
        /// example, ["G1", "P3"] with G1 expanding to [P1, P2] gives [[P1, P2], [P3]] and a query
        /// over [P1, P2, P3].
        /// </summary>
        private DAQmxPinQueryData GetTasksAndChannelListsForDAQmxAnalogOutput(string[] pinNames, out string[][] actualPinNames, out NIDAQmxTask[] tasks, out string[] channelLists)
        {
            actualPinNames = ValidateAndExpandPinNamesForDAQmxAnalogOutput(pinNames, nameof(pinNames));

            var combinedPinNames = actualPinNames.SelectMany(pins => pins).ToList();
            var pinQueryData = DAQmxPinQueryData.Create(this, combinedPinNames);
            // The tasks and channel lists from the query are parallel arrays; callers index them
            // together.
            pinQueryData.GeneratePinMapTaskData(out tasks, out channelLists);
            return pinQueryData;
        }

        private string[][] ValidateAndExpandPinNamesForDAQmxAnalogOutput(string[] namesOfPinsAndPinGroups, string parameterName)
        {
            var pinQueryResults = new string[namesOfPinsAndPinGroups.Length][];

            if (namesOfPinsAndPinGroups == null)
            {
                throw new PinMapArgumentException(ErrorMessages.NullParameterErrorMessage, parameterName);
            }

            for (var i = 0; i < namesOfPinsAndPinGroups.Length; i++)
            {
                // Each entry expands on its own, so every entry keeps its own index, which becomes
                // the pin index given to channels later.
                pinQueryResults[i] = ValidateAndExpandPinNames(namesOfPinsAndPinGroups[i], parameterName, ValidPinTypes.AllPins);
            }

            // Every occurrence of a repeated pin is kept, so [[P1, P2], [P2]] lists "P2, P2" in
            // the message. This also catches a pin named both directly and through a group.
            var duplicatePinNames = pinQueryResults.
                SelectMany(names => names).
                GroupBy(name => name).
                Where(group => group.Count() > 1).
                SelectMany(name => name).
                ToList();

            if (duplicatePinNames.Count > 0)
            {
                var duplicateNames = string.Join(", ", duplicatePinNames);
                throw new PinMapArgumentException(string.Format(ErrorMessages.DuplicatePinNamesErrorMessage, duplicateNames), parameterName);
            }
            return pinQueryResults;
        }

        /// <summary>
        /// Tasks and channel lists are parallel, so the first channel list belongs to the only
        /// task.
        /// </summary>
        private static void ValidateAndGetSingleTaskAndChannelList(NIDAQmxTask[] tasks, string[] channelLists, out NIDAQmxTask task, out string channelList)
        {
            if (tasks.Length != 1)
            {
                throw new PinMapException(string.Format(ErrorMessages.IncorrectNumberOfTasks, tasks.Length));
            }

            task = tasks[0];
            channelList = channelLists[0];
        }

        private static void GetChannelIndexesForSingleTaskWithSameDataForAllSites(NIDAQmxTask task, string channelList, string[][] actualPinNames, out int[] channelPinIndexes)
        {
            // The result has one entry per task channel, in task.Channels order, whether or not
            // the channel belongs to this query.
            var channels = task.Channels.ToList();
            channelPinIndexes = new int[channels.Count];
            // The channel ids are taken from this task's channel list, which limits which task
            // channels count as part of this query.
            var channelsConnectedToPinsInThisPinQueryContext = ParseChannelsFromChannelList(channelList);

            for (var channelIndex = 0; channelIndex < channels.Count; channelIndex++)
            {
                var channel = channels[channelIndex];
                channelPinIndexes[channelIndex] = GetChannelIndexWithSameDataForAllSites(actualPinNames, channelsConnectedToPinsInThisPinQueryContext, channel);
            }
        }

        private void GetChannelIndexesForSingleTaskWithDifferentDataForEachSite(NIDAQmxTask task, string channelList, DAQmxPinQueryData pinQueryData, string[][] actualPinNames, out int[] channelSiteIndexes, out int[] channelPinIndexes)
        {
            var channelsConnectedToPinsInThisPinQueryContext = ParseChannelsFromChannelList(channelList);

            // Both arrays get one slot per task channel, so index i in either array describes the
            // same channel.
            channelSiteIndexes = new int[task.Channels.Count];
            channelPinIndexes = new int[task.Channels.Count];

            var channels = task.Channels.ToList();
            for (var channelIndex = 0; channelIndex < task.Channels.Count; channelIndex++)
            {
                var channel = channels[channelIndex];
                GetChannelIndexesWithDifferentDataForEachSite(channelsConnectedToPinsInThisPinQueryContext, channel, pinQueryData, actualPinNames, out var siteIndex, out var pinIndex);
                channelSiteIndexes[channelIndex] = siteIndex;
                channelPinIndexes[channelIndex] = pinIndex;
            }
        }

        /// <summary>
        /// Channels whose id is not in the parsed channel list get -1; otherwise the index comes
        /// from the pin connected to the channel within actualPinNames.
        /// </summary>
        private static int GetChannelIndexWithSameDataForAllSites(string[][] actualPinNames, string[] channelsConnectedToPinsInThisPinQueryContext, Channel channel)
        {
            var isChannelOnThisTask = channelsConnectedToPinsInThisPinQueryContext.Contains(channel.Id);
            var pinIndex = -1;
            if (isChannelOnThisTask)
            {
                pinIndex = GetIndexOfPinConnectedToChannel(channel, actualPinNames);
            }

            return pinIndex;
        }
    }
}
