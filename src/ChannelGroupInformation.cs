using NationalInstruments.PinMapFramework.Properties;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PinMapFramework;

/// <summary>
/// Information about how the channels of a pin map instrument should be initialized.
/// </summary>
public class ChannelGroupInformation
{
    /// <summary>
    /// True if channel groups are explicitly defined for a pin map instrument.
    /// </summary>
    public bool ChannelGroupsExplicitlyDefined { get; private set; }

    /// <summary>
    /// Adds a new <see cref="ChannelGroupInformationElement"/> to list of <see cref="ChannelGroupInformationElement"/>
    /// </summary>
    public void AddChannelGroupElement(ChannelGroupInformationElement channelGroupElement)
    {
        // Checks for overlap before adding, so a rejected element leaves the list and the flag
        // unchanged.
        ThrowExceptionIfChannelsOverlapWithOtherChannelGroupElements(channelGroupElement);
        mChannelGroupElements.Add(channelGroupElement);
        ChannelGroupsExplicitlyDefined = true;
    }

    private void ThrowExceptionIfChannelsOverlapWithOtherChannelGroupElements(ChannelGroupInformationElement channelGroupElement)
    {
        // An element with null channel ids skips the check and is still added.
        if (channelGroupElement.ChannelIds == null)
        {
            return;
        }

        List<string> overlappingChannels = GetChannelIds().Intersect(channelGroupElement.ChannelIds).ToList();

        if(overlappingChannels.Any())
        {
            // Channel ids must parse as integers, or int.Parse throws FormatException here.
            var overlappingChannelsSorted = overlappingChannels.Select(int.Parse)
                .OrderBy(channelNumber => channelNumber);
            var overlappingChannelsString = string.Join(",", overlappingChannelsSorted);

            throw new PinMapException(string.Format(ErrorMessages.InvalidChannelGroupOverlappingChannels, 
                                channelGroupElement.ChannelGroupName, overlappingChannelsString));
        }
    }

    internal void ValidateAllChannelsAreAssignedToAChannelGroup(string instrumentName, int numberOfChannels)
    {
        if (numberOfChannels > 0)
        {
            // Expects channel ids from 0 to numberOfChannels - 1; for example 4 channels with ids
            // 0, 1 and 3 reports "2" as missing.
            HashSet<int> channelsInCGI = new HashSet<int>(GetChannelIds().Select(int.Parse));

            List<int> missingChannels = new List<int>();
            for (int i=0; i != numberOfChannels; i++)
            {
                if (!channelsInCGI.Contains(i))
                {
                    missingChannels.Add(i);    
                }
            }

            if (missingChannels.Any())
            {
                var missingChannelsString = string.Join(",", missingChannels.ToArray().Select(channel => channel.ToString()));

                throw new PinMapException(string.Format(ErrorMessages.InvalidChannelGroupChannelsNotAssigned, instrumentName, missingChannelsString));
            }
        }
    }

    /// <summary>
    /// Gets the name of the channel group for a specific <see cref="channelId"/>
    /// </summary>
    public string GetChannelGroupForChannelId(string channelId)
    {
        return GetIndividualChannelInformation().FirstOrDefault(channelInformation => channelInformation.ChannelId == channelId)?.ChannelGroupName;
    }

    /// <summary>
    /// Identifies the channels of the instrument that have not been defined in the ChannelGroupInformation
    /// and creates an element for each of them, named after its channel id.
    /// </summary>
    public void CreateElementsForMissingChannels(int numberOfInstrumentChannels)
    {
        if (numberOfInstrumentChannels > 0)
        {
            var channelIds = GetChannelIds();

            // Fills the gaps with one group per channel, named after the channel id; for example 3
            // channels with "1" defined adds groups "0" and "2".
            var missingChannels = CreateChannelIdList(numberOfInstrumentChannels).Except(channelIds);
            foreach (var missingChannelId in missingChannels)
            {
                // A ChannelGroup is created for each missing channel so that all channels are initialized
                mChannelGroupElements.Add(new ChannelGroupInformationElement(missingChannelId, missingChannelId, numberOfInstrumentChannels));
            }
        }
    }

    /// <returns> A list containing channel and channel group name information</returns>
    public IList<IndividualChannelInformation> GetIndividualChannelInformation()
    {
        // Sorted by channel id as a string, so "10" comes before "2". The null check below never
        // fires, since SelectMany never returns null.
        var indiChannelInfo = mChannelGroupElements.
            SelectMany(element => element.GetIndividualChannelInfo() ?? new List<IndividualChannelInformation>()).OrderBy(channelInformation => channelInformation.ChannelId);

        if (indiChannelInfo == null)
        {
            return null;
        }

        return indiChannelInfo.ToList();
    }

    private IList<string> GetChannelIds()
    {
        // An element added with null ChannelIds counts as empty.
        return mChannelGroupElements.SelectMany(element => element.ChannelIds ?? new List<string>()).ToList();
    }

    private readonly List<ChannelGroupInformationElement> mChannelGroupElements = new List<ChannelGroupInformationElement>();

    private static IList<string> CreateChannelIdList(int numberOfChannels)
    {
        return Enumerable.Range(0, numberOfChannels).Select(channelNumber => channelNumber.ToString()).ToList();
    }
}
