/*
 * Replaces each set of instruments that share a non-empty group name and have a pin connection
 * with one grouped instrument built by a caller-supplied constructor. For each set of two or more,
 * it builds and initializes the grouped instrument, adds it to the tester configuration, and
 * reconnects pins from the original channels to the matching grouped channels. Only then does it
 * remove the originals. Grouped channel Ids use the "instrument/channel" form, which is split back
 * to locate each original channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace NationalInstruments.PinMapFramework
{
    public class GroupedInstrumentCreator<TGroupableInstrument, TGroupedInstrument> where TGroupableInstrument : Instrument, IGroupableInstrument where TGroupedInstrument : Instrument, IGroupedInstrument
    {
        private readonly IPinMapObjectCreator mObjectCreator;
        private readonly Func<string, TGroupedInstrument> mConstructorFunc;
        private readonly TesterConfiguration mTesterConfiguration;
        public GroupedInstrumentCreator(IPinMapObjectCreator objectCreator, Func<string, TGroupedInstrument> constructorFunc, TesterConfiguration testerConfiguration)
        {
            mObjectCreator = objectCreator;
            mConstructorFunc = constructorFunc;
            mTesterConfiguration = testerConfiguration;
        }
        public void ReplaceGroupableInstrumentsWithGroupedInstruments()
        {
            // GroupBy reads the whole filtered sequence before yielding the first group, so adding
            // and removing instruments inside the loop doesn't disturb the enumeration. Groups of
            // one are skipped, which leaves a lone instrument untouched.
            foreach (IGrouping<string, TGroupableInstrument> instrumentsInGroup in mTesterConfiguration.Instruments.OfType<TGroupableInstrument>().Where(instrument => !string.IsNullOrEmpty(instrument.GroupName)).Where(InstrumentIsConnectedToAtLeastOnePin).GroupBy(instrument => instrument.GroupName).Where(group => group.Count() > 1))
            {
                ReplaceGroupOfInstrumentsWithGroupedInstrument(instrumentsInGroup.ToList());
            }
        }
        private static bool InstrumentIsConnectedToAtLeastOnePin(Instrument instrument)
        {
            // An instrument counts as connected if any one of its channels has a pin.
            return instrument.Channels.Any(channel => channel.Pins.Count > 0);
        }
        private void ReplaceGroupOfInstrumentsWithGroupedInstrument(IList<TGroupableInstrument> instrumentsInGroup)
        {
            TGroupedInstrument groupedInstrument = NewGroupedInstrument(instrumentsInGroup);
            mTesterConfiguration.AddInstrument(groupedInstrument);
            // Removal comes last, after the pins have been moved using the original instruments'
            // channels.
            ReconnectPinsToGroupedInstrument(groupedInstrument, instrumentsInGroup);
            foreach (TGroupableInstrument instrument in instrumentsInGroup)
            {
                mTesterConfiguration.RemoveInstrument(instrument);
            }
        }
        private TGroupedInstrument NewGroupedInstrument(IList<TGroupableInstrument> instrumentsInGroup)
        {
            string groupInstrumentName = CreateInstrumentNameForGroupedInstrument(instrumentsInGroup);
            TGroupedInstrument groupedInstrument = mConstructorFunc(groupInstrumentName);
            InitializeGroupedInstrument(groupedInstrument, instrumentsInGroup);
            return groupedInstrument;
        }
        private static string CreateInstrumentNameForGroupedInstrument(IList<TGroupableInstrument> instrumentsInGroup)
        {
            // Names are joined in group order without sorting; for example, instruments "DAQ1" and
            // "DAQ2" give "DAQ1,DAQ2".
            return string.Join(",", instrumentsInGroup.Select(instrument => instrument.Name));
        }
        private void InitializeGroupedInstrument(TGroupedInstrument groupedInstrument,
            IList<TGroupableInstrument> instrumentsInGroup)
        {
            ChannelGroup channelGroup = groupedInstrument.CreateAndAddChannelGroup(mObjectCreator);
            foreach (TGroupableInstrument instrument in instrumentsInGroup)
            {
                // Every channel is copied, including channels with no pins, unlike the DC power
                // grouping, which takes only connected channels.
                foreach (Channel channel in instrument.Channels)
                {
                    string fullyQualifiedPhysicalChannelId = CreateFullyQualifiedPhysicalChannelId(instrument, channel);
                    Channel channelExpandedChannel = mObjectCreator.CreateChannel(groupedInstrument, fullyQualifiedPhysicalChannelId, channelGroup);
                    groupedInstrument.AddChannel(channelExpandedChannel);
                }
            }
            // All members share the same group name, so the first member's name is taken.
            groupedInstrument.OriginalGroupName = instrumentsInGroup.First().GroupName;
            groupedInstrument.OriginalInstrumentNames = instrumentsInGroup.Select(instrument => instrument.Name);
        }
        private static string CreateFullyQualifiedPhysicalChannelId(Instrument physicalInstrument, Channel physicalChannel)
        {
            return physicalInstrument.Name + "/" + physicalChannel.Id;
        }
        private static void ReconnectPinsToGroupedInstrument(TGroupedInstrument groupedInstrument, IList<TGroupableInstrument> instrumentsInGroup)
        {
            ICollection<Channel> channelsInGroupedInstrument = groupedInstrument.Channels;
            List<Channel> channelsInOriginalInstruments = instrumentsInGroup.SelectMany(instrument => instrument.Channels).ToList();
            foreach (Channel channel in channelsInGroupedInstrument)
            {
                string physicalInstrumentName, physicalChannelId;
                GetPhysicalInstrumentNameAndChannelIdFromFullyQualifiedPhysicalChannel(channel, out physicalInstrumentName, out physicalChannelId);
                // The original channel is found by the instrument name and channel id parsed from
                // the grouped channel's Id. Its pins keep their deembedding file, multiplexer
                // route and switch virtual device.
                Channel instrumentChannel = channelsInOriginalInstruments.Find(ch => ch.Instrument.Name == physicalInstrumentName && ch.Id == physicalChannelId);
                foreach (Pin pin in instrumentChannel.Pins)
                {
                    ChannelMap.ConnectPinToChannel(pin, channel, pin.ConnectionDeembeddingFile, pin.MultiplexerRoute, pin.SwitchExecutiveVirtualDevice);
                }
            }
        }
        private static void GetPhysicalInstrumentNameAndChannelIdFromFullyQualifiedPhysicalChannel(Channel channelExpandedChannel, out string instrumentName, out string channelId)
        {
            // For example, "DAQ1/ai0" yields "DAQ1" and "ai0"; only the first two '/'-separated
            // parts are used.
            string[] parts = channelExpandedChannel.Id.Split('/');
            instrumentName = parts[0];
            channelId = parts[1];
        }
    }
}
