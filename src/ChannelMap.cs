using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// The pins, relays, instruments, sites and connections of one pin map file, with the sessions
    /// and data that the contexts created from it share.
    /// </summary>
    public class ChannelMap
    {
        /// <summary>
        /// Holds the sites and system pins and relays, which the readers fill in through this
        /// object's Create and Add members.
        /// </summary>
        internal ChannelMapState State { get; private set; }

        internal class ChannelMapState
        {
            internal List<Site> SitesInOrder { get; } = new List<Site>();

            internal Dictionary<string, SystemPin> SystemPins { get; } = new Dictionary<string, SystemPin>();

            internal Dictionary<string, SystemRelay> SystemRelays { get; } = new Dictionary<string, SystemRelay>();

            internal SwitchExecutiveRouteNameData SwitchExecutiveCachedData { get; set; }
        }

        /// <summary>Gets the path of the pin map file.</summary>
        public string Path { get; }

        /// <summary>Gets the pin and pin group definitions.</summary>
        public PinDefinitions PinDefinitions { get; }

        /// <summary>Gets the relay, relay group and relay configuration definitions.</summary>
        public RelayDefinitions RelayDefinitions { get; }

        /// <summary>Gets the instruments, multiplexers and Switch Executive virtual devices.</summary>
        public TesterConfiguration TesterConfiguration { get; }

        /// <summary>Gets every site of the pin map file, in file order.</summary>
        public ICollection<Site> Sites => State.SitesInOrder;

        /// <summary>Gets the names of all DUT pins and system pins.</summary>
        public IList<string> PinNames { get; }

        /// <summary>Gets the names of all site relays and system relays.</summary>
        public IList<string> RelayNames { get; }

        internal IAlarmsInterface AlarmsInterface { get; }

        /// <summary>Gets the low-level alarm accessor (the in-memory stand-in) under AlarmsInterface.</summary>
        internal InMemoryLowLevelAlarmsAccessor AlarmsAccessor { get; } = new InMemoryLowLevelAlarmsAccessor();

        internal ConcurrentDictionary<string, object> GlobalDataDictionary { get; } = new ConcurrentDictionary<string, object>();

        internal Dictionary<string, object[]> SiteDataDictionary { get; } = new Dictionary<string, object[]>();

        internal IDictionary<object, ulong> NIDCPowerAlarmSessions { get; } = new ConcurrentDictionary<object, ulong>();

        internal IDictionary<string, bool> SessionsCreatedInCodeModuleExecutingInLabViewDevelopmentSystem { get; } = new ConcurrentDictionary<string, bool>();

        internal PinAlarmDataCache PinAlarmDataCache { get; } = new PinAlarmDataCache();

        internal IDictionary<ulong, object> NIDCPowerDotNetSessions { get; } = new ConcurrentDictionary<ulong, object>();

        internal IDictionary<ulong, object> NIRfsaDotNetSessions { get; } = new ConcurrentDictionary<ulong, object>();

        internal IDictionary<ulong, object> NIRfsgDotNetSessions { get; } = new ConcurrentDictionary<ulong, object>();

        internal IDictionary<ulong, object> NIDigitalPatternDotNetSessions { get; } = new ConcurrentDictionary<ulong, object>();

        internal IDictionary<ulong, object> NIRfmxDotNetSessions { get; } = new ConcurrentDictionary<ulong, object>();

        internal IDictionary<ulong, object> NIRfpmDotNetSessions { get; } = new ConcurrentDictionary<ulong, object>();

        internal IDictionary<ulong, object> NIDmmDotNetSessions { get; } = new ConcurrentDictionary<ulong, object>();

        internal IDictionary<ulong, object> NIScopeDotNetSessions { get; } = new ConcurrentDictionary<ulong, object>();

        internal IDictionary<ulong, object> NIFGenDotNetSessions { get; } = new ConcurrentDictionary<ulong, object>();

        internal IDictionary<ulong, object> NIRelayDriverDotNetSessions { get; } = new ConcurrentDictionary<ulong, object>();

        private readonly ConcurrentDictionary<string, PinQueryData> mPinQueryDataCache = new ConcurrentDictionary<string, PinQueryData>();

        private readonly ConcurrentDictionary<string, IList<IAlarmSessionInformation>> mAlarmSessionInformationCache = new ConcurrentDictionary<string, IList<IAlarmSessionInformation>>();

        /// <summary>
        /// Reads every site of the pin map file at <paramref name="path"/>: definitions first, then the
        /// tester configuration, the sites and their system pins and relays, and last the connections.
        /// </summary>
        internal ChannelMap(string path)
            : this(path, new DefaultObjectCreator())
        {
        }

        internal ChannelMap(string path, IPinMapObjectCreator objectCreator)
        {
            State = new ChannelMapState();
            AlarmsInterface = new AlarmsInterface(AlarmsAccessor);
            Path = path;
            PinDefinitions = new PinDefinitions(path, objectCreator);
            RelayDefinitions = new RelayDefinitions(path, objectCreator);
            PinNames = PinDefinitions.DUTPinDefinitions.Concat(PinDefinitions.SystemPinDefinitions).Select(definition => definition.Name).ToList();
            RelayNames = RelayDefinitions.SiteRelayDefinitions.Concat(RelayDefinitions.SystemRelayDefinitions).Select(definition => definition.Name).ToList();
            TesterConfiguration = new TesterConfiguration(path, objectCreator, new ModelBasedLibrariesProvider().CreateNewInstrumentLibraryAccessor());

            var reader = objectCreator.CreateXmlFileReader(path);
            var siteFilter = new AllSitesAreValidSiteFilter();
            reader.ReadSites(this, objectCreator, siteFilter);
            foreach (var systemPinDefinition in PinDefinitions.SystemPinDefinitions)
            {
                State.SystemPins.Add(systemPinDefinition.Name, new SystemPin(systemPinDefinition, Sites));
            }

            foreach (var systemRelayDefinition in RelayDefinitions.SystemRelayDefinitions)
            {
                State.SystemRelays.Add(systemRelayDefinition.Name, new SystemRelay(systemRelayDefinition, Sites));
            }

            reader.ReadConnections(this, objectCreator, siteFilter);

            // Instruments that share a group name are joined once their pins are connected.
            if (!TesterConfiguration.DCPowerLegacyMode)
            {
                new DCPowerChannelGroupCreator(objectCreator, TesterConfiguration).ReplaceGroupableInstrumentsWithGroupedInstruments();
            }

            new GroupedInstrumentCreator<NIDigitalPatternInstrument, NIDigitalPatternInstrument>(objectCreator, name => new NIDigitalPatternInstrument(name), TesterConfiguration).ReplaceGroupableInstrumentsWithGroupedInstruments();
            new GroupedInstrumentCreator<NIScopeInstrument, NIScopeInstrument>(objectCreator, name => new NIScopeInstrument(name), TesterConfiguration).ReplaceGroupableInstrumentsWithGroupedInstruments();

            State.SwitchExecutiveCachedData = SwitchExecutiveRouteNameData.CreateCachedDataForSwitchExecutiveRouteNames(this);
        }

        /// <summary>Gets the site with the given number, or null.</summary>
        public Site GetSite(int siteNumber)
        {
            return State.SitesInOrder.FirstOrDefault(site => site.SiteNumber == siteNumber);
        }

        /// <summary>Gets the system pin with the given name, or null.</summary>
        public SystemPin GetSystemPin(string pinName)
        {
            return State.SystemPins.TryGetValue(pinName, out var systemPin) ? systemPin : null;
        }

        /// <summary>Gets the system relay with the given name, or null.</summary>
        public SystemRelay GetSystemRelay(string relayName)
        {
            return State.SystemRelays.TryGetValue(relayName, out var systemRelay) ? systemRelay : null;
        }

        /// <summary>
        /// Creates a site with a DUT pin for every DUT pin definition and a site relay for every site
        /// relay definition.
        /// </summary>
        public void CreateSite(int siteNumber, IPinMapObjectCreator objectCreator)
        {
            var site = new Site(siteNumber, this);
            foreach (var dutPinDefinition in PinDefinitions.DUTPinDefinitions)
            {
                site.AddDUTPin(objectCreator.CreateDUTPin(dutPinDefinition, site));
            }

            foreach (var siteRelayDefinition in RelayDefinitions.SiteRelayDefinitions)
            {
                site.AddSiteRelay(new SiteRelay(siteRelayDefinition, site));
            }

            State.SitesInOrder.Add(site);
        }

        /// <summary>Splits the pin names into DUT pin names and system pin names.</summary>
        internal void ClassifyPins(IEnumerable<string> pinNames, out List<string> dutPinNames, out List<string> systemPinNames)
        {
            var names = pinNames.ToList();
            systemPinNames = names.Where(PinDefinitions.ContainsSystemPin).ToList();
            dutPinNames = names.Where(name => !PinDefinitions.ContainsSystemPin(name)).ToList();
        }

        /// <summary>Connects a DUT pin directly to a channel.</summary>
        public void AddConnection(DUTPin dutPin, Channel channel, ConnectionDeembeddingFile deembeddingFile)
        {
            ConnectPinToChannel(dutPin, channel, deembeddingFile, null, null);
        }

        /// <summary>Connects a DUT pin to a channel through a multiplexer route.</summary>
        public void AddConnectionWithMultiplexer(DUTPin dutPin, Channel channel, ConnectionDeembeddingFile deembeddingFile, MultiplexerRoute multiplexerRoute)
        {
            ConnectPinToChannel(dutPin, channel, deembeddingFile, multiplexerRoute, null);
        }

        /// <summary>Connects a pin to a channel through a Switch Executive virtual device.</summary>
        public static void AddConnectionWithSwitchExecutiveVirtualDevice(Pin pin, Channel channel, ConnectionDeembeddingFile deembeddingFile, SwitchExecutiveVirtualDevice switchExecutiveVirtualDevice)
        {
            ConnectPinToChannel(pin, channel, deembeddingFile, null, switchExecutiveVirtualDevice);
            switchExecutiveVirtualDevice.AddPin(pin);
        }

        /// <summary>Connects a system pin to a channel.</summary>
        public static void AddSystemConnection(SystemPin systemPin, Channel channel, ConnectionDeembeddingFile deembeddingFile)
        {
            ConnectPinToChannel(systemPin, channel, deembeddingFile, null, null);
        }

        /// <summary>Connects a site relay to a channel.</summary>
        public static void AddRelayConnection(SiteRelay siteRelay, Channel channel)
        {
            siteRelay.Channel = channel;
            channel.AddRelay(siteRelay);
        }

        /// <summary>Connects a system relay to a channel.</summary>
        public static void AddSystemRelayConnection(SystemRelay systemRelay, Channel channel)
        {
            systemRelay.Channel = channel;
            channel.AddRelay(systemRelay);
        }

        /// <summary>Points a pin at a channel with the given route, and adds the pin to the channel.</summary>
        internal static void ConnectPinToChannel(Pin pin, Channel channel, ConnectionDeembeddingFile deembeddingFile, MultiplexerRoute multiplexerRoute, SwitchExecutiveVirtualDevice switchExecutiveVirtualDevice)
        {
            pin.Channel = channel;
            pin.ConnectionDeembeddingFile = deembeddingFile;
            pin.MultiplexerRoute = multiplexerRoute;
            pin.SwitchExecutiveVirtualDevice = switchExecutiveVirtualDevice;
            channel.AddPin(pin);
        }

        /// <summary>Stores a session on the named channel group of an instrument.</summary>
        internal void SetInstrumentSession(string instrumentName, string instrumentTypeId, string channelGroupId, object session, AlarmInfo alarmInfo)
        {
            TesterConfiguration.GetInstrument(instrumentName).GetChannelGroup(channelGroupId).SetDriverSession(instrumentTypeId, session, alarmInfo);
        }

        internal bool TryGetCachedPinQueryData(string instrumentTypeId, IEnumerable<int> siteNumbers, IEnumerable<string> pinNames, out PinQueryData pinQueryData)
        {
            return mPinQueryDataCache.TryGetValue(CreatePinQueryDataKey(instrumentTypeId, siteNumbers, pinNames), out pinQueryData);
        }

        internal void CachePinQueryData(PinQueryData pinQueryData)
        {
            mPinQueryDataCache[CreatePinQueryDataKey(pinQueryData.InstrumentTypeId, pinQueryData.SiteNumbers, pinQueryData.PinNames)] = pinQueryData;
        }

        private static string CreatePinQueryDataKey(string instrumentTypeId, IEnumerable<int> siteNumbers, IEnumerable<string> pinNames)
        {
            return instrumentTypeId + "|" + string.Join(",", siteNumbers) + "|" + string.Join(",", pinNames);
        }

        internal bool TryGetCachedAlarmSessionInformation(IEnumerable<int> siteNumbers, out IList<IAlarmSessionInformation> alarmSessionInformation)
        {
            return mAlarmSessionInformationCache.TryGetValue(string.Join(",", siteNumbers), out alarmSessionInformation);
        }

        internal void CacheAlarmSessionInformation(IEnumerable<int> siteNumbers, IList<IAlarmSessionInformation> alarmSessionInformation)
        {
            mAlarmSessionInformationCache[string.Join(",", siteNumbers)] = alarmSessionInformation;
        }

        internal void ClearCachedAlarmInformation()
        {
            mAlarmSessionInformationCache.Clear();
        }

        /// <summary>Joins items into one comma-separated list.</summary>
        public static string CombineItemsIntoCommaSeparatedList(IEnumerable<string> items)
        {
            return string.Join(",", items);
        }

        /// <summary>Joins channel, pin or relay ids into one channel list.</summary>
        public static string CreateChannelListString(IEnumerable<string> ids)
        {
            return CombineItemsIntoCommaSeparatedList(ids);
        }

        /// <summary>Splits a comma-separated list into its trimmed, non-empty items.</summary>
        public static IEnumerable<string> GetItemsInCommaSeparatedList(string list)
        {
            return list.Split(',').Select(item => item.Trim()).Where(item => item.Length > 0);
        }

        /// <summary>Splits a comma-separated list of site numbers, such as "0, 1", into its site numbers.</summary>
        public static IEnumerable<string> GetIndividualSiteNumbersFromConcatenatedSiteNumberString(string concatenatedSiteNumbers)
        {
            return GetItemsInCommaSeparatedList(concatenatedSiteNumbers);
        }

        /// <summary>Checks that a name is a valid C identifier: a letter or underscore, then letters, digits or underscores.</summary>
        public static bool IsValidCIdentifier(string name)
        {
            return Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_]*$");
        }
    }
}
