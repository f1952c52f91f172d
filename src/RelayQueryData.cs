/*
 * Resolves a list of relay names into the channel groups that drive them, then produces per-group
 * session, channel list and relay name data. Construction does all the work: names are split into
 * site and system relays, and each relay is placed in the group of its connected channel. Groups
 * keep the order in which they are first reached. A final pass keeps one relay per channel in each
 * group, and both Generate methods read only that reduced list, index-aligned with the group
 * order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This class is required to use LINQ for performance reasons.")]
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "MSVS bug.")]
    internal class RelayQueryData
    {
        /// <summary>
        /// Source of sites, relay classification and system relays for every lookup during
        /// construction.
        /// </summary>
        private readonly PinMapContext mPinMapContext;

        /// <summary>
        /// Filled by ClassifyRelays through out parameters before any relay is looked up.
        /// </summary>
        private List<string> mSiteRelayNames;
        private List<string> mSystemRelayNames;

        /// <summary>
        /// When true, each newly seen channel group must have an niRelayDriver session, or
        /// construction throws.
        /// </summary>
        private bool mNeedToVerifySessionData;

        /// <summary>
        /// Every relay placed in each group, with repeats that share a channel.
        /// </summary>
        private readonly Dictionary<ChannelGroup, List<Relay>> mChannelGroupToRelayListMap = new Dictionary<ChannelGroup, List<Relay>>();
        /// <summary>
        /// Same groups, reduced to the first relay for each distinct channel; built once after all
        /// relays are added.
        /// </summary>
        private readonly Dictionary<ChannelGroup, List<Relay>> mChannelGroupToUniqueRelayListMap = new Dictionary<ChannelGroup, List<Relay>>();
        /// <summary>
        /// First-seen order of groups; it sets the index of every output array.
        /// </summary>
        private readonly List<ChannelGroup> mChannelGroupOrder = new List<ChannelGroup>();
        
        #region Public Methods

        /// <summary>
        /// The session variant also checks that each group has an niRelayDriver session.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Usage",
            "CA2214:DoNotCallOverridableMethodsInConstructors",
            Justification = "The constructor is only setting its own data.")]
        public static RelayQueryData CreateForSessionQuery(PinMapContext pinMapContext, IList<string> relayNames)
        {
            return new RelayQueryData(pinMapContext, relayNames, true);
        }

        /// <summary>
        /// Skips the session check, so groups without a relay driver session are accepted.
        /// </summary>
        public static RelayQueryData CreateForNoSessionQuery(PinMapContext pinMapContext, IList<string> relayNames)
        {
            return new RelayQueryData(pinMapContext, relayNames, false);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// All data is built here, so a missing relay, an unconnected relay or a missing session
        /// surfaces as an exception from the factory.
        /// </summary>
        private RelayQueryData(PinMapContext pinMapContext, IList<string> relayNames, bool needToVerifySessionData)
        {
            mPinMapContext = pinMapContext;
            mNeedToVerifySessionData = needToVerifySessionData;

            BuildData(relayNames);
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Site relays are added site by site, each site taking every site relay name, then system
        /// relays once each. This order fixes both the group order and which relay is first on a
        /// shared channel. CacheUniqueRelaysPerGroup must run last because it reads the completed
        /// lists.
        /// </summary>
        private void BuildData(IList<string> relayNames)
        {
            ClassifyRelaysIntoSiteRelaysAndSystemRelays(relayNames);

            foreach (Site site in mPinMapContext.Sites)
            {
                foreach (string relayName in mSiteRelayNames)
                {
                    AddRelay(site.GetSiteRelay(relayName));
                }
            }

            foreach (string relayName in mSystemRelayNames)
            {
                AddRelay(mPinMapContext.State.ChannelMap.GetSystemRelay(relayName));
            }

            CacheUniqueRelaysPerGroup();
        }

        /// <summary>
        /// Classifies site and system relays.
        /// </summary>
        /// <param name="relayNames">Names of the relays to classify.</param>
        private void ClassifyRelaysIntoSiteRelaysAndSystemRelays(IList<string> relayNames)
        {
            // Splitting and validating the names is left to PinMapContext; its two out lists drive
            // the loops in BuildData.
            mPinMapContext.ClassifyRelays(
                relayNames,
                out mSiteRelayNames,
                out mSystemRelayNames);
        }

        /// <summary>
        /// A group is registered, and its session checked, only on its first relay; later relays of
        /// the same group skip straight to the append.
        /// </summary>
        private void AddRelay(Relay relay)
        {
            ChannelGroup channelGroup = GetChannelGroupContainingRelay(relay);

            if (!ContainsChannelGroup(channelGroup))
            {
                if (mNeedToVerifySessionData)
                {
                    VerifyChannelGroupHasSessionData(channelGroup, relay);
                }

                AddChannelGroup(channelGroup);
            }

            AddRelayToChannelGroup(channelGroup, relay);
        }

        private static ChannelGroup GetChannelGroupContainingRelay(Relay relay)
        {
            return GetChannelConnectedToRelay(relay).ChannelGroup;
        }

        /// <summary>
        /// A relay with no channel cannot be mapped to a group, so it stops construction with a
        /// message naming the relay and, for site relays, its site.
        /// </summary>
        private static Channel GetChannelConnectedToRelay(Relay relay)
        {
            Channel channel = relay.Channel;

            if (channel == null)
            {
                throw new PinMapException(FormatUnconnectedRelayErrorMessage(relay));
            }

            return channel;
        }

        /// <summary>
        /// The message names the instrument of the relay's channel, which is the instrument whose
        /// group lacks a session.
        /// </summary>
        private static void VerifyChannelGroupHasSessionData(ChannelGroup channelGroup, Relay relay)
        {
            if (channelGroup.GetDriverSession("niRelayDriver") == null)
            {
                throw new PinMapException(String.Format(ErrorMessages.NoSessionSetNIRelayDriverModuleErrorMessage, relay.Channel.Instrument.Name));
            }
        }

        private bool ContainsChannelGroup(ChannelGroup channelGroup)
        {
            return mChannelGroupToRelayListMap.ContainsKey(channelGroup);
        }

        private void AddChannelGroup(ChannelGroup channelGroup)
        {
            mChannelGroupOrder.Add(channelGroup);
            mChannelGroupToRelayListMap.Add(channelGroup, new List<Relay>());
        }

        private void AddRelayToChannelGroup(ChannelGroup channelGroup, Relay relay)
        {
            mChannelGroupToRelayListMap[channelGroup].Add(relay);
        }

        /// <summary>
        /// GroupBy keeps groups in the order their keys first appear, so First() takes the earliest
        /// relay per channel. For example, relays on site0 and site1 that share channel K0 keep
        /// only the site0 relay.
        /// </summary>
        private void CacheUniqueRelaysPerGroup()
        {
            foreach (ChannelGroup channelGroup in mChannelGroupOrder)
            {
                List<Relay> relayList = mChannelGroupToRelayListMap[channelGroup];
                mChannelGroupToUniqueRelayListMap[channelGroup] =
                    relayList.GroupBy(relay => relay.Channel)
                    .Select(relayGroup => relayGroup.First()).ToList();
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// Generates NI-SWITCH Session data.
        /// </summary>
        /// <param name="niSwitchSessions">Output parameter returning NI-SWITCH Session objects.</param>
        /// <param name="niSwitchRelayNames">Output parameter returning the relay channel list for each session.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "MSVS bug.")]
        public void GenerateSessionData(out object[] niSwitchSessions, out string[] niSwitchRelayNames)
        {
            // One entry per group: the niRelayDriver session object and a channel list built from
            // the channel IDs of its unique relays.
            int numberOfChannelGroups = mChannelGroupOrder.Count;
            niSwitchSessions = new object[numberOfChannelGroups];
            niSwitchRelayNames = new string[numberOfChannelGroups];

            for (int i = 0; i < numberOfChannelGroups; i++)
            {
                ChannelGroup channelGroup = mChannelGroupOrder[i];
                niSwitchSessions[i] = channelGroup.GetDriverSession("niRelayDriver");

                var relayDriverIds = GetRelayDriverIdsForUniqueChannelRelays(channelGroup);
                niSwitchRelayNames[i] = ChannelMap.CreateChannelListString(relayDriverIds);
            }
        }

        /// <summary>
        /// Generates RelayDriver data.
        /// </summary>
        /// <param name="relayDriverNames">The relay driver names.</param>
        /// <param name="niSwitchRelayNames">The ni switch relay names.</param>
        /// <param name="siteRelayLists">The site relay lists.</param>
        public void GenerateRelayDriverData(out string[] relayDriverNames, out string[] niSwitchRelayNames, out string[] siteRelayLists)
        {
            // Like GenerateSessionData but returns instrument names instead of sessions, plus a
            // site-qualified relay name list aligned with the channel ID list.
            int numberOfChannelGroups = mChannelGroupOrder.Count;
            relayDriverNames = new string[numberOfChannelGroups];
            niSwitchRelayNames = new string[numberOfChannelGroups];
            siteRelayLists = new string[numberOfChannelGroups];

            for (int i = 0; i < numberOfChannelGroups; i++)
            {
                ChannelGroup channelGroup = mChannelGroupOrder[i];
                relayDriverNames[i] = channelGroup.Instrument.Name;

                var relayDriverIds = GetRelayDriverIdsForUniqueChannelRelays(channelGroup);
                niSwitchRelayNames[i] = ChannelMap.CreateChannelListString(relayDriverIds);

                var siteRelays = GetSiteRelayListForUniqueChannelRelays(channelGroup);
                siteRelayLists[i] = ChannelMap.CreateChannelListString(siteRelays);
            }
        }

        /// <summary>
        /// Gets all relays for a channel group, then select relays with unique channels.
        /// </summary>
        private IEnumerable<string> GetRelayDriverIdsForUniqueChannelRelays(ChannelGroup channelGroup)
        {
            return mChannelGroupToUniqueRelayListMap[channelGroup].Select(RelayToRelayDriverId);
        }

        private IEnumerable<string> GetSiteRelayListForUniqueChannelRelays(ChannelGroup channelGroup)
        {
            return mChannelGroupToUniqueRelayListMap[channelGroup].Select(RelayToSiteRelayString);
        }

        private static string FormatUnconnectedRelayErrorMessage(Relay relay)
        {
            var siteRelay = relay as SiteRelay;
            if (siteRelay == null)
            {
                return string.Format(ErrorMessages.NoChannelConnectedToSystemRelayErrorMessage,
                    relay.Name);
            }

            return string.Format(ErrorMessages.NoChannelConnectedToSiteRelayErrorMessage,
                relay.Name, siteRelay.Site.SiteNumber);
        }

        private static string RelayToRelayDriverId(Relay relay)
        {
            return relay.Channel.Id;
        }

        /// <summary>
        /// Picks the overload by runtime type: site relays get a site prefix, and any other relay
        /// is handed to the SystemRelay form.
        /// </summary>
        private static string RelayToSiteRelayString(Relay relay)
        {
            var siteRelay = relay as SiteRelay;
            var systemRelay = relay as SystemRelay;
            return (siteRelay != null
                           ? RelayToSiteRelayString(siteRelay)
                           : RelayToSiteRelayString(systemRelay));
        }

        /// <summary>
        /// Site 2 and relay K1 give "site2/K1".
        /// </summary>
        private static string RelayToSiteRelayString(SiteRelay siteRelay)
        {
            return "site" + siteRelay.Site.SiteNumber + "/" + siteRelay.Name;
        }

        private static string RelayToSiteRelayString(SystemRelay systemRelay)
        {
            return systemRelay.Name;
        }

        #endregion
    }
}
