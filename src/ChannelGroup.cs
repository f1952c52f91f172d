using NationalInstruments.PinMapFramework.Properties;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace NationalInstruments.PinMapFramework;

/// <summary> Describes a group of instrument channels that shares a driver object. </summary>
public class ChannelGroup
{
    #region Operator
    /// <summary> Tests if the given type ID is supported. </summary>
    /// <param name="typeId"> The type ID to test for support. </param>
    public virtual bool SupportsTypeId(string typeId)
    {
        // Case-sensitive lookup over the keys of the session dictionary, so it includes type IDs
        // added later for custom model-based instruments.
        return SupportedTypeIds.Contains(typeId);
    }

    /// <summary>
    /// True only for type IDs that SetDriverSession added because the group carries the custom
    /// model-based instrument type, not for those given at construction.
    /// </summary>
    public virtual bool SupportForTypeIdWasAddedForCustomModelBasedInstrument(string typeId)
    {
        return TypeIdsAddedForCustomModelBasedInstruments.Contains(typeId);
    }

    /// <summary> Tests if the type IDs are the same. </summary>
    /// <param name="other"> The other instrument to test. </param>
    public virtual bool ExactlyMatchesTypeIDs(ChannelGroup other)
    {
        // The count check only short-circuits; the ordered comparison below also fails on
        // different lengths.
        if (State.SessionDataDictionary.Keys.Count != other.State.SessionDataDictionary.Keys.Count)
            return false;
        // Keys of a SortedDictionary come out in sorted order, so groups built from the same IDs
        // in any order compare equal.
        return Enumerable.SequenceEqual(State.SessionDataDictionary.Keys, other.State.SessionDataDictionary.Keys);
    }
    #endregion

    #region Setter
    /// <summary> Sets the driver session for the given type. </summary>
    /// <param name="typeId"> The type to set the driver session for. </param>
    /// <param name="session"> The driver session. </param>
    /// <param name="alarmInfo"> The alarm information registered with the session. </param>
    public virtual void SetDriverSession(string typeId, object session, AlarmInfo alarmInfo)
    {
        // Must run before the support check, or a group with the custom model-based type would
        // reject every other type ID.
        AddSupportForCustomModelBasedInstrumentTypeIdIfNecessary(typeId);
        ThrowErrorIfTypeIdNotSupported(typeId);

        var data = State.SessionDataDictionary[typeId];
        // A replaced alarm is only queued as stale when a session was also set; an alarm set
        // alongside a null session is overwritten without being kept.
        if (data.RegisteredAlarmInfo != null && data.DriverSession != null)   // If we already registered an alarm, remember to release it.
        {
            data.StaleAlarms.Add(data.RegisteredAlarmInfo);
            // The old driver session is removed from the map of the incoming alarm info, not from
            // the one being retired.
            alarmInfo?.DriverSessionToAlarmSessionMap.Remove(data.DriverSession);
        }

        // Setting a null session stores null, and the next call will then not mark the current
        // alarm as stale.
        data.DriverSession = session;
        data.RegisteredAlarmInfo = alarmInfo;
    }
    #endregion

    #region Getters
    public virtual ICollection<Channel> Channels
    {
        // Live view of the channel dictionary; it changes as channels are added.
        get { return State.Channels.Values; }
    }

    public virtual Instrument Instrument { get { return State.Instrument; } }

    public virtual string Id { get { return State.Id; } }

    public virtual IEnumerable<string> SupportedTypeIds { get { return State.TypeIds; } }

    public virtual IEnumerable<string> TypeIdsAddedForCustomModelBasedInstruments { get { return State.TypeIdsAddedForCustomModelBasedInstruments; } }

    /// <summary>
    /// Returns null for an unknown channel ID instead of throwing.
    /// </summary>
    public virtual Channel GetChannel(string channelId)
    {
        State.Channels.TryGetValue(channelId, out Channel channel);
        return channel;
    }

    /// <summary> Gets the driver session for the given type. </summary>
    /// <param name="typeId"> The type to get the driver session for. </param>
    /// <returns> The driver session. </returns>
    public virtual object GetDriverSession(string typeId)
    {
        ThrowErrorIfTypeIdNotSupported(typeId);
        // The support check above guarantees the key exists, so the indexer does not throw here.
        return State.SessionDataDictionary[typeId]?.DriverSession;
    }

    /// <summary> Gets the registered Alarm information for the given type. Returns null if not registered. </summary>
    /// <param name="typeId"> The type to get the registered alarm information for. </param>
    /// <returns> The Alarm information. </returns>
    public virtual AlarmInfo GetRegisteredAlarmInfo(string typeId)
    {
        ThrowErrorIfTypeIdNotSupported(typeId);
        return State.SessionDataDictionary[typeId]?.RegisteredAlarmInfo;
    }
    #endregion

    #region Clears
    /// <summary>
    /// Replaces every entry with a fresh SessionData, which also drops its stale alarms, while
    /// keeping the set of supported type IDs.
    /// </summary>
    public virtual void ClearSessionData()
    {
        // The keys are copied first because assigning through the indexer while enumerating the
        // live key collection would invalidate the enumerator.
        foreach (var typeId in State.SessionDataDictionary.Keys.ToList())
            State.SessionDataDictionary[typeId] = new SessionData(null, null);
    }
    #endregion

    #region Commands
    /// <summary> Gets the list of alarm information list for the closed sessions which returned a warning during close. </summary>
    /// <param name="typeId"> The type to get the stale alarms for. </param>
    /// <returns> The list of the alarm information for closed driver sessions which returned a warning during close. </returns>
    public virtual IEnumerable<AlarmInfo> GetStaleAlarms(string typeId)
    {
        ThrowErrorIfTypeIdNotSupported(typeId);

        // After the support check the lookup always finds an entry, so the empty-result branch
        // only covers an entry stored as null.
        State.SessionDataDictionary.TryGetValue(typeId, out SessionData data);
        if (data == null)
            return Enumerable.Empty<AlarmInfo>();
        return data.StaleAlarms;
    }

    /// <summary>
    /// Throws PinMapException naming the group, the instrument (empty when null) and the rejected
    /// type ID.
    /// </summary>
    private void ThrowErrorIfTypeIdNotSupported(string typeId)
    {
        if (!State.SessionDataDictionary.ContainsKey(typeId))
            throw new PinMapException(string.Format(ErrorMessages.ChannelGroupDoesNotSupportTypeIdForSession, Id, Instrument?.Name ?? "", typeId));
    }

    private void AddSupportForCustomModelBasedInstrumentTypeIdIfNecessary(string typeId)
    {
        // Adds nothing when the type ID is already present, so calling it again for the same ID is
        // harmless.
        if (      // support for all type ids can be added when the custom model based instrument type is present
              !State.SessionDataDictionary.ContainsKey(typeId)
              && State.SessionDataDictionary.ContainsKey("niCustomModelBasedInstrument"))
        {
            State.TypeIdsAddedForCustomModelBasedInstruments.Add(typeId);
            State.SessionDataDictionary[typeId] = new SessionData(null, null);
        }
    }
    #endregion

    #region Add
    /// <summary>
    /// A duplicate channel ID throws instead of overwriting the existing channel.
    /// </summary>
    internal virtual void AddChannel(Channel channel)
    {
        if (State.Channels.ContainsKey(channel.Id))
            throw new PinMapException(string.Format(ErrorMessages.DuplicateChannelIdOnInstrument, Instrument?.Name ?? "", channel.Id));

        State.Channels.Add(channel.Id, channel);
    }
    #endregion

    #region Constructors

    /// <summary> Initializes a new instance of the NationalInstruments.PinMapFramework.ChannelGroup class. </summary>
    /// <param name="instrument"> The parent instrument. </param>
    /// <param name="typeId"> Type ID of the channel. </param>
    /// <param name="id"> Channel group ID string. </param>
    internal ChannelGroup(Instrument instrument, string typeId, string id)
    {
        // Single-type convenience form; delegates to the multi-type state constructor.
        State = new ChannelGroupState(instrument, typeId, id, new Dictionary<string, Channel>());
    }

    /// <summary> Initializes a new instance of the NationalInstruments.PinMapFramework.ChannelGroup class. </summary>
    /// <param name="instrument"> The parent instrument. </param>
    /// <param name="typeIds"> Type IDs of the instrument. </param>
    /// <param name="id"> Channel group ID string. </param>
    internal ChannelGroup(Instrument instrument, IEnumerable<string> typeIds, string id)
    {
        State = new ChannelGroupState(instrument, typeIds, id, new Dictionary<string, Channel>());
    }

    /// <summary>
    /// Leaves State null; any member that reads State will throw until State is set.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal ChannelGroup()
    {
    }

    [ExcludeFromCodeCoverage]
    internal ChannelGroup(ChannelGroupState state)
    {
        // Copies the state's dictionaries, but the SessionData objects and channels themselves are
        // shared with the source.
        State = new ChannelGroupState(state);
    }
    #endregion

    #region States

    internal class ChannelGroupState
    {
        internal string Id { get; private set; }
        internal Dictionary<string, Channel> Channels { get; private set; }
        internal Instrument Instrument { get; private set; }
        internal SortedDictionary<string, SessionData> SessionDataDictionary { get; private set; }
        internal HashSet<string> TypeIdsAddedForCustomModelBasedInstruments { get; private set; } = new HashSet<string>();
        internal ChannelGroupState(Instrument instrument, string typeId, string id, Dictionary<string, Channel> channels) :
            this(instrument, new[] { typeId }, id, channels)
        {
        }
        internal ChannelGroupState(Instrument instrument, IEnumerable<string> typeIds, string id, Dictionary<string, Channel> channels)
        {
            Instrument = instrument;
            Id = id;
            // The channel dictionary is copied so the caller's dictionary and this group's can
            // change independently.
            Channels = new Dictionary<string, Channel>(channels);
            SessionDataDictionary = new SortedDictionary<string, SessionData>();
            foreach (var typeId in typeIds)
                SessionDataDictionary[typeId] = new SessionData(null, null);
        }

        internal ChannelGroupState(ChannelGroupState originalCopy)
        {
            Instrument = originalCopy.Instrument;
            Id = originalCopy.Id;
            Channels = new Dictionary<string, Channel>(originalCopy.Channels);
            SessionDataDictionary = new SortedDictionary<string, SessionData>(originalCopy.SessionDataDictionary);
            TypeIdsAddedForCustomModelBasedInstruments = new HashSet<string>(originalCopy.TypeIdsAddedForCustomModelBasedInstruments);
        }

        internal void SetChannels(Dictionary<string, Channel> channels)
        {
            Channels = new Dictionary<string, Channel>(channels);
        }

        /// <summary>
        /// The supported type IDs come from the session dictionary keys, so both always stay in
        /// step.
        /// </summary>
        internal IEnumerable<string> TypeIds { get { return SessionDataDictionary.Keys; } }
    }
    #endregion

    #region Properties
    [ExcludeFromCodeCoverage]
    internal ChannelGroupState State { get; private set; }
    #endregion
}
