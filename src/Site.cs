using NationalInstruments.PinMapFramework.Properties;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace NationalInstruments.PinMapFramework;

/// <summary>
/// The Site class contains a representation of a PREA site.
/// </summary>
public class Site
{
    #region property
    /// <summary>
    /// Holds the pin, relay and site data; every public member reads through it, so the
    /// two-argument constructor or the SiteState constructor must run before any of them is used.
    /// </summary>
    internal SiteState State { get; private set; }

    /// <summary>
    /// The number of the site this object is representing.
    /// </summary>
    public virtual int SiteNumber
    {
        get { return State.SiteNumber; }
    }

    /// <summary>
    /// Gets a list of all DUTPin objects for this site. Each DUTPin that is returned
    /// is unique. There isn't a DUTPin name and site number pair more than one time.
    /// </summary>
    public virtual IEnumerable<DUTPin> DUTPins
    {
        get
        {
            // Flattens the per-name lists, so a name shared by several DUT pins yields every one
            // of them.
            return State.DUTPins.Values.SelectMany(pin => pin);
        }
    }

    /// <summary>
    /// Gets a list of all SiteRelay objects for this site. Each SiteRelay that is
    /// returned is unique.
    /// </summary>
    public virtual ICollection<SiteRelay> SiteRelays
    {
        get
        {
            return State.SiteRelays.Values;
        }
    }

    /// <summary>
    /// The pin map that this site belongs to. 
    /// </summary>
    public virtual ChannelMap ChannelMap
    {
        get
        {
            return State.ChannelMap;
        }
    }

    /// <summary>
    /// Gets a list of all SystemPin objects for this site. 
    /// </summary>
    public virtual ICollection<SystemPin> SystemPins
    {
        get
        {
            return State.SystemPins.Values;
        }
    }

    /// <summary>
    /// Gets a list of all SystemRelay objects for this site. 
    /// </summary>
    public virtual ICollection<SystemRelay> SystemRelays
    {
        get
        {
            return State.SystemRelays.Values;
        }
    }
    #endregion

    #region public
    /// <summary>
    /// Gets a DUTPin object from this site.
    /// </summary>
    /// <param name="pinName">The name of the DUT pin to get.</param>
    /// <param name="instrumentTypeId">The instrument type id.  Examples include
    /// "niDigital" and "niModDCPower".  See the documentation of any instrument
    /// driver function to obtain the instrument type id an instrument supports.</param>
    /// <exception cref="PinMapException">
    /// There is no DUT pin with the specified name and with a channel group that supports the 
    /// specified instrument type id in the pin map.
    /// </exception>
    /// <returns>A DUTPin with the specified name that has a channel group that supports the 
    /// specified instrument type id, or null if there is no DUT pin with the specified name.</returns>
    public virtual DUTPin? GetDUTPin(string pinName, string instrumentTypeId)
    {
        ICollection<DUTPin> dutPins = GetDUTPins(pinName);

        // An unknown name returns null, while a known name with no matching channel group throws
        // below.
        if (!dutPins.Any())
        {
            return null;
        }

        foreach (DUTPin pin in dutPins)
        {
            // Throws PinMapException when a pin has no channel, so an unconnected pin aborts the
            // search even if a later pin would match.
            if (GetChannelGroupContainingPin(pin).SupportsTypeId(instrumentTypeId))
            {
                return pin;
            }
        }

        throw new PinMapException(string.Format(ErrorMessages.DUTPinWithInstrumentTypeIdDoesNotExist, pinName, SiteNumber, instrumentTypeId));
    }

    private static ChannelGroup GetChannelGroupContainingPin(Pin pin)
    {
        return GetChannelConnectedToPin(pin).ChannelGroup;
    }

    private static Channel GetChannelConnectedToPin(Pin pin)
    {
        var channelConnectedToPin = pin.Channel;
        if (channelConnectedToPin == null)
        {
            throw new PinMapException(FormatUnconnectedPinErrorMessage(pin));
        }

        return channelConnectedToPin;
    }

    private static string FormatUnconnectedPinErrorMessage(Pin pin)
    {
        // Only a DUT pin carries a site number to put in the message; any other pin is reported by
        // name alone.
        if (pin is not DUTPin dutPin)
        {
            return string.Format(ErrorMessages.NoChannelConnectedToSystemPinErrorMessage, pin.Name);
        }
        return string.Format(ErrorMessages.NoChannelConnectedToDUTPinErrorMessage, pin.Name, dutPin.Site.SiteNumber);
    }

    /// <summary>
    /// Gets all DUTPin objects from this site that have the specified name in the pin map.
    /// </summary>
    /// <param name="pinName">The name of the DUT pin to get.</param>
    public virtual ICollection<DUTPin> GetDUTPins(string pinName)
    {
        if (!State.DUTPins.TryGetValue(pinName, out var pins))
        {
            // A fresh empty list each time, so a caller adding to it never changes the site's
            // data.
            return new List<DUTPin>();
        }

        // This is the site's own list, so changes made by a caller show up in later lookups.
        return pins;
    }

    /// <summary>
    /// Gets a SystemPin with the specified name.
    /// </summary>
    /// <param name="pinName">The name of the system pin to get.</param>
    public virtual SystemPin? GetSystemPin(string pinName)
    {
        State.SystemPins.TryGetValue(pinName, out SystemPin? systemPin);

        return systemPin;
    }

    /// <summary>
    /// Gets a DUTPin or SystemPin with the specified name from this site.
    /// </summary>
    /// <param name="pinName">The name of the DUT or System pin to get.</param>
    /// <returns>A Pin with the specified name, or null if there is no DUT or System pin
    /// with the specified name.</returns>
    public virtual Pin? GetPin(string pinName)
    {
        ICollection<DUTPin> dutPins = GetDUTPins(pinName);

        // DUT pins win over a system pin of the same name, and only the first DUT pin is returned.
        if (dutPins.Any())
        {
            return dutPins.First();
        }

        return GetSystemPin(pinName);
    }

    /// <summary>
    /// Gets a DUTPin objects or SystemPin with the specified name from this site.
    /// </summary>
    /// <param name="pinName">The name of the DUT or System pin to get.</param>
    /// <returns>The Pins with the specified name, or null if there is no DUT or System pin
    /// with the specified name.</returns>
    public virtual IEnumerable<Pin>? GetPins(string pinName)
    {
        // Cast and ToList copy the DUT pins into a new list, so the result is not the site's own
        // list.
        List<Pin> pins = GetDUTPins(pinName).Cast<Pin>().ToList();

        if (pins.Any())
        {
            return pins;
        }

        SystemPin? systemPin = GetSystemPin(pinName);
        if (systemPin != null)
        {
            return new List<Pin> { systemPin };
        }

        return null;
    }

    /// <summary>
    /// Gets a SiteRelay with the specified name.
    /// </summary>
    /// <param name="relayName">The name of the SiteRelay to get.</param>
    public virtual SiteRelay? GetSiteRelay(string relayName)
    {
        State.SiteRelays.TryGetValue(relayName, out SiteRelay? siteRelay);

        return siteRelay;
    }

    /// <summary>
    /// Gets a SystemRelay with the specified name.
    /// </summary>
    /// <param name="relayName">The name of the SystemRelay to get.</param>
    public virtual SystemRelay? GetSystemRelay(string relayName)
    {
        State.SystemRelays.TryGetValue(relayName, out SystemRelay? systemRelay);

        return systemRelay;
    }

    /// <summary>
    /// Gets a SiteRelay or SystemRelay with the specified name.
    /// </summary>
    /// <param name="relayName">The name of the SiteRelay or SystemRelay to get.</param>
    public virtual Relay? GetRelay(string relayName)
    {
        // Site relays take priority over system relays with the same name.
        Relay? relay = GetSiteRelay(relayName);

        if (relay != null)
        {
            return relay;
        }

        return GetSystemRelay(relayName);
    }

    /// <summary>
    /// Get a list of site numbers that are connected to pins or relays when they are used.
    /// The resultant list is always in ascending order.
    /// </summary>
    /// <param name="pinAndRelayNames">The pin and/or relay names to query.</param>
    /// <returns></returns>
    public virtual IList<int> GetLinkedSiteNumbers(IEnumerable<string> pinAndRelayNames)
    {
        // The order of the names is kept, so the same names in a different order make a different
        // cache key and a separate cache entry.
        IList<string> names = pinAndRelayNames as IList<string> ?? pinAndRelayNames.ToList();
        HashSet<string> bfsParamSet = new(names);

        // Names are joined with a newline, so a name that itself holds a newline can give the same
        // key as a different set of names.
        string key = string.Join("\n", names);
        // A cached result is the same list instance each time, so a caller that changes it changes
        // later results too.
        if (mLinkedSiteNumbersDictionary.TryGetValue(key, out IList<int>? linkedSiteNumbers))
        {
            return linkedSiteNumbers;
        }

        // Perform BFS to obtain site list.
        HashSet<Site> sitesCollected = new();
        Queue<Site> queue = new();
        queue.Enqueue(this);
        // Stops early once every site in the channel map has been reached, since no more sites can
        // be added.
        while (queue.Count > 0 && sitesCollected.Count != ChannelMap.Sites.Count)
        {
            var curSite = queue.Dequeue();
            // Merges the sites this site links to with those already found; only the newly found
            // ones are queued below, so no site is queued twice.
            var curSiteLinkedSites = new HashSet<Site>(curSite.GetDirectlyLinkedSites(bfsParamSet).Union(sitesCollected));
            foreach (var site in curSiteLinkedSites.Except(sitesCollected))
            {
                queue.Enqueue(site);
            }
            sitesCollected = curSiteLinkedSites;
        }

        // Intersecting with ChannelMap.Sites keeps that list's order, which is where the ascending
        // order stated above comes from.
        linkedSiteNumbers = ChannelMap.Sites.Intersect(sitesCollected).Select(site => site.SiteNumber).ToList();
        mLinkedSiteNumbersDictionary[key] = linkedSiteNumbers;

        return linkedSiteNumbers;
    }

    /// <summary>
    /// Cache of results by name key; it is never cleared, so pins or relays added after a query do
    /// not change the cached answer.
    /// </summary>
    private readonly Dictionary<string, IList<int>> mLinkedSiteNumbersDictionary = new();
    #endregion

    #region internal
    internal Site(int siteNumber, ChannelMap channelMap)
    {
        State = new SiteState(new Dictionary<string, List<DUTPin>>(), new Dictionary<string, SystemPin>(), new Dictionary<string, SiteRelay>(), new Dictionary<string, SystemRelay>(), siteNumber, channelMap);
    }

    /// <summary>
    /// Several DUT pins may share a name, so they are kept as a list under that name.
    /// </summary>
    internal virtual void AddDUTPin(DUTPin dutPin)
    {
        //The DUT pins are grouped by name. If we get a new pin that already exists in the
        //cache then we want to add it to that list otherwise we need to create a new list.
        //so that lists of pins from different sites can more easily be compared. 
        if (State.DUTPins.ContainsKey(dutPin.Name))
        {
            State.DUTPins[dutPin.Name].Add(dutPin);
        }
        else
        {
            State.DUTPins.Add(dutPin.Name, new List<DUTPin> { dutPin });
        }
    }

    internal virtual void AddSystemPin(SystemPin systemPin)
    {
        // Dictionary.Add throws on a duplicate name, so each system pin name may appear only once
        // per site; the same holds for the relays below.
        State.SystemPins.Add(systemPin.Name, systemPin);
    }

    internal virtual void AddSiteRelay(SiteRelay siteRelay)
    {
        State.SiteRelays.Add(siteRelay.Name, siteRelay);
    }

    internal virtual void AddSystemRelay(SystemRelay systemRelay)
    {
        State.SystemRelays.Add(systemRelay.Name, systemRelay);
    }

    /// <summary>
    /// Sites reached in one step from this site through the given names; the result always includes
    /// this site.
    /// </summary>
    private IEnumerable<Site> GetDirectlyLinkedSites(HashSet<string> pinAndRelayNames)
    {
        HashSet<Site> linkedSites = new() { this };
        HashSet<ChannelGroup> processedChannelGroups = new();

        // Perform an early termination if all sites are added
        foreach (string name in pinAndRelayNames)
        {
            // Once every site is linked, the remaining names cannot add any more.
            if (linkedSites.Count() == ChannelMap.Sites.Count)
            {
                return linkedSites;
            }

            IEnumerable<Pin>? pins = GetPins(name);
            if (pins != null)
            {
                foreach (var pin in pins)
                {
                    CollectLinkedSites(pin, linkedSites, processedChannelGroups, pinAndRelayNames);
                }
            }
            else
            {
                Relay? relay = GetRelay(name);
                if (relay != null)
                {
                    CollectLinkedSites(relay, linkedSites);
                }
                else
                {
                    // A name that is neither a pin nor a relay on this site throws, even if other
                    // sites know it.
                    throw new PinMapArgumentException(string.Format(ErrorMessages.PinOrRelayDoesNotExistErrorMessage, name), "pins");
                }
            }
        }

        return linkedSites;
    }

    /// <summary>
    /// A pin links the sites it belongs to, plus the sites of any requested pin on the same channel
    /// group or on the same switch virtual device.
    /// </summary>
    private static void CollectLinkedSites(Pin pin, HashSet<Site> linkedSites, HashSet<ChannelGroup> processedChannelGroups, HashSet<string> pinAndRelayNames)
    {
        linkedSites.UnionWith(pin.Sites);

        var channelGroupConnectedToPin = pin.Channel?.ChannelGroup;
        // A pin with no channel only adds its own sites; each channel group is scanned once per
        // call.
        if (channelGroupConnectedToPin == null || processedChannelGroups.Contains(channelGroupConnectedToPin))
        {
            return;
        }

        foreach (var channel in channelGroupConnectedToPin.Channels)
        {
            foreach (Pin linkedPin in channel.Pins.Where(p => pinAndRelayNames.Contains(p.Name)))
            {
                linkedSites.UnionWith(linkedPin.Sites);
            }
        }

        // Last step, we need to consider the situation when pin or its SEVD are passed as parameters
        if (pin.SwitchExecutiveVirtualDevice != null)
        {
            foreach (Pin pinN in pin.SwitchExecutiveVirtualDevice.Pins.Where(p => pinAndRelayNames.Contains(p.Name)))
            {
                linkedSites.UnionWith(pinN.Sites);
            }
        }

        processedChannelGroups.Add(channelGroupConnectedToPin);
    }

    private static void CollectLinkedSites(Relay relay, HashSet<Site> linkedSites)
    {
        // A relay with no channel links only its own sites; otherwise it links every relay on that
        // channel.
        var connectedRelays = relay.Channel == null ? relay.Sites : relay.Channel.Relays.SelectMany(rly => rly.Sites);
        linkedSites.UnionWith(connectedRelays);
    }
    #endregion

    #region constructor
    [ExcludeFromCodeCoverage]
    internal Site()
    {
        // This empty constructor is required for unit testing
    }

    [ExcludeFromCodeCoverage]
    internal Site(SiteState siteState)
    {
        // Copies the dictionaries, so changes to the given state after this point do not reach
        // this site.
        State = new(siteState.DUTPins, siteState.SystemPins, siteState.SiteRelays, siteState.SystemRelays, siteState.SiteNumber, siteState.ChannelMap);
    }
    #endregion

    internal class SiteState
    {
        internal Dictionary<string, List<DUTPin>> DUTPins { get; private set; }

        internal Dictionary<string, SystemPin> SystemPins { get; private set; }

        internal Dictionary<string, SiteRelay> SiteRelays { get; private set; }

        internal Dictionary<string, SystemRelay> SystemRelays { get; private set; }

        internal int SiteNumber { get; private set; }

        internal ChannelMap ChannelMap { get; private set; }

        internal SiteState(Dictionary<string, List<DUTPin>> dutPins, Dictionary<string, SystemPin> systemPins, Dictionary<string, SiteRelay> siteRelays, Dictionary<string, SystemRelay> systemRelays, int siteNumber, ChannelMap channelMap)
        {
            // Copies the outer dictionaries only; the DUT pin lists inside are shared with the
            // caller.
            DUTPins = new Dictionary<string, List<DUTPin>>(dutPins);
            SystemPins = new Dictionary<string, SystemPin>(systemPins);
            SiteRelays = new Dictionary<string, SiteRelay>(siteRelays);
            SystemRelays = new Dictionary<string, SystemRelay>(systemRelays);
            SiteNumber = siteNumber;
            ChannelMap = channelMap;
        }

        internal void SetPins(Dictionary<string, List<DUTPin>> dutPins, Dictionary<string, SystemPin> systemPins)
        {
            DUTPins = new Dictionary<string, List<DUTPin>>(dutPins);
            SystemPins = new Dictionary<string, SystemPin>(systemPins);
        }

        internal void SetRelays(Dictionary<string, SiteRelay> siteRelays, Dictionary<string, SystemRelay> systemRelays)
        {
            SiteRelays = new Dictionary<string, SiteRelay>(siteRelays);
            SystemRelays = new Dictionary<string, SystemRelay>(systemRelays);
        }
    }
}
