/*
 * Merges DC power channels that share a channel group name into new grouped instruments and moves
 * their pin connections over. ReplaceGroupableInstrumentsWithGroupedInstruments first collects,
 * per group name, every channel that has at least one pin. It then removes all DC power
 * instruments from the tester configuration and builds one grouped instrument per group. Each
 * grouped channel's Id is the "instrument/channel" string of its physical channel, and that string
 * is parsed back to find the original channel whose pins are reconnected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NationalInstruments.PinMapFramework.Properties;
namespace NationalInstruments.PinMapFramework
{
    internal class DCPowerChannelGroupCreator
    {
        private readonly IPinMapObjectCreator mObjectCreator;
        private readonly TesterConfiguration mTesterConfiguration;
        public DCPowerChannelGroupCreator(IPinMapObjectCreator objectCreator, TesterConfiguration testerConfiguration)
        {
            mObjectCreator = objectCreator;
            mTesterConfiguration = testerConfiguration;
        }
        /// <summary>
        /// Builds the "instrument/channel" form that the method below parses back; for example,
        /// "SMU1" and "0" give "SMU1/0".
        /// </summary>
        public static string CreateInstrumentChannelId(string instrumentName, string channelId)
        {
            return instrumentName + "/" + channelId;
        }
        /// <summary>
        /// Splits on every '/' and keeps the first two parts, so "SMU1/0" yields "SMU1" and "0". An
        /// id with no '/' gives a one-element array, and indexing parts[1] then throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static void GetInstrumentNameAndChannelIdFromInstrumentChannelId(string instrumentChannelId, out string instrumentName, out string channelId)
        {
            string[] parts = instrumentChannelId.Split('/');
            instrumentName = parts[0];
            channelId = parts[1];
        }
        public void ReplaceGroupableInstrumentsWithGroupedInstruments()
        {
            // Groups must be collected before removal, because the removal step takes every DC
            // power instrument out of the configuration and the collected channel lists are then
            // the only route to the originals.
            Dictionary<string, List<NIDCPowerChannel>> groups = DetermineConnectedDCPowerGroups();
            RemoveAllDCPowerInstruments();
            CreateGroupedInstruments(groups);
        }
        private Dictionary<string, List<NIDCPowerChannel>> DetermineConnectedDCPowerGroups()
        {
            var groups = new Dictionary<string, List<NIDCPowerChannel>>();
            // Channels with no pins are left out, so an instrument whose channels are all
            // unconnected contributes no group but is still removed afterwards.
            foreach (NIDCPowerInstrument instrument in mTesterConfiguration.Instruments.OfType<NIDCPowerInstrument>())
            {
                foreach (NIDCPowerChannel channel in ChannelsConnectedToPins(instrument))
                {
                    // A group may collect channels from several instruments that report the same
                    // group name, and its list follows instrument order, then channel order.
                    string channelGroupName = instrument.GetChannelGroupName(channel.Id);
                    if (!groups.ContainsKey(channelGroupName))
                    {
                        groups.Add(channelGroupName, new List<NIDCPowerChannel>());
                    }
                    groups[channelGroupName].Add(channel);
                }
            }
            return groups;
        }
        private void RemoveAllDCPowerInstruments()
        {
            // ToList takes a snapshot so that removing instruments doesn't change the sequence
            // being enumerated.
            foreach (NIDCPowerInstrument instrument in mTesterConfiguration.Instruments.OfType<NIDCPowerInstrument>().ToList())
            {
                mTesterConfiguration.RemoveInstrument(instrument);
            }
        }
        private static List<string> GetInstrumentNamesOfChannels(List<NIDCPowerChannel> channels)
        {
            return channels.Select(channel => channel.Instrument.Name).Distinct().ToList();
        }
        private static IList<NIDCPowerInstrument> GetInstrumentsOfChannels(List<NIDCPowerChannel> channels)
        {
            return channels.Select(channel => channel.Instrument).Distinct().ToList();
        }
        private static List<NIDCPowerChannel> ChannelsConnectedToPins(NIDCPowerInstrument instrument)
        {
            return instrument.Channels.Where(channel => channel.Pins.Any()).ToList();
        }
        private void CreateGroupedInstruments(Dictionary<string, List<NIDCPowerChannel>> groups)
        {
            foreach (KeyValuePair<string, List<NIDCPowerChannel>> keyValue in groups)
            {
                string groupName = keyValue.Key;
                List<NIDCPowerChannel> channelsInGroup = keyValue.Value;
                // For example, a group holding SMU2/0, SMU1/10 and SMU1/2 is named from the sorted
                // ids SMU1/2, SMU1/10, SMU2/0.
                string groupedInstrumentName = CreateInstrumentName(channelsInGroup);
                NIDCPowerInstrument groupedInstrument = NewGroupedInstrument(groupedInstrumentName, groupName, channelsInGroup);
                // Each group produces one grouped instrument, even when it holds a single channel.
                mTesterConfiguration.AddInstrument(groupedInstrument);
                ReconnectPinsToGroupedInstrument(groupedInstrument, GetInstrumentsOfChannels(channelsInGroup));
            }
        }
        private static string CreateInstrumentName(List<NIDCPowerChannel> channelsInGroup)
        {
            IEnumerable<string> instrumentChannelIds = channelsInGroup.Select(channel => CreateInstrumentChannelId(channel.Instrument.Name, channel.Id));
            IEnumerable<string> sortedInstrumentChannelIds = SortInstrumentChannelIdsByInstrumentAndChannelId(instrumentChannelIds);
            return ChannelMap.CombineItemsIntoCommaSeparatedList(sortedInstrumentChannelIds);
        }
        private static IEnumerable<string> SortInstrumentChannelIdsByInstrumentAndChannelId(IEnumerable<string> instrumentChannelIds)
        {
            // Sorts by instrument name as a string, then by channel number as an integer, so
            // channel 10 follows channel 2 instead of preceding it as text ordering would. The
            // sort is deferred, so a parse error surfaces only when the combined name is built.
            return instrumentChannelIds.OrderBy(GetInstrumentNameFromInstrumentChannelId).ThenBy(GetChannelNumberFromInstrumentChannelId);
        }
        private static string GetInstrumentNameFromInstrumentChannelId(string instrumentChannelId)
        {
            string instrumentName;
            string channelId;
            GetInstrumentNameAndChannelIdFromInstrumentChannelId(instrumentChannelId, out instrumentName, out channelId);
            return instrumentName;
        }
        private static int GetChannelNumberFromInstrumentChannelId(string instrumentChannelId)
        {
            string instrumentName, channelId;
            GetInstrumentNameAndChannelIdFromInstrumentChannelId(instrumentChannelId, out instrumentName, out channelId);
            int channelNumber;
            // Every channel id must parse as an int; otherwise building the name stops with a
            // PinMapException that names the channel and the instrument.
            if (!int.TryParse(channelId, out channelNumber))
            {
                throw new PinMapException(string.Format(ErrorMessages.ChannelIdMustBeNumber, channelId, instrumentName));
            }
            return channelNumber;
        }
        private NIDCPowerInstrument NewGroupedInstrument(string groupedInstrumentName, string groupName, List<NIDCPowerChannel> channelsInGroup)
        {
            var groupedInstrument = new NIDCPowerInstrument(groupedInstrumentName);
            InitializeGroupedInstrument(groupedInstrument, groupName, channelsInGroup);
            return groupedInstrument;
        }

        private void InitializeGroupedInstrument(NIDCPowerInstrument groupedInstrument, string groupName, List<NIDCPowerChannel> channelsInGroup)
        {
            // All grouped channels share the single channel group created here.
            ChannelGroup channelGroup = groupedInstrument.CreateAndAddChannelGroup(mObjectCreator);
            foreach (NIDCPowerChannel physicalChannel in channelsInGroup)
            {
                string fullyQualifiedPhysicalChannelId = CreateFullyQualifiedPhysicalChannelId(physicalChannel.Instrument, physicalChannel);
                NIDCPowerChannel channelExpandedChannel = mObjectCreator.CreateNIDCPowerChannel(groupedInstrument, fullyQualifiedPhysicalChannelId, channelGroup);
                groupedInstrument.AddChannel(channelExpandedChannel);
            }
            // A list in groups is never empty, because a key is added together with its first
            // channel, so First() always has an element. The legacy definition therefore comes
            // from the instrument of the earliest-collected channel.
            SetDCPowerLegacyValue(channelsInGroup.First().Instrument, groupedInstrument);
            groupedInstrument.IsChannelGroupInstrument = true;
            groupedInstrument.OriginalGroupName = groupName;
            // Distinct keeps each source instrument name once, even when that instrument
            // contributed several channels.
            groupedInstrument.OriginalInstrumentNames = GetInstrumentNamesOfChannels(channelsInGroup);
        }
        private static void SetDCPowerLegacyValue(NIDCPowerInstrument instrumentForFirstChannelInGroup, NIDCPowerInstrument groupedInstrument)
        {
            groupedInstrument.LegacyInstrumentDefinition = instrumentForFirstChannelInGroup.LegacyInstrumentDefinition;
        }

        private static string CreateFullyQualifiedPhysicalChannelId(NIDCPowerInstrument physicalInstrument, NIDCPowerChannel physicalChannel)
        {
            return CreateInstrumentChannelId(physicalInstrument.Name, physicalChannel.Id);
        }
        private static void ReconnectPinsToGroupedInstrument(NIDCPowerInstrument groupedInstrument, IList<NIDCPowerInstrument> instrumentsInGroup)
        {
            ICollection<NIDCPowerChannel> channelsInGroupedInstrument = groupedInstrument.Channels;
            // Matching below uses the instrument name and channel id parsed from each grouped
            // channel's Id, searched across all channels of the source instruments.
            List<NIDCPowerChannel> channelsInOriginalInstruments = instrumentsInGroup.SelectMany(instrument => instrument.Channels).ToList();
            foreach (NIDCPowerChannel channel in channelsInGroupedInstrument)
            {
                string physicalInstrumentName, physicalChannelId;
                GetPhysicalInstrumentNameAndChannelIdFromFullyQualifiedPhysicalChannel(channel, out physicalInstrumentName, out physicalChannelId);
                NIDCPowerChannel instrumentChannel = channelsInOriginalInstruments.Find(
                    ch => ch.Instrument.Name == physicalInstrumentName && ch.Id == physicalChannelId);
                foreach (Pin pin in instrumentChannel.Pins)
                {
                    // Each pin keeps its existing deembedding file, multiplexer route and switch
                    // virtual device; only the channel changes.
                    ChannelMap.ConnectPinToChannel(pin, channel, pin.ConnectionDeembeddingFile, pin.MultiplexerRoute, pin.SwitchExecutiveVirtualDevice);
                }
            }
        }
        private static void GetPhysicalInstrumentNameAndChannelIdFromFullyQualifiedPhysicalChannel(
            NIDCPowerChannel channelExpandedChannel, out string instrumentName, out string channelId)
        {
            GetInstrumentNameAndChannelIdFromInstrumentChannelId(channelExpandedChannel.Id, out instrumentName, out channelId);
        }
    }
}
