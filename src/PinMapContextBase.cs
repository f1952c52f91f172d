using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Provides a logical view of the Pin Map.
    /// </summary>
    public partial class PinMapContext : IPinMapContext
    {
        #region Private Methods
        /// <summary>
        /// Checks if a relay is in the current context.
        /// </summary>
        /// <remarks>
        /// A relay is in context if it contains a site in the current context
        /// and if it fits in any relay name filters.
        /// </remarks>
        private bool RelayIsInThisContext(Relay relay)
        {
            // A relay has to meet both conditions. Sharing a site with this context is not enough
            // if its name has been filtered out of State.RelayNames.
            return relay.Sites.Intersect(Sites).Any() && State.RelayNames.Contains(relay.Name);
        }

        /// <summary>
        /// Checks if an instrument is in the current context.
        /// </summary>
        /// <remarks>
        /// An instrument is in context if any one of its channels are in context.
        /// </remarks>
        private bool InstrumentIsInThisContext(Instrument instrument)
        {
            return instrument.Channels.Any(ChannelIsInThisContext);
        }

        /// <summary>
        /// Checks if a channel group is in the current context.
        /// </summary>
        /// <remarks>
        /// A channel group is in context if any one of its channels are in context.
        /// </remarks>
        private bool ChannelGroupIsInThisContext(ChannelGroup group)
        {
            return group.Channels.Any(ChannelIsInThisContext);
        }

        /// <summary>
        /// Checks if a switch route is in the current context.
        /// </summary>
        /// <remarks>
        /// A switch route is in context if any one of its pins are in context.
        /// </remarks>
        private bool SwitchRouteIsInThisContext(MultiplexerRoute switchRoute)
        {
            // The context's pin set is rebuilt every time this is called, so checking a switch
            // with many routes costs one rebuild per route.
            return GetPinsInContext().Any(pin => pin.MultiplexerRoute == switchRoute);
        }

        /// <summary>
        /// Checks if a switch is in the current context.
        /// </summary>
        /// <remarks>
        /// A switch is in context if any one of its routes are in context.
        /// </remarks>
        private bool SwitchIsInThisContext(Multiplexer switchObj)
        {
            return switchObj.Routes.Any(SwitchRouteIsInThisContext);
        }

        /// <summary>
        /// Checks if a switch executive virtual device is in the current context.
        /// </summary>
        /// <remarks>
        /// A switch executive virtual device is in context if any one of its pins are in context.
        /// </remarks>
        private bool SwitchExecutiveVirtualDeviceIsInThisContext(SwitchExecutiveVirtualDevice switchExecutiveVirtualDevice)
        {
            return GetPinsInContext().Any(pin => pin.SwitchExecutiveVirtualDevice == switchExecutiveVirtualDevice);
        }

        /// <summary>
        /// Retrieves a collection of pins that are in the current context.
        /// </summary>
        private IEnumerable<Pin> GetPinsInContext()
        {
            // DUT pins are taken only from sites in this context. System pins are not tied to a
            // site, so they come from the Channel Map and are only filtered by PinIsInThisContext.
            IEnumerable<DUTPin> dutPinsInContext = Sites.SelectMany(site => site.DUTPins).Where(PinIsInThisContext);
            IEnumerable<Pin> systemPinsInContext = State.ChannelMap.State.SystemPins.Values.Where(PinIsInThisContext);
            // Union removes duplicates, so a pin that appears on more than one site in context is
            // returned only once.
            return dutPinsInContext.Union(systemPinsInContext);
        }

        /// <summary>
        /// Verifies that a given pin name exists and is in context.
        /// Throws an exception if it isn't.
        /// </summary>
        private void VerifyPinNameParameterIsInContext(string pinName, string parameterName, string? pinGroupName = null, bool requireNonEmptyPinName = true)
        {
            // Pins are checked against the context's filtered pin names. The method below checks
            // against every pin in the Channel Map instead.
            VerifyPinNameParameter(pinName, parameterName, State.PinNames, pinGroupName, requireNonEmptyPinName);
        }

        /// <summary>
        /// Verifies that a given pin name exists in the Channel Map.
        /// Throws an exception if it does not.
        /// </summary>
        private void VerifyPinNameParameterIsInChannelMap(string pinName, string parameterName, string? pinGroupName = null, bool requireNonEmptyPinName = true)
        {
            VerifyPinNameParameter(pinName, parameterName, State.ChannelMap.PinNames, pinGroupName, requireNonEmptyPinName);
        }

        /// <summary>
        /// Verifies that a given pin name exists and is in context.
        /// Throws an exception if it does not.
        /// </summary>
        private void VerifyPinNameParameter(string pinName, string parameterName, IList<string> validPinNames, string? pinGroupName, bool requireNonEmptyPinName)
        {
            if (!validPinNames.Contains(pinName))
            {
                // The group suffix is only added when the pin came from a pin group, so the
                // message names both the pin and the group it was expanded from. When pinGroupName
                // is non-null, pinNameString is never null or empty even if pinName is, so the
                // not-exists or not-in-context message is used instead.
                var pinNameString = pinGroupName is not null ? $"{pinName} {string.Format(Properties.ErrorMessages.FromPinGroup, pinGroupName)}" : pinName;
                if (pinNameString is null)
                {
                    throw new PinMapArgumentException(Properties.ErrorMessages.NullPinNameNotValidErrorMessage, parameterName);
                }
                else if (pinNameString.Length == 0)
                {
                    // An empty name is only accepted when the caller allows it. In that case the
                    // method returns without throwing, and the empty name stays in the expanded
                    // result.
                    if (!requireNonEmptyPinName)
                    {
                        return;
                    }

                    throw new PinMapArgumentException(Properties.ErrorMessages.EmptyPinNameNotValidErrorMessage, parameterName);
                }
                else if (!State.ChannelMap.PinNames.Contains(pinName))
                {
                    throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.PinDoesNotExistErrorMessage, pinNameString), parameterName);
                }
                else
                {
                    throw new PinMapArgumentException(string.Format(State.ErrorMessageInformation.PinNameNotInContextErrorMessage, pinNameString), parameterName);
                }
            }
        }

        /// <summary>
        /// Verifies that a given relay name exists and is in context.
        /// Throws an exception if it isn't.
        /// </summary>
        private void VerifyRelayNameParameterIsInContext(string relayName, string parameterName, string? relayGroupName = null)
        {
            if (!State.RelayNames.Contains(relayName))
            {
                var relayNameString = relayGroupName is not null ? $"{relayName} {string.Format(Properties.ErrorMessages.FromRelayGroup, relayGroupName)}" : relayName;
                if (relayNameString is null)
                {
                    throw new PinMapArgumentException(Properties.ErrorMessages.NullRelayNameNotValidErrorMessage, parameterName);
                }
                else
                {
                    if (relayNameString.Length == 0)
                    {
                        throw new PinMapArgumentException(Properties.ErrorMessages.EmptyRelayNameNotValidErrorMessage, parameterName);
                    }
                    else if (!State.ChannelMap.RelayNames.Contains(relayName))
                    {
                        throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.RelayDoesNotExistErrorMessage, relayNameString), parameterName);
                    }
                    else
                    {
                        throw new PinMapArgumentException(string.Format(State.ErrorMessageInformation.RelayNameNotInContextErrorMessage, relayNameString), parameterName);
                    }
                }
            }
        }

        /// <summary>
        /// Checks if instrumentTypeId is valid.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "Public API validates parameters.")]
        private static void ValidateCustomInstrumentTypeId(string instrumentTypeId)
        {
            ValidateInstrumentTypeId(instrumentTypeId);
            // The check is case-insensitive and uses the invariant culture, so "NI", "Ni" and "ni"
            // prefixes are all rejected. The base validation runs first, so ToLowerInvariant never
            // sees a null value.
            if (instrumentTypeId.ToLowerInvariant().StartsWith("ni"))
                throw new PinMapException(string.Format(Properties.ErrorMessages.ReservedInstrumentTypeIdErrorMessage, instrumentTypeId));
        }

        /// <summary>
        /// Checks if instrumentTypeId is valid.
        /// </summary>
        private static void ValidateInstrumentTypeId(string instrumentTypeId)
        {
            if (instrumentTypeId is null)
            {
                throw new PinMapArgumentException(Properties.ErrorMessages.NullParameterErrorMessage, nameof(instrumentTypeId));
            }

            if (instrumentTypeId.Length == 0)
            {
                throw new PinMapArgumentException(Properties.ErrorMessages.EmptyInstrumentTypeIdErrorMessage, nameof(instrumentTypeId));
            }
        }

        /// <summary>
        /// Ensures that the supplied arguments contains a valid pin.
        /// </summary>
        private string ValidateAndExpandPinName(string pinName, string parameterName, ValidPinTypes validPinTypes = ValidPinTypes.AllPins, bool requireNonEmptyPinName = true)
        {
            var expandedPins = ValidateAndExpandPinNames(new string[] { pinName }, parameterName, validPinTypes, requireNonEmptyPinName);
            // A single name can expand to many pins when it refers to a pin group. Callers that
            // need exactly one pin get an exception that reports how many pins were found. An
            // empty name that is allowed through also comes back as one entry.
            if (expandedPins.Length != 1)
            {
                throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.ExpectedASinglePin, pinName, expandedPins.Length.ToString(CultureInfo.InvariantCulture)), parameterName);
            }
            return expandedPins[0];
        }

        /// <summary>
        /// Ensures that the supplied arguments contains a valid pin and returns the corresponding
        /// Pin Map Framework pin names.
        /// </summary>
        private string[] ValidateAndExpandPinNames(string pinName, string parameterNameForError, ValidPinTypes validPinTypes = ValidPinTypes.AllPins, bool requireNonEmptyPinName = true)
        {
            return ValidateAndExpandPinNames(new string[] { pinName }, parameterNameForError, validPinTypes, requireNonEmptyPinName);
        }

        /// <summary>
        /// Ensures that the supplied arguments contains a valid list of pins and returns the corresponding
        /// Pin Map Framework pin names.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "This private method is intended to throw ArgumentNullException on parameterNames")]
        private string[] ValidateAndExpandPinNames(string[]? pinNames, string parameterNameForError, ValidPinTypes validPinTypes = ValidPinTypes.AllPins, bool requireNonEmptyPinName = true)
        {
            if (pinNames is null)
            {
                throw new PinMapArgumentException(Properties.ErrorMessages.NullParameterErrorMessage, parameterNameForError);
            }
            // Every expanded name is verified through the callback, and the pin group name is
            // passed along so error messages can say which group the pin came from.
            var expandedPinNames = State.ChannelMap.PinDefinitions.PinGroups.ExpandPinReferences(pinNames, (pinName, pinGroupName) => VerifyPinNameParameterIsInContext(pinName, parameterNameForError, pinGroupName, requireNonEmptyPinName)).ToArray();
            // The DUT versus system classification only runs when a restriction was asked for.
            // Under AllPins, a mix of DUT and system pins is returned without being checked.
            if (validPinTypes != ValidPinTypes.AllPins)
            {
                ClassifyPins(expandedPinNames, out List<string> validDUTPinNames, out List<string> validSystemPinNames);
                if (validPinTypes == ValidPinTypes.SystemPinsOnly)
                {
                    if (validDUTPinNames.Count != 0)
                    {
                        throw new PinMapException(string.Format(Properties.ErrorMessages.DUTPinsNotAllowed, string.Join(", ", validDUTPinNames)));
                    }
                }
                else if (validPinTypes == ValidPinTypes.DUTPinsOnly)
                {
                    if (validSystemPinNames.Count != 0)
                    {
                        throw new PinMapException(string.Format(Properties.ErrorMessages.SystemPinsNotAllowed, string.Join(", ", validSystemPinNames)));
                    }
                }
            }
            return expandedPinNames;
        }

        /// <summary>
        /// Ensures that the supplied arguments contains a valid relay and returns the corresponding
        /// Pin Map Framework relay names.
        /// </summary>
        private string[] ValidateAndExpandRelayNames(string relayName, string parameterNameForError, ValidRelayTypes validRelayTypes = ValidRelayTypes.AllRelays)
        {
            return ValidateAndExpandRelayNames(new string[] { relayName }, parameterNameForError, validRelayTypes);
        }

        /// <summary>
        /// Ensures that the supplied arguments contains a valid list of relays and returns the corresponding
        /// Pin Map Framework relay names.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "This private method is intended to throw ArgumentNullException on parameterNames")]
        private string[] ValidateAndExpandRelayNames(string[]? relayNames, string parameterNameForError, ValidRelayTypes validRelayTypes = ValidRelayTypes.AllRelays)
        {
            if (relayNames is null)
            {
                throw new PinMapArgumentException(Properties.ErrorMessages.NullParameterErrorMessage, parameterNameForError);
            }

            // Relay groups are expanded the same way. Each member is checked for being in context,
            // with the group name passed for error messages.
            var expandedRelayNames = State.ChannelMap.RelayDefinitions.RelayGroups.ExpandRelayReferences(relayNames, (relayName, relayGroupName) => VerifyRelayNameParameterIsInContext(relayName, parameterNameForError, relayGroupName)).ToArray();
            if (validRelayTypes != ValidRelayTypes.AllRelays)
            {
                ClassifyRelays(expandedRelayNames, out List<string> validSiteRelayNames, out List<string> validSystemRelayNames);
                if (validRelayTypes == ValidRelayTypes.SystemRelaysOnly)
                {
                    if (validSiteRelayNames.Count != 0)
                    {
                        throw new PinMapException(string.Format(Properties.ErrorMessages.SiteRelaysNotAllowed, string.Join(", ", validSiteRelayNames)));
                    }
                }
                else if (validRelayTypes == ValidRelayTypes.SiteRelaysOnly)
                {
                    if (validSystemRelayNames.Count != 0)
                    {
                        throw new PinMapException(string.Format(Properties.ErrorMessages.SystemRelaysNotAllowed, string.Join(", ", validSystemRelayNames)));
                    }
                }
            }

            return expandedRelayNames;
        }

        /// <summary>
        /// Generates <see cref="NISwitchRelayAction" /> for given relay state.
        /// </summary>
        /// <param name="relayState">Specifies the state of the relay.</param>
        /// <returns><see cref="NISwitchRelayAction" /> for the provided state of the relay.</returns>
        private static NISwitchRelayAction RelayStateToSwitchRelayAction(RelayState relayState)
        {
            // Every state other than Open maps to Close, including any RelayState value added
            // later.
            return relayState switch
            {
                RelayState.Open => NISwitchRelayAction.Open,
                _ => NISwitchRelayAction.Close,
            };
        }

        /// <summary>
        /// Gets the relay driver session for the given relays..
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "Public API validates parameters.")]
        private void GetRelayDriverSessionsFromRelays(string[] relayNames, NISwitchRelayAction[] switchRelayActions, out ulong[] sessionsForRelaysInOpenState, out string[] niSwitchRelayNamesForRelaysInOpenState, out ulong[] sessionsForRelaysInClosedState, out string[] niSwitchRelayNamesForRelaysInClosedState)
        {
            // Open and closed relays are sorted into separate lists before sessions are looked up,
            // so each list gets its own session and NI-Switch name arrays. The two output arrays
            // for each state are index-aligned with each other.
            ValidateExpandAndUniquifyRelayNames(relayNames, switchRelayActions, out string[] openRelayNames, out string[] closedRelayNames);
            GetNIRelayDriverSessions(openRelayNames, out sessionsForRelaysInOpenState, out niSwitchRelayNamesForRelaysInOpenState);
            GetNIRelayDriverSessions(closedRelayNames, out sessionsForRelaysInClosedState, out niSwitchRelayNamesForRelaysInClosedState);
        }

        /// <summary>
        /// Takes an array of relay names, expands any that are relay group references, and separates them
        /// into two lists of relay names.
        /// </summary>
        /// <remarks>
        /// With the given constraint that all specified relays are letter 'K', the net effect of using the NI-Switch IVI-dance
        /// APIs is that the last specification for a path wins. For concurrent specifiation using the same IVI-dance API, the
        /// first specification for a path wins, but this doesn't provide any value. As such, we've implemented the last
        /// specification wins approach in Pin Map by creating two lists of relays: one list of the relays chosen for closure (closedRelayNames)
        /// and one list of the relays chosen to be left open (openRelayNames). In this way, the NI-Switch IVI-dance APIs
        /// (niSwitch_RelayOpen and niSwitch_RelayClose) can be called one time per each.
        /// </remarks>
        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "Public API validates parameters.")]
        private void ValidateExpandAndUniquifyRelayNames(string[] relayNames, NISwitchRelayAction[] switchRelayActions, out string[] openRelayNames, out string[] closedRelayNames)
        {
            if (relayNames is null)
            {
                throw new PinMapArgumentException(Properties.ErrorMessages.NullParameterErrorMessage, nameof(relayNames));
            }

            if (switchRelayActions is null)
            {
                throw new PinMapArgumentException(Properties.ErrorMessages.NullParameterErrorMessage, nameof(switchRelayActions));
            }

            if (relayNames.Length != switchRelayActions.Length)
            {
                throw new PinMapArgumentException(
                    string.Format(Properties.ErrorMessages.IncompatibleArrayLengthsMessage,
                        nameof(relayNames),
                        nameof(switchRelayActions)),
                        nameof(relayNames));
            }

            // Each entry in relayNames may be a relay group, so this walks the groups one at a
            // time and uses relayIndex to pair every expanded channel with the action given for
            // that entry. For example, with relayNames {"G", "K1"} and actions {Close, Open},
            // where group G expands to K1 and K2, K1 ends up open and K2 closed.
            var relayIndex = 0;
            var openRelays = new HashSet<string>();
            var closedRelays = new HashSet<string>();
            foreach (var relayNameOrGroupName in relayNames)
            {
                var channels = ValidateAndExpandRelayNames(relayNameOrGroupName, nameof(relayNames), ValidRelayTypes.AllRelays);
                var switchRelayAction = switchRelayActions[relayIndex];

                foreach (var channel in channels)
                {
                    if (switchRelayAction == NISwitchRelayAction.Open)
                    {
                        // A relay moves between the two sets so that it sits in exactly one of
                        // them and the latest action named for it decides which. If the relay is
                        // already in the open set, Add returns false and the closed set is left
                        // alone, because the relay cannot be in both.
                        if (openRelays.Add(channel))
                        {
                            closedRelays.Remove(channel);
                        }
                    }
                    else
                    {
                        // This mirrors the open branch: closing a relay removes it from the open
                        // set, so a later Close overrides an earlier Open for the same relay.
                        if (closedRelays.Add(channel))
                        {
                            openRelays.Remove(channel);
                        }
                    }
                }
                relayIndex++;
            }
            // The two arrays never share a name, so the open and close calls made from them never
            // act on the same relay. Using HashSet also drops duplicates, and the order of the
            // output is not tied to the order of the input.
            openRelayNames = openRelays.ToArray();
            closedRelayNames = closedRelays.ToArray();
        }

        /// <summary>
        /// Calls into the backing store to retrieve the session data
        /// for a given pin, instrument type ID pair.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "Public API validates parameters.")]
        private void InternalGetSessionData(string instrumentTypeId, string[] pinNames, out object[] sessionData, out string[] channelGroupIds, out string[] channelLists)
        {
            var pinQueryData = PinQueryData.CreateForSpecificInstrumentTypePinQuery(this, instrumentTypeId, pinNames);
            // Session data, channel group IDs and channel lists come back as parallel arrays in
            // the same order.
            pinQueryData.GenerateSessionData(instrumentTypeId, out sessionData, out channelGroupIds, out channelLists);
        }

        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "Public API validates parameters.")]
        private void InternalGetDeembeddingData(string instrumentTypeId, string pin, out string deembeddingFilePath, out int deembeddingOrientation)
        {
            // Callers of this overload expect exactly one session entry for the pin. Any other
            // count throws instead of picking one.
            InternalGetDeembeddingData(instrumentTypeId, pin, out string[] deembeddingFilePaths, out int[] deembeddingOrientations);

            if (deembeddingOrientations.Length != 1)
            {
                throw new PinMapException(string.Format(Properties.ErrorMessages.IncorrectNumberOfSessions, deembeddingOrientations.Length));
            }

            deembeddingFilePath = deembeddingFilePaths[0];
            deembeddingOrientation = deembeddingOrientations[0];
        }

        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "Public API validates parameters.")]
        private void InternalGetDeembeddingData(string instrumentTypeId, string pin, out string[] deembeddingFilePaths, out int[] deembeddingOrientations)
        {
            InternalGetDeembeddingData(instrumentTypeId, new string[] { pin }, out string[][] deembeddingFilePathLists, out int[][] deembeddingOrientationLists);

            deembeddingFilePaths = new string[deembeddingFilePathLists.Length];
            deembeddingOrientations = new int[deembeddingOrientationLists.Length];

            for (int i = 0; i < deembeddingFilePathLists.Length; i++)
            {
                // Each session entry may hold at most one channel for the single pin being
                // queried, and more than one is an error. Only the first path and orientation of
                // each entry are copied out.
                if (deembeddingFilePathLists[i].Length > 1)
                {
                    throw new PinMapException(string.Format(Properties.ErrorMessages.IncorrectNumberOfChannels, deembeddingFilePathLists[i].Length));
                }
                deembeddingFilePaths[i] = deembeddingFilePathLists[i][0];
                deembeddingOrientations[i] = deembeddingOrientationLists[i][0];
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "Public API validates parameters.")]
        private void InternalGetDeembeddingData(string instrumentTypeId, string[] pinNames, out string[][] deembeddingFilePathLists, out int[][] deembeddingOrientationLists)
        {
            // The query is built from the pins alone. The instrument type ID only takes effect
            // when the data is generated.
            var pinQueryData = PinQueryData.CreateForDeembeddingData(this, pinNames);
            pinQueryData.GenerateDeembeddingData(instrumentTypeId, this, out deembeddingFilePathLists, out deembeddingOrientationLists);
        }

        /// <summary>
        /// Calls into the backing store to retrieve the session data
        /// for a given relay, instrument type ID pair.
        /// </summary>
        private void InternalGetSessionDataForRelayDriverModule(string[] relayNames, out object[] sessionData, out string[] niSwitchRelayNames)
        {
            var relayQueryData = RelayQueryData.CreateForSessionQuery(this, relayNames);
            relayQueryData.GenerateSessionData(out sessionData, out niSwitchRelayNames);
        }

        /// <summary>
        /// Returns the name of every instrument in the site being tested
        /// that has a compatable channel group to the given instrument type Id.
        /// </summary>
        /// <remarks>
        /// If the Channel is not in the PinMapContext, it is skipped over.
        /// If the ChannelGroup does not have support for the given TypeId, it is skipped over.
        /// </remarks>
        private string[] InternalGetAllInstrumentNames(string channelGroupTypeId)
        {
            // Channel groups are skipped when their support for this type ID was only added for a
            // custom model-based instrument. That keeps those groups out of the instrument list
            // for the type they were given. An instrument with several matching groups appears
            // once per group.
            return TesterConfiguration.GetChannelGroups(channelGroupTypeId)
                          .Where((channelGroup) => ChannelGroupIsInThisContext(channelGroup) && !channelGroup.SupportForTypeIdWasAddedForCustomModelBasedInstrument(channelGroupTypeId))
                          .Select((channelGroup) => channelGroup.Instrument.Name)
                          .ToArray();
        }

        /// <summary>
        /// Returns the name, ChannelGroupId, and ChannelList of every instrument
        /// in the site being tested that has a compatable channel group to the given
        /// instrument type Id.
        /// </summary>
        /// <remarks>
        /// If the Channel is not in the PinMapContext, it is skipped over.
        /// If the ChannelGroup does not have support for the given TypeId, it is skipped over.
        /// The channel group's instrument is compared against the provided userFilter.
        /// If the instrument does not pass, it is not returned.
        /// </remarks>
        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "Public API validates parameters.")]
        private void InternalGetAllInstrumentDefinitions(string channelGroupTypeId, out string[] instrumentNames, out string[] channelGroupIds, out string[] channelLists, Func<Instrument, bool>? instrumentSatisfiesInclusionCriteria = null)
        {
            var allChannelGroupData = new List<ChannelGroupInformation>();
            var channelGroups = TesterConfiguration.GetChannelGroups(channelGroupTypeId);
            foreach (var channelGroup in channelGroups)
            {
                // The filters run in this order: context, then the custom model-based exclusion,
                // then the optional caller predicate. When the predicate is null, every instrument
                // passes.
                if (ChannelGroupIsInThisContext(channelGroup) && !channelGroup.SupportForTypeIdWasAddedForCustomModelBasedInstrument(channelGroupTypeId))
                {
                    if (instrumentSatisfiesInclusionCriteria is null || instrumentSatisfiesInclusionCriteria(channelGroup.Instrument))
                    {
                        var channelGroupInfo = new ChannelGroupInformation(channelGroup.Instrument.Name, channelGroup);
                        // Only the channels in context go into the channel list. A group is in
                        // context when at least one of its channels is, so each added group
                        // contributes at least one channel.
                        foreach (var channel in channelGroup.Channels)
                        {
                            if (ChannelIsInThisContext(channel))
                            {
                                channelGroupInfo.ChannelIds.Add(channel.Id);
                            }
                        }
                        allChannelGroupData.Add(channelGroupInfo);
                    }
                }
            }

            // The three outputs are built from the same list in the same order, so index i refers
            // to the same channel group in each array.
            instrumentNames = allChannelGroupData.Select((x) => x.InstrumentName).ToArray();
            channelGroupIds = allChannelGroupData.Select((x) => x.ChannelGroup.Id).ToArray();
            channelLists = allChannelGroupData.Select((x) => ChannelMap.CreateChannelListString(x.ChannelIds)).ToArray();
        }

        /// <summary>
        /// Sets the Driver Session data that corresponds to a specific
        /// pin for a specific Channel Group, however the <see cref="PinMapException"/> to
        /// throw is custom defined based on the given <paramref name="channelGroupMissingExceptionProvider"/> and <paramref name="channelGroupNotInContextExceptionProvider"/>
        /// delegates.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "Public API validates parameters.")]
        private void InternalSetSessionDataWithErrorProvider(string instrumentTypeId, string instrumentName, string channelGroupId, object sessionData, Func<string, string, PinMapArgumentException> channelGroupMissingExceptionProvider, Func<string, string, PinMapArgumentException> channelGroupNotInContextExceptionProvider, AlarmInfo? alarmInfo = null)
        {
            var instrument = TesterConfiguration.GetInstrument(instrumentName);
            if (instrument is null)
            {
                throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.InvalidInstrumentNameErrorMessage, instrumentName), nameof(instrumentName));
            }

            // The instrument-level check comes before the group lookup, so an unsupported type is
            // reported before a missing channel group.
            if (!instrument.SupportsInstrumentType(instrumentTypeId))
            {
                throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.InvalidInstrumentTypeErrorMessage, instrumentName, instrumentTypeId), nameof(instrumentName));
            }

            var channelGroup = instrument.GetChannelGroup(channelGroupId);
            if (channelGroup is null)
            {
                throw channelGroupMissingExceptionProvider(instrumentName, channelGroupId);
            }

            // A group that supports the custom model-based type ID is accepted for any type ID.
            if (!channelGroup.SupportsTypeId(instrumentTypeId) && !channelGroup.SupportsTypeId("niCustomModelBasedInstrument"))
            {
                throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.InvalidInstrumentTypeErrorMessage, instrumentName, instrumentTypeId), nameof(instrumentName));
            }

            if (!ChannelGroupIsInThisContext(channelGroup))
            {
                throw channelGroupNotInContextExceptionProvider(instrumentName, channelGroupId);
            }

            // The environment is checked first, then the session is stored, then the alarm cache
            // is cleared. The cache is cleared so the next alarm query rebuilds its list with this
            // session's alarm info. If the environment check throws, no session is stored.
            RecordWhetherSessionsWereCreatedInCodeModuleInLabViewDevelopmentSystem(instrumentTypeId);
            channelGroup.SetDriverSession(instrumentTypeId, sessionData, alarmInfo);
            State.ChannelMap.ClearCachedAlarmInformation();
        }

        /// <summary>
        /// Get and enforce that sessions created with the specified type ID all be created in the same environment: code module in LabVIEW vs. not.
        /// </summary>
        private void RecordWhetherSessionsWereCreatedInCodeModuleInLabViewDevelopmentSystem(string instrumentTypeId)
        {
            // The first session stored for a type ID records whether it was created in a code
            // module running in the LabVIEW development system. Every later session for that type
            // ID has to match that first value, or an exception is thrown.
            if (State.ChannelMap.SessionsCreatedInCodeModuleExecutingInLabViewDevelopmentSystem.TryGetValue(instrumentTypeId, out var recordedWhetherSessionsWereCreatedInCodeModuleInLabViewDevelopmentSystem))
            {
                if (recordedWhetherSessionsWereCreatedInCodeModuleInLabViewDevelopmentSystem != State.ExecutingCodeModuleInLabViewDevelopmentSystem)
                {
                    throw new PinMapException(string.Format(Properties.ErrorMessages.SessionsForInstrumentsNotAllCreatedInSameEnvironment, instrumentTypeId));
                }
            }
            else
            {
                State.ChannelMap.SessionsCreatedInCodeModuleExecutingInLabViewDevelopmentSystem[instrumentTypeId] = State.ExecutingCodeModuleInLabViewDevelopmentSystem;
            }
        }

        /// <summary>
        /// Returns an array of handles corresponding to the specified instrument type id.
        /// If multiple non-unique instruments exist for an instrument type than
        /// all of those handles are returned.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "This method validates input parameters")]
        private ulong[] InternalGetAllSessionData(string channelGroupTypeId)
        {
            InternalGetAllSessionData(channelGroupTypeId, out var data, out _, out _);
            // The cast assumes every stored session object for this type ID is a boxed ulong. Any
            // other type makes the cast throw.
            return data.Cast<ulong>().ToArray();
        }

        /// <summary>
        /// Returns the session data, channel group ids, and channel list of every
        /// instrument in the site being tested that has a compatable channel group
        /// to the given instrument type Id and has session data stored.
        /// </summary>
        /// <remarks>
        /// If the Channel is not in the PinMapContext, it is skipped over.
        /// If the instrument does not have session data stored, it is skipped.
        /// </remarks>
        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "This method validates input parameters")]
        private void InternalGetAllSessionData(string channelGroupTypeId, out object[] sessionData, out string[] channelGroupIds, out string[] channelLists)
        {
            var allChannelGroupData = new List<ChannelGroupInformation>();
            var channelGroups = State.ChannelMap.TesterConfiguration.GetChannelGroups(channelGroupTypeId);
            foreach (var channelGroup in channelGroups)
            {
                // Groups with no stored session are left out, so the arrays only cover groups that
                // already have one.
                if (channelGroup.GetDriverSession(channelGroupTypeId) is not null)
                {
                    if (ChannelGroupIsInThisContext(channelGroup))
                    {
                        var channelGroupInformation = new ChannelGroupInformation(channelGroup.Instrument.Name, channelGroup);
                        foreach (var channel in channelGroup.Channels)
                        {
                            if (ChannelIsInThisContext(channel))
                            {
                                channelGroupInformation.ChannelIds.Add(channel.Id);
                            }
                        }
                        allChannelGroupData.Add(channelGroupInformation);
                    }
                }
            }
            // The session is read again here rather than kept from the filter step. The three
            // outputs stay index-aligned.
            sessionData = allChannelGroupData.Select((x) => x.ChannelGroup.GetDriverSession(channelGroupTypeId)).ToArray();
            channelGroupIds = allChannelGroupData.Select((x) => x.ChannelGroup.Id).ToArray();
            channelLists = allChannelGroupData.Select((x) => ChannelMap.CreateChannelListString(x.ChannelIds)).ToArray();
        }

        /// <summary>
        /// Helper function that returns the <see cref="Channel"/> associated with this
        /// <see cref="ChannelGroup"/> and <paramref name="channelId"/> if it exists.
        /// </summary>
        private static Channel? FindMatchingChannelIfAny(ChannelGroup channelGroup, string channelId)
        {
            return channelGroup.Channels.FirstOrDefault((channel) => channel.Id == channelId);
        }

        /// <summary>
        /// Helper function that returns all of the <see cref="Pin"/>s associated
        /// with this <see cref="ChannelGroup"/> and <paramref name="channelId"/>.
        /// </summary>
        private static IEnumerable<Pin> FindPinsConnectedToChannel(ChannelGroup channelGroup, string channelId)
        {
            var channel = FindMatchingChannelIfAny(channelGroup, channelId);
            return channel is not null ? channel.Pins : Enumerable.Empty<Pin>();
        }

        /// <summary>
        /// Returns an array of alarm session information corresponding to the
        /// specified instrument type id.
        /// If multiple non-unique instruments exist for an instrument type
        /// than all of those handles are returned.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062", Justification = "This method validates input parameters")]
        private IList<IAlarmSessionInformation> InternalGetAllRegisteredAlarms(string channelGroupTypeId)
        {
            // The cache key is the site numbers only, not the type ID. Storing a session clears
            // this cache.
            if (State.ChannelMap.TryGetCachedAlarmSessionInformation(SiteNumbers, out var allCachedAlarmSessionInformation))
            {
                return allCachedAlarmSessionInformation;
            }

            var recordedWhetherSessionsWereCreatedInCodeModuleInLabViewDevelopmentSystem = SessionsWereCreatedInCodeModuleExecutingInLabViewDevelopmentSystem(channelGroupTypeId);

            var instrumentsWithAlarmSessions = GetInstrumentsWithAlarmSessionsConnectedToSitesInContext(channelGroupTypeId);
            var allAlarmSessionInformation = new List<IAlarmSessionInformation>();
            foreach (var instrumentWithAlarmSession in instrumentsWithAlarmSessions)
            {
                var alarmInfo = instrumentWithAlarmSession.ChannelGroup.GetRegisteredAlarmInfo(channelGroupTypeId);

                var channelList = ChannelMap.CreateChannelListString(instrumentWithAlarmSession.ChannelIds);
                var pinSitePairs = CreatePinSitePairs(instrumentWithAlarmSession);
                var alarmSessionInformation = new AlarmSessionInformation(alarmInfo.AlarmNames, alarmInfo.Session, channelList, pinSitePairs, recordedWhetherSessionsWereCreatedInCodeModuleInLabViewDevelopmentSystem);
                allAlarmSessionInformation.Add(alarmSessionInformation);
            }
            State.ChannelMap.CacheAlarmSessionInformation(SiteNumbers, allAlarmSessionInformation);
            return allAlarmSessionInformation;
        }

        private static PinSitePairsByChannel CreatePinSitePairs(ChannelGroupInformation channelGroupInformation)
        {
            IPinSitePair CreatePinSitePair(Pin pin)
            {
                return new PinSitePair(pin);
            }

            var channelGroup = channelGroupInformation.ChannelGroup;
            var channelIds = channelGroupInformation.ChannelIds;
            // Pin-site lists are stored by channel index, so position i matches the i-th channel
            // in the channel list string built from the same ChannelIds.
            var pinSitePairsByChannel = new PinSitePairsByChannel(channelIds.Count);
            for (var channelIndex = 0; channelIndex < channelIds.Count; ++channelIndex)
            {
                var channelId = channelIds[channelIndex];
                // A channel ID with no matching channel in the group gives an empty list instead
                // of throwing.
                List<IPinSitePair> pinSitePairsForChannel = FindPinsConnectedToChannel(channelGroup, channelId).Select(CreatePinSitePair).ToList();
                pinSitePairsByChannel.SetPinSitePairsForChannel(channelIndex, pinSitePairsForChannel);
            }
            return pinSitePairsByChannel;
        }

        private List<ChannelGroupInformation> GetInstrumentsWithAlarmSessionsConnectedToSitesInContext(string channelGroupTypeId)
        {
            var instrumentsWithAlarmSessions = new List<ChannelGroupInformation>();
            var channelGroups = State.ChannelMap.TesterConfiguration.GetChannelGroups(channelGroupTypeId);
            foreach (var channelGroup in channelGroups)
            {
                var registeredAlarmInfo = channelGroup.GetRegisteredAlarmInfo(channelGroupTypeId);
                if (registeredAlarmInfo is not null)
                {
                    var channelGroupInfo = new ChannelGroupInformation(channelGroup.Instrument.Name, channelGroup);
                    foreach (var channel in channelGroup.Channels)
                    {
                        // Alarm channels are chosen by whether their pins connect to a site in
                        // context. This is a different test from the channel-in-context test used
                        // for sessions.
                        if (AnyChannelPinsAreConnectedToSiteInContext(channel))
                        {
                            channelGroupInfo.ChannelIds.Add(channel.Id);
                        }
                    }
                    // Groups with registered alarms but no channel tied to a site in context are
                    // left out entirely.
                    if (channelGroupInfo.ChannelIds.Any())
                    {
                        instrumentsWithAlarmSessions.Add(channelGroupInfo);
                    }
                }
            }
            return instrumentsWithAlarmSessions;
        }

        /// <summary>
        /// Sessions are yielded lazily. The channel groups are only fetched once the result is
        /// enumerated.
        /// </summary>
        private IEnumerable<ulong> GetStaleAlarmSessions(string channelGroupTypeId)
        {
            var channelGroups = State.ChannelMap.TesterConfiguration.GetChannelGroups(channelGroupTypeId);
            foreach (var channelGroup in channelGroups)
            {
                foreach (var alarmInfo in channelGroup.GetStaleAlarms(channelGroupTypeId))
                {
                    yield return alarmInfo.Session;
                }
            }
        }

        private void ValidateAndGetRelayConfiguration(string configurationName, out RelayConfiguration relayConfiguration)
        {
            if (configurationName is null)
            {
                throw new PinMapArgumentException(Properties.ErrorMessages.NullParameterErrorMessage, nameof(configurationName));
            }
            if (configurationName.Length == 0)
            {
                throw new PinMapArgumentException(Properties.ErrorMessages.EmptyRelayConfigurationNameNotValidErrorMessage, nameof(configurationName));
            }

            // This is reached only with a non-empty name. A name that is not found throws instead
            // of returning null to the caller.
            relayConfiguration = State.ChannelMap.RelayDefinitions.RelayConfigurations.GetRelayConfiguration(configurationName);
            if (relayConfiguration == null)
            {
                throw new PinMapArgumentException(string.Format(Properties.ErrorMessages.RelayConfigurationDoesNotExistErrorMessage, configurationName), nameof(configurationName));
            }
        }

        /// <summary>
        /// Returns true if the task has the task type, or if the task type is empty. Returns false otherwise.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2201", Justification = "Private method that guarantees non-null input for 'task'.")]
        private static bool TaskHasTaskType(string? taskType, Instrument task)
        {
            // An empty or null taskType matches every task. The cast to NIDAQmxTask throws for any
            // instrument that is not a DAQmx task, and the comparison is ordinal and
            // case-sensitive.
            return string.IsNullOrEmpty(taskType) || ((NIDAQmxTask)task).TaskType.Equals(taskType);
        }
        #endregion
    }
}
