/*
 * Holds an instrument's name, its channels keyed by channel ID and its channel groups keyed by
 * group ID, all inside an InstrumentState object that the public members read through. Channels
 * and groups are added by internal methods during setup. Lookups by ID return null for unknown
 * IDs. Type support checks and session clearing are handed on to each channel group.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace NationalInstruments.PinMapFramework;

/// <summary> Describes an instrument for use in pin map. </summary>
public class Instrument
{
    #region Getters
    /// <summary>
    /// Returns the first type ID of the first channel group; a group's IDs come from a sorted
    /// dictionary, so this is the smallest one in that sort order. First() throws
    /// InvalidOperationException when there are no groups or the first group lists no type IDs.
    /// </summary>
    public virtual string Description => ChannelGroups.First().SupportedTypeIds.First();

    public virtual string Name
    {
        get { return State.Name; }
        internal set { State.Name = value; }
    }

    public virtual Channel GetChannel(string channelId)
    {
        State.Channels.TryGetValue(channelId, out Channel channel);
        return channel;
    }

    public virtual ICollection<Channel> Channels
    {
        get { return State.Channels.Values; }
    }

    public virtual ChannelGroup GetChannelGroup(string channelGroupId)
    {
        State.ChannelGroups.TryGetValue(channelGroupId, out ChannelGroup channelGroup);
        return channelGroup;
    }

    /// <summary> Gets the channel group collection. </summary>
    public virtual ICollection<ChannelGroup> ChannelGroups
    {
        get { return State.ChannelGroups.Values; }
    }

    public IEnumerable<string> OriginalInstrumentNames { get; set; }
    #endregion

    #region "Clear"
    internal virtual void ClearSessionData()
    {
        // Each group replaces every per-type SessionData with an empty one, which also drops that
        // entry's stale alarm list.
        foreach (var group in State.ChannelGroups.Values)
            group.ClearSessionData();
    }
    #endregion

    #region Add
    internal virtual void AddChannel(Channel channel)
    {
        // Dictionary.Add throws ArgumentException if a channel with the same ID is already
        // present.
        State.Channels.Add(channel.Id, channel);
    }

    internal virtual void AddChannelGroup(ChannelGroup channelGroup)
    {
        State.ChannelGroups.Add(channelGroup.Id, channelGroup);
    }
    #endregion

    #region Operator
    internal virtual bool SupportsInstrumentType(string instrumentTypeId)
    {
        // True when at least one group supports the type; an instrument with no groups supports
        // none.
        return ChannelGroups.Any(group => group.SupportsTypeId(instrumentTypeId));
    }
    #endregion

    #region Constructors

    internal Instrument(string name)
    {
        State = new InstrumentState(name, new Dictionary<string,Channel>(), new Dictionary<string,ChannelGroup>());
    }

    [ExcludeFromCodeCoverage]
    internal Instrument()
    {
    }

    [ExcludeFromCodeCoverage]
    internal Instrument(InstrumentState state)
    {
        // The state constructor copies both dictionaries, so this instrument can gain channels or
        // groups without changing the source, but the Channel and ChannelGroup objects themselves
        // are shared.
        State = new InstrumentState(state.Name, state.Channels, state.ChannelGroups);
    }

    internal bool IsChannelGroupInstrument { get; set; }

    [ExcludeFromCodeCoverage]
    internal InstrumentState State { get; private set; }

    internal class InstrumentState
    {
        #region Constructors
        public InstrumentState(string name, Dictionary<string, Channel> channels, Dictionary<string, ChannelGroup> channelGroups)
        {
            Channels = new Dictionary<string, Channel>(channels);
            ChannelGroups = new Dictionary<string, ChannelGroup>(channelGroups);
            Name = name;
        }
        #endregion

        #region Setters
        internal void SetChannels(Dictionary<string, ChannelGroup> channelGroups, Dictionary<string, Channel> channels)
        {
            Channels = new Dictionary<string, Channel>(channels);
            ChannelGroups = new Dictionary<string, ChannelGroup>(channelGroups);
        }
        #endregion

        #region Properties
        internal Dictionary<string, Channel> Channels { get; private set; }
        internal Dictionary<string, ChannelGroup> ChannelGroups { get; private set; }
        internal string Name { get; set; }
        #endregion
    }
    #endregion

    internal virtual bool SupportsPinConnections => true;
    internal virtual bool SupportsRelayConnections => false;
}
