using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents a DAQmx Task on a DAQmx Instrument.
    /// </summary>
    public sealed class NIDAQmxTask : Instrument
    {
        internal const string TypeIdName = "niDAQmx";
        /// <summary>
        /// The task uses a single channel group with this empty id for all its channels.
        /// </summary>
        internal const string ChannelGroupId = "";

        internal string TaskType { get; private set; }

        /// <summary>
        /// Gets the description of the instrument.
        /// </summary>
        public override string Description
        {
            get { return string.Format(ErrorMessages.InstrumentDescriptionDAQmx, TaskType); }
        }

        [ExcludeFromCodeCoverage]
        internal NIDAQmxTask(string instrumentName, string channelList, string taskType)
            :this(instrumentName, channelList, taskType, new DefaultObjectCreator()) { }

        /// <summary>
        /// Creates a DAQmx task with a unique name using the specified channel list.
        /// </summary>
        /// <exception cref="ArgumentNullException">The channelList is <see langword="null"/></exception>
        /// <exception cref="PinMapException">
        /// instrumentName is <see langword="null" />, an empty string, or contains only spaces
        /// or
        /// The instrument name cannot contain the '/' character: ' + instrumentName + '
        /// </exception>
        internal NIDAQmxTask(string instrumentName, string channelList,
            string taskType, IPinMapObjectCreator objectCreator) : base(instrumentName)
        {
            TaskType = taskType;
            // need to create ChannelGroup first so that EnsureCollectionsCreated does not assign the empty channel group object
            var group = objectCreator.CreateChannelGroup(this, TypeIdName, ChannelGroupId);
            // The group must be added before any channel, otherwise a default empty group would be
            // used.
            AddChannelGroup(group);
            foreach (var channel in UnflattenChannels(channelList, Name))
            {
                AddChannel(objectCreator.CreateChannel(this, channel, group));
            }
        }

        /// <summary>
        /// Determines if the task falls into the query set.
        /// </summary>
        /// <param name="pins">The collection of pins that the task has.</param>
        /// <param name="sites">Indicates the site list that should be used to check if the task falls in the site query.</param>
        /// <returns>True if the task falls in the query, otherwise false.</returns>
        internal bool IsInPinQueryContext(string[] pins, ICollection<Site> sites)
        {
            // Only the first pin on each channel is checked for the site and the pin name.
            return Channels.Any(
                channel =>
                    // Any channel contains pin that has at least one site matching the site query parameter (sites)
                    (channel.Pins.Count > 0) &&
                    // Make sure that site of the first pin on the channel intersects with sites
                    channel.Pins.First().Sites.Intersect(sites).Any()
                    &&
                        // Make sure that name of the first pin on the channel is one of the pin query params (pins)
                        pins.Contains(channel.Pins.First().Name)
                   );
        }

        internal void RemoveChannel(Channel channel)
        {
            this.State.Channels.Remove(channel.Id);
        }

        internal static IEnumerable<string> UnflattenChannels(string channelList, string taskName)
        {
            var expandedChannels = new List<string>();

            var hasException = false;
            
            try
            {
                foreach (var range in channelList.Split(','))
                {
                    // code to handle a channel range
                    if (range.Contains(":"))
                    {
                        // Ranges need a device prefix; with no '/' the index is -1 and Substring
                        // throws, which is reported as a parse error.
                        var slashIndex = range.IndexOf("/", StringComparison.InvariantCulture);

                        // the device name precedes the first '/', e.g., PXI1Slot15
                        var deviceName = range.Substring(0, slashIndex);

                        string channelRange;
                        // "PXI1Slot2/ai0:3" gives device "PXI1Slot2", prefix "ai" and range "0:3",
                        // expanding to ai0 through ai3.
                        var channelPrefix = SplitIntoChannelPrefixAndChannelRange(range.Substring(slashIndex + 1), out channelRange);
                        int firstChannelNumber, lastChannelNumber;
                        GetChannelNumbers(channelRange, out firstChannelNumber, out lastChannelNumber);


                        // A reversed range such as "ai3:0" adds nothing and raises no error.
                        for (var channelNumber = firstChannelNumber; channelNumber <= lastChannelNumber; channelNumber++)
                        {
                            expandedChannels.Add(deviceName + "/" + channelPrefix + channelNumber);
                        }
                    }
                    else
                    {
                        // Entries without ':' are kept as written, with no check or trimming.
                        expandedChannels.Add(range);
                    }
                }
            }
            catch (IndexOutOfRangeException)
            {
                hasException = true;
            }
            catch (ArgumentOutOfRangeException)
            {
                hasException = true;
            }
            catch (FormatException)
            {
                hasException = true;
            }
            catch (OverflowException)
            {
                hasException = true;
            }

            // Index, argument range and number parse errors become a PinMapException.
            if (hasException)
            {
                throw new PinMapException(string.Format(ErrorMessages.UnableToParseDAQmxTaskChannelListErrorMessage, taskName));
            }

            return expandedChannels;
        }

        private static string SplitIntoChannelPrefixAndChannelRange(string channelsWithoutInstrumentName, out string channelRange)
        {
            // The prefix ends at the first digit; a range with no digit gives index -1 and throws.
            var index = channelsWithoutInstrumentName.IndexOfAny("0123456789".ToCharArray());
            var channelPrefix = channelsWithoutInstrumentName.Substring(0, index);
            channelRange = channelsWithoutInstrumentName.Substring(index);
            return channelPrefix;
        }

        private static void GetChannelNumbers(string channelRange, out int firstChannelNumber, out int lastChannelNumber)
        {
            var indexOfColon = channelRange.IndexOf(":", StringComparison.InvariantCulture);
            var firstChannel = channelRange.Substring(0, indexOfColon);
            var lastChannel = channelRange.Substring(indexOfColon + 1);

            firstChannelNumber = int.Parse(firstChannel);
            lastChannelNumber = int.Parse(lastChannel);
        }
    }
}
