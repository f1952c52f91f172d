using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NationalInstruments.PinMapFramework.Properties;
using static System.Linq.Enumerable;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// This class holds information about a single channel group.
    /// </summary>
    /// <remarks>
    /// The format of the channelId specification is a specialized list where
    /// the list element separator is ',' and sucessive values can be specified using range notation.
    /// Thus a "1,4,6" specification would be available to enumerate the list of addressable channels with ids "1", "4", and "6".
    /// A range notation uses ":"  or  "-"  to indicate that a single element in the list represents
    /// a collection of consequtively numbered resources and is specified as "1,3:6,8"
    /// which would be available to enumerate the list of addressable channels with ids: "1", "3", "4", "5", "6", and "8".
    /// </remarks>
    public class ChannelGroupInformationElement
    {
        private readonly string mChannelIdsSpecification;

        public ChannelGroupInformationElement(string channelGroupName, string channelIdSpecification, int instrumentNumberOfChannels)
        {
            ChannelGroupName = channelGroupName;
            // A null specification means every channel of the instrument; whitespace is stripped
            // so "1, 3 : 5" parses like "1,3:5".
            mChannelIdsSpecification = channelIdSpecification == null ?
                RangeOfAllChannelsFromInstrument(instrumentNumberOfChannels) :
                Regex.Replace(channelIdSpecification, @"\s+", "");

            InitializeChannelIds();

            ValidateChannelIds(instrumentNumberOfChannels);
        }

        private static string RangeOfAllChannelsFromInstrument(int instrumentNumberOfChannels)
        {
            // With 8 channels this yields "0:7". Zero or negative channel counts give null, which
            // leaves ChannelIds null.
            return instrumentNumberOfChannels > 0 ? $"0:{instrumentNumberOfChannels - 1}" : null;
        }

        /// <summary>
        /// This is the name of the ChannelGroup
        /// </summary>
        public string ChannelGroupName { get; }

        /// <summary>
        /// This collects all of the channelIds held by this element.
        /// </summary>
        public IReadOnlyCollection<string> ChannelIds { get; private set; }

        /// <summary>
        /// Ids are sorted as strings, so "10" comes before "2"; this order is what
        /// GetIndividualChannelInfo returns.
        /// </summary>
        private void InitializeChannelIds()
        {
            var channelIdSpecificationElements = mChannelIdsSpecification?.Split(',');
            ChannelIds = channelIdSpecificationElements
                ?.SelectMany(CheckChannelRangeAndConvertToIndividualList)
                .OrderBy(channelId => channelId)
                .ToList();
        }

        /// <summary>
        /// Duplicates and out-of-range ids are rejected only when a channel count is known; a count
        /// of zero or less skips both checks.
        /// </summary>
        private void ValidateChannelIds(int instrumentNumberOfChannels)
        {
            // The bound check can't be done for multiple instruments, but it can happen for solo instruments.
            // Channel allocations are made at the instrument level, and DAQ Tasks, for example,
            // don't "own" the individual channels.
            if (instrumentNumberOfChannels > 0)
            {
                ThrowExceptionIfDuplicateChannelIds();
                ThrowExceptionIfAnyChannelIdIsGreaterThanInstrumentMaximum(instrumentNumberOfChannels);
            }
        }

        private void ThrowExceptionIfAnyChannelIdIsGreaterThanInstrumentMaximum(int instrumentNumberOfChannels)
        {
            if (ChannelIds != null)
            {
                var maximumChannelNumber = ChannelIds.Select(int.Parse).Max();
                if (maximumChannelNumber >= instrumentNumberOfChannels)
                {
                    throw new PinMapException(
                        string.Format(ErrorMessages.InvalidChannelGroupChannelRange, ChannelGroupName, maximumChannelNumber,
                            instrumentNumberOfChannels));
                }
            }
        }

        private void ThrowExceptionIfDuplicateChannelIds()
        {
            // Only overlaps between list elements can produce duplicates, e.g. "1:3,3" yields "3"
            // twice.
            var duplicates = GetDuplicatedItems(ChannelIds).ToList();
            if (duplicates.Any())
            {
                // Sorting numerically here gives "2,10" rather than the string order "10,2".
                var sortedDuplicateItems = duplicates.Select(int.Parse).OrderBy(channelNumber => channelNumber);
                var channelsFormatted = string.Join(",", sortedDuplicateItems);
                throw new PinMapException(
                    string.Format(ErrorMessages.InvalidChannelGroupOverlappingChannels, ChannelGroupName, channelsFormatted));
            }
        }

        private static IEnumerable<T> GetDuplicatedItems<T>(IEnumerable<T> source)
        {
            return source.GroupBy(item => item)
                .Where(group => group.Count() > 1)
                .Select(group => group.First());
        }

        /// <summary>
        /// Creates the information for each individual channel of this channel group.
        /// </summary>
        public IList<IndividualChannelInformation> GetIndividualChannelInfo()
        {
            return ChannelIds?.Select(channelId => new IndividualChannelInformation(channelId, ChannelGroupName)).ToList();
        }

        /// <summary>
        /// Check Channel Ranges so that both the validity of the specification is checked and the
        /// ChannelId is bounds  checked at the same time.
        /// </summary>
        /// <remarks>
        /// This call returns the channel list as an array of individual Ids
        /// </remarks>
        private List<string> CheckChannelRangeAndConvertToIndividualList(string channelsSpecificationElement)
        {
            // '-' and ':' are treated alike, so a negative number such as "-1" splits into two
            // parts and fails as a range.
            var rangeSpecification = channelsSpecificationElement.Replace('-', ':');
            var rangeStringArray = rangeSpecification.Split(':');
            switch (rangeStringArray.Length)
            {
                // Anything with more than one separator, such as "1:2:3", falls through to the
                // exception below.
                case 1:
                    // The only thing that can appear by itself and be correct is a single number.
                    if (int.TryParse(channelsSpecificationElement, out var _))
                    {
                        return new List<string> { channelsSpecificationElement };
                    }

                    break;

                case 2:
                    var startChannelId = rangeStringArray[0];
                    var endChannelId = rangeStringArray[1];
                    if (TryConvertChannelRangeToIndividualChannelList(startChannelId, endChannelId, out var channelIds))
                    {
                        return channelIds;
                    }

                    break;
            }

            throw new PinMapException(string.Format(ErrorMessages.IllegalChannelGroupChannelRange, ChannelGroupName,
                channelsSpecificationElement));
        }

        private static bool TryConvertChannelRangeToIndividualChannelList(string startChannelId, string endChannelId, out List<string> channelIds)
        {
            channelIds = new List<string>();

            if (!int.TryParse(startChannelId, out var startChannelNumber))
            {
                return false;
            }

            if (!int.TryParse(endChannelId, out var endChannelNumber))
            {
                return false;
            }

            // Reversed ranges such as "6:3" are rejected rather than silently emptied.
            if (startChannelNumber > endChannelNumber)
            {
                return false;
            }

            // Count is end - start + 1, e.g. "3:6" gives 3,4,5,6.
            var channelIdsAsInt = Range(startChannelNumber, 1 + endChannelNumber - startChannelNumber);
            channelIds =
                channelIdsAsInt
                    .Select(channelNumber => channelNumber.ToString())
                    .ToList();
            return true;
        }
    }
}
