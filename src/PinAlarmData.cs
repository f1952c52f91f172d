/*
 * Builds, for a set of pin names in a pin map context, the niDCPower alarm sessions their channels
 * use, the channel list each session covers, and the alarm names to watch there. The constructor
 * runs three steps in order. Pins are resolved per site and system-wide. Their channels are
 * grouped by channel group, keeping only groups with registered niDCPower alarm info. Those groups
 * are then split into entries keyed by session and supported alarm-name list. The entries are
 * stored as three parallel arrays that GetAlarmSessions hands back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PinMapFramework
{
    internal class PinAlarmData
    {
        /// <summary>
        /// Parallel with mChannelLists and mAlarmNameLists: index i of each array describes the
        /// same session and alarm-name entry.
        /// </summary>
        private readonly ulong[] mAlarmSessions;
        private readonly string[] mChannelLists;
        private readonly string[] mAlarmNameLists;

        public PinAlarmData(PinMapContext pinMapContext, string[] pinNames, string alarmNameList)
        {
            var pins = GetPinsInContext(pinMapContext, pinNames);
            var channelGroupToChannels = GetChannelGroupsAndChannels(pins);
            var alarmSessionDictionary = DetermineChannelsForSessionsAndAlarmNames(pinMapContext, channelGroupToChannels, alarmNameList);

            // The three arrays are projected from the same unchanged dictionary, so they enumerate
            // its entries in the same order and stay aligned by index.
            mAlarmSessions = alarmSessionDictionary.Select(kvp => kvp.Key.AlarmSession).ToArray();
            mAlarmNameLists= alarmSessionDictionary.Select(kvp => kvp.Key.AlarmNameList).ToArray();

            // Each entry's channels are reduced to their Ids, which
            // CombineItemsIntoCommaSeparatedList then joins into one channel list string per
            // entry.
            var addressListsPerAlarm = alarmSessionDictionary.Select(kvp => kvp.Value).Select(listOfChannel => listOfChannel.Select(channel => channel.Id));
            mChannelLists = addressListsPerAlarm.Select(ChannelMap.CombineItemsIntoCommaSeparatedList).ToArray();
        }

        /// <summary>
        /// Returns the stored arrays themselves, so every call on one instance yields the same
        /// array objects.
        /// </summary>
        public void GetAlarmSessions(out ulong[] alarmSessions, out string[] channelLists, out string[] alarmNameLists)
        {
            alarmSessions = mAlarmSessions;
            channelLists = mChannelLists;
            alarmNameLists = mAlarmNameLists;
        }

        /// <summary>
        /// DUT pin names are expanded on every site in the context, so one DUT pin on sites 0 and 1
        /// yields two pins, while each system pin name is resolved once, outside the site loop.
        /// </summary>
        private static List<Pin> GetPinsInContext(PinMapContext pinMapContext, string[] pinNames)
        {
            var channelMap = pinMapContext.State.ChannelMap;
            channelMap.ClassifyPins(pinNames, out var dutPinNames, out var systemPinNames);
            var sites = pinMapContext.State.Sites;

            var pins = new List<Pin>();
            foreach (var site in sites)
            {
                var dutPins = dutPinNames.SelectMany(pinName => site.GetDUTPins(pinName));
                pins.AddRange(dutPins);
            }

            pins.AddRange(systemPinNames.Select(channelMap.GetSystemPin));

            return pins;
        }

        /// <summary>
        /// Buckets each pin's channel under its channel group and drops channels whose group lacks
        /// alarm support. Groups with no surviving channel get no entry, and channels keep the
        /// order of the pins they came from.
        /// </summary>
        private static Dictionary<ChannelGroup, List<Channel>> GetChannelGroupsAndChannels(List<Pin> pins)
        {
            var mappedChannels = pins.Select(pin => pin.Channel);
            var channelGroupToChannels = new Dictionary<ChannelGroup, List<Channel>>();
            foreach (var channel in mappedChannels)
            {
                var channelGroup = channel.ChannelGroup;
                if (ChannelGroupSupportsAlarms(channelGroup))
                {
                    if (!channelGroupToChannels.TryGetValue(channelGroup, out var channelsForChannelGroup))
                    {
                        channelsForChannelGroup = new List<Channel>();
                        channelGroupToChannels.Add(channelGroup, channelsForChannelGroup);
                    }
                    channelsForChannelGroup.Add(channel);
                }
            }
            return channelGroupToChannels;
        }

        private static bool ChannelGroupSupportsAlarms(ChannelGroup channelGroup)
        {
            // Both checks are needed: the group must support niDCPower and have alarm info
            // registered for it, because the session is later read from that info.
            return channelGroup.SupportsTypeId("niDCPower") && channelGroup.GetRegisteredAlarmInfo("niDCPower") != null;
        }

        /// <summary>
        /// Organizes channels by alarm session handle and intersection of requested and supported alarm
        /// names. Sessions with no channels are not represented. All resulting collections are mutable.
        ///
        /// alarmNameList can be empty.
        /// </summary>
        /// <param name="alarmNameList">Optional comma-separated list of alarm names to limit the search for
        /// supported alarms. If empty, DE's will be queried for all alarm names they support. </param>
        /// <returns>A dictionary whose keys are collections of alarm session handle and comma-separated
        /// alarm names and whose values are collections of channels</returns>
        private static Dictionary<AlarmSessionAlarmNameListPair, List<Channel>> DetermineChannelsForSessionsAndAlarmNames(
            PinMapContext pinMapContext,
            Dictionary<ChannelGroup, List<Channel>> channelGroupToChannels,
            string alarmNameList)
        {
            // ChannelGroupSupportsAlarms has already ensured the registered alarm info is not null
            // for every group reaching this point.
            ulong GetAlarmSession(ChannelGroup channelGroup)
            {
                return channelGroup.GetRegisteredAlarmInfo("niDCPower").Session;
            }

            // For such instruments, alarm names are looked up per channel using the instrument
            // name parsed from each channel Id, rather than once from the group's instrument name.
            bool IsGroupedInstrument(Instrument instrument)
            {
                return instrument is IGroupedInstrument groupedInstrument && groupedInstrument.OriginalGroupName != null;
            }

            string GetInstrumentNameFromChannel(Channel channel)
            {
                DCPowerChannelGroupCreator.GetInstrumentNameAndChannelIdFromInstrumentChannelId(channel.Id, out var instrumentName, out _);
                return instrumentName;
            }

            // An empty list means no filter, and GetSupportedAlarmNames then returns every name
            // the instrument supports.
            var requestedAlarmNameList = alarmNameList.Length == 0 ? new List<string>() : ChannelMap.GetItemsInCommaSeparatedList(alarmNameList).ToList();

            var alarmSessionDictionary = new Dictionary<AlarmSessionAlarmNameListPair, List<Channel>>();
            foreach (var channelGroup in channelGroupToChannels.Keys)
            {
                var alarmSession = GetAlarmSession(channelGroup);
                var instrument = channelGroup.Instrument;

                if (IsGroupedInstrument(instrument))
                {
                    foreach (var channel in channelGroupToChannels[channelGroup])
                    {
                        var supportedAlarmNames = GetSupportedAlarmNames(GetInstrumentNameFromChannel(channel));
                        // Channels whose instrument supports none of the requested names are
                        // skipped, so they appear under no session.
                        if (supportedAlarmNames.Any())
                        {
                            // Channels sharing a session and an identical alarm-name list land in
                            // one entry, while a different name list under the same session forms
                            // a separate entry.
                            GetChannelListForSessionAndAlarmNames(alarmSession, supportedAlarmNames).Add(channel);
                        }
                    }
                }
                else
                {
                    // Here one lookup by the group's instrument name decides alarm support for all
                    // of the group's channels at once.
                    var supportedAlarmNames = GetSupportedAlarmNames(instrument.Name);
                    if (supportedAlarmNames.Any())
                    {
                        GetChannelListForSessionAndAlarmNames(alarmSession, supportedAlarmNames).AddRange(channelGroupToChannels[channelGroup]);
                    }
                }
            }

            return alarmSessionDictionary;

            // <summary>
            // Queries instruments for all alarm names they support
            // </summary>
            // <param name="instrumentName">The name of the instrument</param>
            // <returns>A list of alarm names that are both supported and requested</returns>
            List<string> GetSupportedAlarmNames(string instrumentName)
            {
                var supportedAlarmNames = pinMapContext.GetSupportedAlarmNames(instrumentName);
                // Intersect keeps the supported names' order and drops duplicates, so supported
                // X,Y,Z with requested Z,X gives X,Z. This order feeds the key text, so the same
                // names in another order would make a different key.
                return requestedAlarmNameList.Count == 0 ? supportedAlarmNames.ToList() : supportedAlarmNames.Intersect(requestedAlarmNameList).ToList();
            }

            List<Channel> GetChannelListForSessionAndAlarmNames(ulong alarmSession, List<string> alarmNames)
            {
                // The key joins the names into one string, and the Tuple base gives value equality
                // on session and string, so separate lookups with equal values reach the same
                // list.
                var alarmSessionPair = new AlarmSessionAlarmNameListPair(alarmSession, ChannelMap.CombineItemsIntoCommaSeparatedList(alarmNames));
                if (!alarmSessionDictionary.TryGetValue(alarmSessionPair, out var channels))
                {
                    channels = new List<Channel>();
                    alarmSessionDictionary[alarmSessionPair] = channels;
                }
                return channels;
            }
        }

        /// <summary>
        /// Deriving from Tuple supplies the structural Equals and GetHashCode that the dictionary
        /// key relies on, and the properties only rename Item1 and Item2.
        /// </summary>
        private class AlarmSessionAlarmNameListPair : Tuple<ulong, string>
        {
            public AlarmSessionAlarmNameListPair(ulong alarmSession, string alarmNameList) : base(alarmSession, alarmNameList)
            {
            }

            public ulong AlarmSession
            {
                get
                {
                    return Item1;
                }
            }

            public string AlarmNameList
            {
                get
                {
                    return Item2;
                }
            }
        }
    }
}
