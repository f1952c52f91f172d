namespace NationalInstruments.PinMapFramework;

/// <summary>
/// Channel Information that is associated with the channel and its corresponding <see cref="ChannelGroupName"/>
/// </summary>
public class IndividualChannelInformation
{
    /// <param name="channelId">the channel id</param>
    /// <param name="channelGroupName">the corresponding channel group name</param>
    public IndividualChannelInformation(string channelId, string channelGroupName)
    {
        ChannelId = channelId;
        ChannelGroupName = channelGroupName;
    }

    /// <summary>
    /// Returns <see cref="ChannelId"/>
    /// </summary>
    public string ChannelId { get; }

    /// <summary>
    /// Returns <see cref="ChannelGroupName"/>
    /// </summary>
    public string ChannelGroupName { get; }
}
