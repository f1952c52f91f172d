/*
 * Builds, for one pin query, a grouping of pins into channel groups and turns that grouping into
 * the parallel arrays that session, instrument, de-embedding and measurement callers index by
 * group position. The static factories all go through Create, which locks the channel map and
 * either returns a cached instance or has Init build and cache a new one. BuildData splits the
 * names into DUT and system pins, adds DUT pins site by site and then system pins, and finally
 * derives per-group lists with one pin per channel. Every Generate, Verify and index method
 * afterwards walks mChannelGroupOrder, so element i of each output always refers to the same
 * channel group.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Collections.Generic;
using System;
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    internal class PinQueryData
    {
        /// <summary>
        /// With this type id, DUT pins are taken as the first match from GetDUTPins instead of a
        /// type-specific lookup, and the type check in VerifyChannelGroupIsCorrectType is skipped
        /// unless a session check is also required.
        /// </summary>
        private const string SpecialAnyInstrumentTypeId = "niAnyInstrument";

        /// <summary>
        /// Holds every pin added to each group, including several pins that land on the same
        /// channel, in the order AddPin saw them.
        /// </summary>
        protected readonly Dictionary<ChannelGroup, List<Pin>> mChannelGroupToPinListMap =
            new Dictionary<ChannelGroup, List<Pin>>();

        /// <summary>
        /// Filled only by CacheUniquePinsPerGroup after all pins are added; each list keeps the
        /// first pin seen for each distinct Channel, and these lists set the expected measurement
        /// sizes.
        /// </summary>
        protected readonly Dictionary<ChannelGroup, List<Pin>> mChannelGroupToUniquePinListMap =
            new Dictionary<ChannelGroup, List<Pin>>();

        /// <summary>
        /// Groups in the order they were first met; position in this list is the group index used
        /// by every output array.
        /// </summary>
        protected readonly List<ChannelGroup> mChannelGroupOrder = new List<ChannelGroup>();
        
        protected ChannelMap mChannelMap;

        protected List<string> mDutPinNames;
        
        private List<string> mSystemPinNames;
        /// <summary>
        /// Largest unique-pin count of any group, used as the expected second dimension of
        /// two-dimensional measurement data.
        /// </summary>
        private int mMaximumUniquePinsPerChannelGroup;
        protected PinMapErrorMessageInformation mErrorMessageInformation;

        internal string InstrumentTypeId { get; private set; }

        internal IList<string> PinNames { get; private set; }

        internal int[] SiteNumbers { get; private set; }

        /// <summary>
        /// True only when a type id is given and a session is required; it also has to match for a
        /// cached instance to be reused.
        /// </summary>
        internal bool NeedToVerifyChannelGroupTypeInformation { get; set; }

        /// <summary>
        /// A single pin with the any-instrument id and no session requirement, so neither the type
        /// check nor the session check runs.
        /// </summary>
        public static PinQueryData CreateForNoSessionPinQuery(
            PinMapContext pinMapContext,
            string pinName)
        {
            return Create<PinQueryData>(
                pinMapContext,
                SpecialAnyInstrumentTypeId,
                new[] { pinName },
                false);
        }

        /// <summary>
        /// No session is required, but a specific type id still makes every pin's channel group
        /// pass SupportsTypeId.
        /// </summary>
        public static PinQueryData CreateForNoSessionSpecificInstrumentTypePinQuery(
            PinMapContext pinMapContext,
            string instrumentTypeId,
            string[] pinNames)
        {
            return Create<PinQueryData>(
                pinMapContext,
                instrumentTypeId,
                pinNames,
                false);
        }

        /// <summary>
        /// With a non-null type id this turns on both the type check and the per-group session
        /// check.
        /// </summary>
        public static PinQueryData CreateForSpecificInstrumentTypePinQuery(
            PinMapContext pinMapContext,
            string instrumentTypeId,
            IList<string> pinNames)
        {
            return Create<PinQueryData>(
                pinMapContext,
                instrumentTypeId,
                pinNames,
                true);
        }

        /// <summary>
        /// A null type id takes each DUT pin's first match and skips both the type and the session
        /// checks.
        /// </summary>
        public static PinQueryData CreateForDeembeddingData(PinMapContext pinMapContext, string[] pinNames)
        {
            return Create<PinQueryData>(
                pinMapContext,
                null,
                pinNames,
                false);
        }

        /// <summary>
        /// The lock on the channel map makes the cache lookup, the build and the store one step, so
        /// concurrent callers with the same key do not interleave them.
        /// </summary>
        protected static PinQueryData Create<T>(
            PinMapContext pinMapContext,
            string instrumentTypeId,
            IList<string> pinNames,
            bool requireSession = true)
            where T : PinQueryData, new()
        {
            PinQueryData pinQueryData;
            var channelMap = pinMapContext.State.ChannelMap;
            lock (channelMap)
            {
                // The cache key is the instrument type, the sites and the pin names. A hit returns
                // a shared instance, so callers must not change its lists. It is used only when it
                // was built as the same kind of query, with the same session check.
                if (channelMap.TryGetCachedPinQueryData(
                    instrumentTypeId, 
                    pinMapContext.SiteNumbers, 
                    pinNames, 
                    out pinQueryData)
                    && pinQueryData.GetType() == typeof(T)
                    && pinQueryData.NeedToVerifyChannelGroupTypeInformation == (instrumentTypeId != null && requireSession))
                {
                    return pinQueryData;
                }
                
                // Reached on a cache miss or when the cached instance differs in class or in
                // session checking; the newly built instance is then cached.
                pinQueryData = Init<T>(
                    channelMap,
                    instrumentTypeId,
                    pinMapContext.State.Sites, 
                    pinNames,
                    requireSession,
                    pinMapContext.State.ErrorMessageInformation);
                
                channelMap.CachePinQueryData(pinQueryData);
            }

            return pinQueryData;
        }

        /// <summary>
        /// The initializer sets the type id, channel map and flags before BuildData runs, because
        /// the pin lookups and checks during the build read them. SiteNumbers keeps the order of
        /// sites, which sets the column order in GetChannelGroupAndChannelIndex.
        /// </summary>
        private static PinQueryData Init<T>(
            ChannelMap channelMap,
            string instrumentTypeId,
            IList<Site> sites, 
            IList<string> pinNames,
            bool requireSession,
            PinMapErrorMessageInformation errorMessageInformation)
            where T : PinQueryData, new()
        {
            var instance = new T
            {
                mChannelMap = channelMap,
                InstrumentTypeId = instrumentTypeId,
                PinNames = pinNames,
                SiteNumbers = sites.Select(s => s.SiteNumber).ToArray(),
                NeedToVerifyChannelGroupTypeInformation = instrumentTypeId != null && requireSession,
                mErrorMessageInformation = errorMessageInformation
            };

            instance.BuildData(sites);
            
            return instance;
        }

        /// <summary>
        /// Sites form the outer loop, so groups are numbered by the first site's pins first; for
        /// sites 0 and 1 with pins A and B, pins are added as A0, B0, A1, B1. System pins are added
        /// once, after all DUT pins, not once per site.
        /// </summary>
        private void BuildData(IList<Site> sites)
        {
            ClassifyPinsIntoDutPinsAndSystemPins();

            foreach (var site in sites)
            {
                foreach (var pinName in mDutPinNames)
                {
                    if (InstrumentTypeId == null || InstrumentTypeId == SpecialAnyInstrumentTypeId)
                    {
                        // Without a specific type, a pin that has several matches on a site uses
                        // the first one GetDUTPins returns.
                        AddPin(site.GetDUTPins(pinName).First());
                    }
                    else
                    {
                        AddPin(site.GetDUTPin(pinName, InstrumentTypeId));
                    }
                }
            }

            foreach (var systemPinName in mSystemPinNames)
            {
                AddPin(mChannelMap.GetSystemPin(systemPinName));
            }

            CacheUniquePinsPerGroup();
        }

        /// <summary>
        /// GroupBy keeps the order in which channels first appear, so the unique list follows pin
        /// order. If A on site 0 and A on site 1 share one channel, that group's unique list holds
        /// just the site 0 pin and measurement data has one slot for it.
        /// </summary>
        private void CacheUniquePinsPerGroup()
        {
            mMaximumUniquePinsPerChannelGroup = 0;
            foreach (var channelGroup in mChannelGroupOrder)
            {
                var pinList = mChannelGroupToPinListMap[channelGroup];
                mChannelGroupToUniquePinListMap[channelGroup] = pinList.GroupBy(pin => pin.Channel).Select(pingroup => pingroup.First()).ToList();

                if (mChannelGroupToUniquePinListMap[channelGroup].Count > mMaximumUniquePinsPerChannelGroup)
                {
                    mMaximumUniquePinsPerChannelGroup = mChannelGroupToUniquePinListMap[channelGroup].Count;
                }
            }
        }

        private void ClassifyPinsIntoDutPinsAndSystemPins()
        {
            mChannelMap.ClassifyPins(PinNames, out mDutPinNames, out mSystemPinNames);
        }

        /// <summary>
        /// The group and its type are resolved for every pin, but the session check runs only the
        /// first time a group is met, so each group is checked once.
        /// </summary>
        private void AddPin(Pin pin)
        {
            var channelGroup = GetChannelGroupContainingPin(pin);

            if (!ContainsChannelGroup(channelGroup))
            {
                VerifyChannelGroupHasSessionData(channelGroup, pin);
                AddChannelGroup(channelGroup);
            }

            AddPinToChannelGroup(channelGroup, pin);
        }

        private ChannelGroup GetChannelGroupContainingPin(Pin pin)
        {
            var channelGroup = GetChannelConnectedToPin(pin).ChannelGroup;
            VerifyChannelGroupIsCorrectType(channelGroup, pin);
            return channelGroup;
        }

        /// <summary>
        /// A pin with no channel cannot be placed in any group, so the whole query fails with a
        /// message naming the pin and, for a DUT pin, its site.
        /// </summary>
        private static Channel GetChannelConnectedToPin(Pin pin)
        {
            var channel = pin.Channel;

            if (channel == null)
            {
                throw new PinMapException(FormatUnconnectedPinErrorMessage(pin));
            }

            return channel;
        }

        private void VerifyChannelGroupIsCorrectType(ChannelGroup channelGroup, Pin pin)
        {
            // A specific type is also checked without a session requirement, because system pins
            // are not looked up by type.
            if ((NeedToVerifyChannelGroupTypeInformation || (InstrumentTypeId != null && InstrumentTypeId != SpecialAnyInstrumentTypeId))
                && !channelGroup.SupportsTypeId(InstrumentTypeId))
            {
                throw new PinMapException(
                    FormatWrongInstrumentTypeErrorMessage(pin, InstrumentTypeId));
            }
        }

        /// <summary>
        /// Only runs when the query requires a session; a group with no driver session for the type
        /// id then fails the build, so later GenerateSessionData output has no null sessions from
        /// such queries.
        /// </summary>
        private void VerifyChannelGroupHasSessionData(
            ChannelGroup channelGroup,
            Pin pin)
        {
            if (NeedToVerifyChannelGroupTypeInformation && channelGroup.GetDriverSession(InstrumentTypeId) == null)
            {
                throw new PinMapException(
                    InstrumentData.GetFormatNoSessionErrorMessage(InstrumentTypeId)(pin));
            }
        }

        public int NumberOfChannelGroups => mChannelGroupOrder.Count;

        private bool ContainsChannelGroup(ChannelGroup channelGroup)
        {
            return mChannelGroupToPinListMap.ContainsKey(channelGroup);
        }

        /// <summary>
        /// Overrides must still add the group to mChannelGroupToPinListMap, because
        /// ContainsChannelGroup and CacheUniquePinsPerGroup read that map.
        /// </summary>
        protected virtual void AddChannelGroup(ChannelGroup channelGroup)
        {
            mChannelGroupOrder.Add(channelGroup);
            mChannelGroupToPinListMap.Add(channelGroup, new List<Pin>());
        }

        protected virtual void AddPinToChannelGroup(ChannelGroup channelGroup, Pin pin)
        {
            mChannelGroupToPinListMap[channelGroup].Add(pin);
        }

        protected bool ContainsSystemPins => mSystemPinNames.Count != 0;

        protected IList<string> SystemPinNames => mSystemPinNames;

        /// <summary>
        /// Uses the Dictionary indexer, so a group that is not part of this query throws
        /// KeyNotFoundException.
        /// </summary>
        public List<Pin> GetUniqueChannelPins(ChannelGroup channelGroup)
        {
            return mChannelGroupToUniquePinListMap[channelGroup];
        }

        /// <summary>
        /// Returns the internal map and order list themselves; since a cached instance can be
        /// shared by several callers, they must be treated as read-only.
        /// </summary>
        public List<ChannelGroup> GetInstrumentOrder(out Dictionary<ChannelGroup, List<Pin>> instrumentData)
        {
            instrumentData = mChannelGroupToPinListMap;

            return mChannelGroupOrder;
        }

        /// <summary>
        /// Builds jagged arrays where row i belongs to group i and has one entry per unique pin of
        /// that group, so file paths and orientations line up with channel lists from the other
        /// Generate methods.
        /// </summary>
        public void GenerateDeembeddingData(
            string instrumentTypeId,
            PinMapContext pinMapContext,
            out string[][] deembeddingFilePaths,
            out int[][] deembeddingOrientations)
        {
            var numberOfChannelGroups = NumberOfChannelGroups;
            deembeddingFilePaths = new string[numberOfChannelGroups][];
            deembeddingOrientations = new int[numberOfChannelGroups][];
            
            for (int i = 0; i < numberOfChannelGroups; ++i)
            {
                var channelGroup = mChannelGroupOrder[i];
                var uniquePins = mChannelGroupToUniquePinListMap[channelGroup];

                deembeddingFilePaths[i] =
                    uniquePins.Select(pin => PinToDeembeddingFilePath(pinMapContext, pin)).ToArray();
                deembeddingOrientations[i] =
                    uniquePins.Select(pin => PinToDeembeddingOrientation(pin, instrumentTypeId)).ToArray();
            }
        }

        /// <summary>
        /// Each group yields its driver session for the given type id, its id, and a channel list
        /// string built from the channel ids of its unique pins.
        /// </summary>
        public void GenerateSessionData(
            string instrumentTypeId,
            out object[] sessions, 
            out string[] channelGroupIds, 
            out string[] channelLists)
        {
            var numberOfChannelGroups = NumberOfChannelGroups;
            sessions = new object[numberOfChannelGroups];
            channelGroupIds = new string[numberOfChannelGroups];
            channelLists = new string[numberOfChannelGroups];

            for (var i = 0; i < numberOfChannelGroups; ++i)
            {
                var channelGroup = mChannelGroupOrder[i];
                
                sessions[i] = channelGroup.GetDriverSession(instrumentTypeId);
                
                channelGroupIds[i] = channelGroup.Id;
                
                var channelListPins = mChannelGroupToUniquePinListMap[channelGroup].Select(PinToChannelId);
                channelLists[i] = ChannelMap.CreateChannelListString(channelListPins);
            }
        }

        /// <summary>
        /// Channel lists and site-pin lists are both built from the same unique pins in the same
        /// order, so the nth channel in channelLists[i] belongs to the nth entry of
        /// sitePinLists[i].
        /// </summary>
        public void GenerateInstrumentData(
            out string[] instrumentNames,
            out string[] channelGroupIds,
            out string[] channelLists,
            out string[] sitePinLists)
        {
            var numberOfChannelGroups = NumberOfChannelGroups;
            instrumentNames = new string[numberOfChannelGroups];
            channelGroupIds = new string[numberOfChannelGroups];
            channelLists = new string[numberOfChannelGroups];
            sitePinLists = new string[numberOfChannelGroups];

            for (var i = 0; i < numberOfChannelGroups; ++i)
            {
                var channelGroup = mChannelGroupOrder[i];
                
                instrumentNames[i] = channelGroup.Instrument.Name;
                
                channelGroupIds[i] = channelGroup.Id;

                var uniquePins = mChannelGroupToUniquePinListMap[channelGroup];
                
                var channelListPins = uniquePins.Select(PinToChannelId);
                channelLists[i] = ChannelMap.CreateChannelListString(channelListPins);

                var sitePins = uniquePins.Select(PinToSitePinString);
                sitePinLists[i] = ChannelMap.CreateChannelListString(sitePins);
            }
        }

        /// <summary>
        /// Dimension 0 must hold every group and dimension 1 the largest group. With groups of 3
        /// and 5 unique pins the minimum is [2,5]; [2,6] passes unless checkMaxSize asks for an
        /// exact size, and [1,5] always fails.
        /// </summary>
        public void VerifyMeasurementDataDimension<T>(T[,] measurements, bool checkMaxSize)
        {
            var numberOfChannelGroups = NumberOfChannelGroups;
            var numberOfPinsInLargestGroup = mMaximumUniquePinsPerChannelGroup;

            var actualNumberOfChannelGroups = measurements.GetLength(0);
            var actualNumberOfPointsInLargestGroup = measurements.GetLength(1);

            bool cannotFitChannelGroups = actualNumberOfChannelGroups < numberOfChannelGroups;
            bool cannotFitLargestGroup = actualNumberOfPointsInLargestGroup < numberOfPinsInLargestGroup;

            bool extraChannelGroups = actualNumberOfChannelGroups > numberOfChannelGroups;
            bool extraPointsInLargestGroup = actualNumberOfPointsInLargestGroup > numberOfPinsInLargestGroup;

            if (cannotFitChannelGroups || cannotFitLargestGroup || 
                (checkMaxSize && (extraChannelGroups || extraPointsInLargestGroup)))
            {
                throw new PinMapArgumentException(
                    string.Format(
                        checkMaxSize
                            ? ErrorMessages.MeasurementDataTwoDimIncorrectSizeExactErrorMessage
                            : ErrorMessages.MeasurementDataTwoDimIncorrectSizeErrorMessage,
                        actualNumberOfChannelGroups,
                        actualNumberOfPointsInLargestGroup,
                        numberOfChannelGroups,
                        numberOfPinsInLargestGroup),
                    "measurements");
            }
        }

        /// <summary>
        /// The outer length is checked against the group count first, so the per-row loop below can
        /// index measurements for every group without going out of range.
        /// </summary>
        public void VerifyMeasurementDataDimension<T>(T[][] measurements, bool checkMaxSize)
        {
            var actualNumberOfChannelGroups = measurements.GetLength(0);

            bool cannotFitChannelGroups = actualNumberOfChannelGroups < NumberOfChannelGroups;
            bool extraChannelGroups = actualNumberOfChannelGroups > NumberOfChannelGroups;

            if (cannotFitChannelGroups || (checkMaxSize && extraChannelGroups))
            {
                throw new PinMapArgumentException(
                    string.Format(
                        checkMaxSize
                            ? ErrorMessages.MeasurementDataJaggedIncorrectDim0SizeExactErrorMessage
                            : ErrorMessages.MeasurementDataJaggedIncorrectDim0SizeErrorMessage,
                        NumberOfChannelGroups,
                        actualNumberOfChannelGroups),
                    "measurements");
            }

            // Each row is checked against its own group's unique-pin count; when checkMaxSize is
            // false, rows beyond the group count are not looked at.
            int groupIndex = 0;
            foreach (var channelGroup in mChannelGroupOrder)
            {
                var expectedNumberOfChannelPins = mChannelGroupToUniquePinListMap[channelGroup].Count;
                var actualNumberOfChannelPins = measurements[groupIndex].Length;

                bool cannotFitGroup = actualNumberOfChannelPins < expectedNumberOfChannelPins;
                bool extraPointsInGroup = actualNumberOfChannelPins > expectedNumberOfChannelPins;

                if (cannotFitGroup || (checkMaxSize && extraPointsInGroup))
                {
                    throw new PinMapArgumentException(
                        string.Format(
                            checkMaxSize
                                ? ErrorMessages.MeasurementDataJaggedIncorrectSizeExactErrorMessage
                                : ErrorMessages.MeasurementDataJaggedIncorrectSizeErrorMessage,
                            groupIndex,
                            expectedNumberOfChannelPins,
                            actualNumberOfChannelPins),
                        "measurements");
                }

                ++groupIndex;
            }
        }

        /// <summary>
        /// The flat array must hold every unique pin of every group end to end; groups of 3 and 5
        /// unique pins need at least 8 elements.
        /// </summary>
        public void VerifyMeasurementDataDimension<T>(T[] measurements, bool checkMaxSize)
        {
            var expectedNumberOfChannelPins =
                mChannelGroupToUniquePinListMap.Values.Select(channelList => channelList.Count).Sum();
            var actualNumberOfChannelPins = measurements.GetLength(0);

            bool cannotFitGroup = actualNumberOfChannelPins < expectedNumberOfChannelPins;
            bool extraPointsInGroup = actualNumberOfChannelPins > expectedNumberOfChannelPins;

            if (cannotFitGroup || (checkMaxSize && extraPointsInGroup))
            {
                throw new PinMapArgumentException(
                    string.Format(
                        checkMaxSize
                            ? ErrorMessages.MeasurementDataOneDimIncorrectSizeExactErrorMessage
                            : ErrorMessages.MeasurementDataOneDimIncorrectSizeErrorMessage,
                        actualNumberOfChannelPins,
                        expectedNumberOfChannelPins),
                    "measurements");
            }
        }

        /// <summary>
        /// Produces, for each requested pin name (row) and query site (column), the index of its
        /// channel group and its position in that group's unique list. Cells for a pin and site
        /// that no added pin covers keep the default 0.
        /// </summary>
        public void GetChannelGroupAndChannelIndex(
            out int[] numberOfPinsPerChannelGroup,
            out int[,] channelGroupIndices,
            out int[,] channelIndices)
        {
            channelGroupIndices = new int[PinNames.Count, SiteNumbers.Length];
            channelIndices = new int[PinNames.Count, SiteNumbers.Length];
            numberOfPinsPerChannelGroup = new int[mChannelGroupToPinListMap.Count];

            int channelGroupIndex = 0;
            ChannelGroup firstChannelGroup = null;
            foreach (var channelGroup in mChannelGroupOrder)
            {
                var pinList = mChannelGroupToPinListMap[channelGroup];

                if (firstChannelGroup == null)
                {
                    firstChannelGroup = channelGroup;
                }
                // All groups must support exactly the same type ids as the first group, otherwise
                // the query is rejected.
                if (!firstChannelGroup.ExactlyMatchesTypeIDs(channelGroup))
                {
                    throw new PinMapException(
                        string.Format(ErrorMessages.NotAllPinsInQueryConnectedToInstrumentsOfTheSameType,
                            string.Join(", ", PinNames)));
                }

                foreach (var pin in pinList)
                {
                    // IndexOf returns the first position of the name, so a name repeated in
                    // PinNames fills only its first row.
                    var pinIndex = PinNames.IndexOf(pin.Name);
                    // Matching by channel id gives pins that share a channel the same index into
                    // the unique list, the slot they share in measurement data.
                    var channelIndex =
                        mChannelGroupToUniquePinListMap[channelGroup].FindIndex(p => p.Channel.Id == pin.Channel.Id);

                    // A pin is recorded for each of its sites that is also in the query; sites
                    // outside the query are skipped.
                    foreach (int sitenumber in pin.Sites.Select(s => s.SiteNumber).Intersect(SiteNumbers))
                    {
                        var siteIndex = Array.IndexOf(SiteNumbers, sitenumber);
                        channelGroupIndices[pinIndex, siteIndex] = channelGroupIndex;
                        channelIndices[pinIndex, siteIndex] = channelIndex;
                    }
                }

                // This count uses the full pin list, not the unique list, so shared channels are
                // counted once per pin.
                numberOfPinsPerChannelGroup[channelGroupIndex] = pinList.Count;
                ++channelGroupIndex;
            }
        }

        /// <summary>
        /// Builds, per HSDIO instrument and query site, a bit mask of the channels the query uses.
        /// Several groups can belong to one instrument, so masks are keyed by instrument and
        /// instrumentOrder lists instruments in first-seen order.
        /// </summary>
        public Dictionary<Instrument, Dictionary<int, uint>> GetHSDIOInstrumentData(
            out List<Instrument> instrumentOrder)
        {
            // System pins are rejected outright, so every pin below is a DUT pin with a site.
            if (ContainsSystemPins)
            {
                throw new PinMapException(
                    string.Format(ErrorMessages.SystemPinsNotAllowed,
                        string.Join(", ", SystemPinNames)));
            }

            var instrumentSiteMap = new Dictionary<Instrument, Dictionary<int, uint>>();
            instrumentOrder = new List<Instrument>();

            foreach (var channelGroup in mChannelGroupOrder)
            {
                var instrument = channelGroup.Instrument as NIHSDIOInstrument;

                if (!instrumentSiteMap.ContainsKey(instrument))
                {
                    instrumentSiteMap.Add(instrument, new Dictionary<int, uint>());
                    // Every query site starts at 0, so a site with no channels on this instrument
                    // still appears with an empty mask.
                    foreach (var sitenumber in SiteNumbers)
                    {
                        instrumentSiteMap[instrument].Add(sitenumber, 0);
                    }

                    instrumentOrder.Add(instrument);
                }

                // get all the pins in the channel group, and calculate the site mask
                foreach (var pin in mChannelGroupToPinListMap[channelGroup])
                {
                    // Only the pin's first site is used to choose which mask receives its bit.
                    var site = pin.Sites.First();
                    var hsdioChannel = pin.Channel as NIHSDIOChannel;
                    
                    // get the digital channel number
                    var channelMask = (uint) (1 << Convert.ToInt32(hsdioChannel.Id));
                    instrumentSiteMap[instrument][site.SiteNumber] |= channelMask;
                }
            }

            return instrumentSiteMap;
        }

        /// <summary>
        /// Any pin that is not a DUTPin gets the system-pin message, which has no site; the DUT
        /// message also names the site number.
        /// </summary>
        private static string FormatUnconnectedPinErrorMessage(Pin pin)
        {
            var dutPin = pin as DUTPin;

            if (dutPin == null)
                return string.Format(ErrorMessages.NoChannelConnectedToSystemPinErrorMessage, pin.Name);
            
            return string.Format(ErrorMessages.NoChannelConnectedToDUTPinErrorMessage, pin.Name, dutPin.Site.SiteNumber);
        }

        /// <summary>
        /// The message lists every type id the pin's channel group supports alongside the expected
        /// one, so the mismatch is visible in the error text.
        /// </summary>
        private static string FormatWrongInstrumentTypeErrorMessage(Pin pin, string expectedInstrumentTypeId)
        {
            var dutPin = pin as DUTPin;

            if (dutPin == null)
                return string.Format(ErrorMessages.SystemPinWrongInstrumentTypeErrorMessage, pin.Name,
                    string.Join(", ", pin.Channel.ChannelGroup.SupportedTypeIds), expectedInstrumentTypeId);

            return string.Format(ErrorMessages.DUTPinWrongInstrumentTypeErrorMessage, pin.Name, dutPin.Site.SiteNumber,
                string.Join(", ", pin.Channel.ChannelGroup.SupportedTypeIds), expectedInstrumentTypeId);
        }

        /// <summary>
        /// Virtual so a derived query can change how a pin becomes an entry in a channel list
        /// string.
        /// </summary>
        protected virtual string PinToChannelId(Pin pin)
        {
            return pin.Channel.Id;
        }

        /// <summary>
        /// Relative de-embedding file paths are resolved through the pin map context.
        /// </summary>
        protected virtual string PinToDeembeddingFilePath(PinMapContext pinMapContext, Pin pin)
        {
            return pinMapContext.ResolvePathIfRelative(pin.ConnectionDeembeddingFile.FilePath);
        }

        /// <summary>
        /// The orientation value depends on the instrument type id passed to
        /// GenerateDeembeddingData.
        /// </summary>
        protected virtual int PinToDeembeddingOrientation(Pin pin, string instrumentTypeId)
        {
            return pin.ConnectionDeembeddingFile.DriverSpecificOrientationValue(instrumentTypeId);
        }

        /// <summary>
        /// Anything that is not a DUTPin goes to the SystemPin overload; a DUT pin named PinA on
        /// site 2 gives "site2/PinA", and a system pin gives just its name.
        /// </summary>
        internal static string PinToSitePinString(Pin pin)
        {
            var dutPin = pin as DUTPin;
            var systemPin = pin as SystemPin;

            if (dutPin == null)
                return PinToSitePinString(systemPin);
            
            return PinToSitePinString(dutPin);
        }
        
        private static string PinToSitePinString(DUTPin dutPin)
        {
            return "site" + dutPin.Site.SiteNumber + "/" + dutPin.Name;
        }

        private static string PinToSitePinString(SystemPin systemPin)
        {
            return systemPin.Name;
        }
    }
}
