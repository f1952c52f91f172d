/*
 * Collects, for an NI Digital Pattern pin query, which sites each channel group serves, and uses
 * those per-group site lists to check the shape of caller arrays and to build session, channel and
 * site list data. The base PinQueryData decides the channel group order and calls the
 * AddChannelGroup and AddPinToChannelGroup overrides. Those overrides fill
 * mChannelGroupToSiteListMap and keep MaximumSitesPerChannelGroup current. Every later check reads
 * the same group order and site lists: per-group arrays must match each group's site count, and
 * two-dimensional arrays must be groups by MaximumSitesPerChannelGroup. History RAM checks also
 * use a cache of pin counts keyed by published data ID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
        Justification = "This class no longer will have excessive coupling after moving to a common framework, which is " +
                        "tracked in Rational Team Concert ClearCase Model Source - 521036.")]
    internal sealed class NIDigitalPatternPinQueryData : PinQueryData
    {
        #region NI Digital Pattern Session-Specific Overrides

        /// <summary>
        /// Delegates to the generic base factory with the niDigitalPattern driver key; the cast
        /// only succeeds if the base returns an instance of this type.
        /// </summary>
        public static NIDigitalPatternPinQueryData Create(PinMapContext pinMapContext, IList<string> pinNames)
        {
            return (NIDigitalPatternPinQueryData)Create<NIDigitalPatternPinQueryData>(pinMapContext, "niDigitalPattern", pinNames);
        }

        /// <summary>
        /// Differs from Create only by passing false as the extra argument to the base factory, the
        /// variant named for queries that need no session.
        /// </summary>
        public static NIDigitalPatternPinQueryData CreateForNoSessionNIDigitalPinQuery(PinMapContext pinMapContext, IList<string> pinNames)
        {
            return (NIDigitalPatternPinQueryData)Create<NIDigitalPatternPinQueryData>(pinMapContext, "niDigitalPattern", pinNames, false);
        }

        #endregion

        #region ChannelGroup Overrides

        /// <summary>
        /// Largest site count of any one channel group, so it starts at 0 and only grows. It sets
        /// the second dimension that the two-dimensional checks expect. For example, groups holding
        /// sites {0,1,2} and {3} give 3.
        /// </summary>
        public int MaximumSitesPerChannelGroup { get; private set; }

        /// <summary>
        /// The base runs first so the pin is recorded before its site is added; only DUT pins carry
        /// a site, so other pins add none.
        /// </summary>
        protected override void AddPinToChannelGroup(ChannelGroup channelGroup, Pin pin)
        {
            base.AddPinToChannelGroup(channelGroup, pin);

            var dutPin = pin as DUTPin;
            if (dutPin != null)
            {
                AddSiteToChannelGroup(channelGroup, dutPin.Site);
            }
        }

        /// <summary>
        /// The site list is created here when the group is first added, so AddSiteToChannelGroup
        /// can index the map without a missing-key failure once pins arrive.
        /// </summary>
        protected override void AddChannelGroup(ChannelGroup channelGroup)
        {
            base.AddChannelGroup(channelGroup);

            mChannelGroupToSiteListMap.Add(channelGroup, new List<Site>());
        }

        /// <summary>
        /// Keeps each site once, in the order it is first seen through a DUT pin, and raises the
        /// maximum only when a new site is appended. For example, pins on sites 1, 1 and 0 give [1,
        /// 0] and a count of 2.
        /// </summary>
        private void AddSiteToChannelGroup(ChannelGroup channelGroup, Site site)
        {
            IList<Site> siteList = mChannelGroupToSiteListMap[channelGroup];

            if (!siteList.Contains(site))
            {
                siteList.Add(site);
                if (siteList.Count > MaximumSitesPerChannelGroup)
                {
                    MaximumSitesPerChannelGroup = siteList.Count;
                }
            }
        }

        /// <summary>
        /// Maps each site of the group to its position in SiteNumbers. For example, SiteNumbers
        /// {0,2,5} and group sites [5,0] give [2,0]; a site number not in SiteNumbers gives -1 from
        /// Array.IndexOf.
        /// </summary>
        public IList<int> GetSiteIndexes(int instrumentIndex)
        {
            return GetSiteList(instrumentIndex).Select(site => Array.IndexOf(SiteNumbers, site.SiteNumber)).ToList();
        }

        /// <summary>
        /// The instrument index is a position in mChannelGroupOrder, so it must be below
        /// NumberOfChannelGroups or the list indexer throws.
        /// </summary>
        private IList<Site> GetSiteList(int instrumentIndex)
        {
            ChannelGroup channelGroup = mChannelGroupOrder[instrumentIndex];
            return mChannelGroupToSiteListMap[channelGroup];
        }

        #endregion  ChannelGroup Overrides

        #region PatternResults Verification

        /// <summary>
        /// A flat array is accepted only when the query spans exactly one channel group, with one
        /// entry per site of that group. The system pin check runs first, so queries with system
        /// pins fail before any size check.
        /// </summary>
        public void VerifyPatternResults(bool[] patternResults)
        {
            VerifyNoSystemPinsUsedForPublishPatternResults();

            if (1 != NumberOfChannelGroups)
            {
                throw new PinMapArgumentException(
                    ErrorMessages.PatternBurstDataSingleSessionArrayDimensionErrorMessage, 
                    "patternResults");
            }

            ChannelGroup channelGroup = mChannelGroupOrder[0];
            IList<Site> siteList = mChannelGroupToSiteListMap[channelGroup];

            if (patternResults.Length != siteList.Count)
            {
                throw new PinMapArgumentException(
                    String.Format(
                        ErrorMessages.PatternBurstDataSingleSessionArraySizeErrorMesssage,
                        siteList.Count,
                        mErrorMessageInformation.PinMapContextName,
                        patternResults.Length),
                    "patternResults");
            }
        }

        /// <summary>
        /// Jagged form: one sub-array per channel group in group order, each as long as that
        /// group's site list. Groups may differ in length, such as [3] and [1] entries.
        /// </summary>
        public void VerifyPatternResults(bool[][] patternResults)
        {
            VerifyNoSystemPinsUsedForPublishPatternResults();

            if (patternResults.Length != NumberOfChannelGroups)
            {
                throw new PinMapArgumentException(
                    String.Format(
                        ErrorMessages.PatternBurstDataIncorrectJaggedArraySize1ErrorMessage,
                        NumberOfChannelGroups,
                        patternResults.Length),
                    "patternResults");
            }

            for (int i = 0; i < NumberOfChannelGroups; i++)
            {
                ChannelGroup channelGroup = mChannelGroupOrder[i];
                IList<Site> siteList = mChannelGroupToSiteListMap[channelGroup];
                bool[] subPatternResults = patternResults[i];

                if (subPatternResults.Length != siteList.Count)
                {
                    throw new PinMapArgumentException(
                        String.Format(
                            ErrorMessages.PatternBurstDataIncorrectJaggedArraySize2ErrorMessage,
                            i,
                            siteList.Count,
                            subPatternResults.Length),
                        "patternResults");
                }
            }
        }

        /// <summary>
        /// Rectangular form: rows are channel groups and columns are sized to the largest group, so
        /// smaller groups leave unused trailing cells. For example, two groups with 3 and 1 sites
        /// need a [2,3] array.
        /// </summary>
        public void VerifyPatternResults(bool[,] patternResults)
        {
            VerifyNoSystemPinsUsedForPublishPatternResults();

            int expectedDimension0 = NumberOfChannelGroups;
            int expectedDimension1 = MaximumSitesPerChannelGroup;
            int actualDimension0 = patternResults.GetLength(0);
            int actualDimension1 = patternResults.GetLength(1);

            if (actualDimension0 != expectedDimension0 || actualDimension1 != expectedDimension1)
            {
                throw new PinMapArgumentException(
                        String.Format(
                            ErrorMessages.PatternBurstDataIncorrect2DArraySizeErrorMessage,
                            actualDimension0,
                            actualDimension1,
                            expectedDimension0,
                            expectedDimension1),
                        "patternResults");
            }
        }

        /// <summary>
        /// Pattern result publishing works only per site, so any system pin in the query rejects
        /// it, and the message lists all system pin names.
        /// </summary>
        private void VerifyNoSystemPinsUsedForPublishPatternResults()
        {
            if (ContainsSystemPins)
            {
                throw new PinMapException(
                    String.Format(ErrorMessages.PublishPatternBurstDataDoesNotSupportSystemPins, String.Join(", ", SystemPinNames)));
            }
        }

        #endregion

        #region Miscellaneous

        /// <summary>
        /// Same shape rule as the jagged VerifyPatternResults, for any element type. The caller
        /// supplies format strings: the first gets the expected and actual group counts, the second
        /// gets the group index, the expected site count and the actual length.
        /// </summary>
        public void VerifyPerInstrumentData<T>(T[][] instrumentData, string instrumentDataParameterName, string errorMessageResourceDimension0, string errorMessageResourceDimension1)
        {
            if (instrumentData.Length != NumberOfChannelGroups)
            {
                throw new PinMapArgumentException(
                    String.Format(errorMessageResourceDimension0, NumberOfChannelGroups, instrumentData.Length), instrumentDataParameterName);
            }

            for (int i = 0; i < NumberOfChannelGroups; i++)
            {
                ChannelGroup channelGroup = mChannelGroupOrder[i];
                IList<Site> siteList = mChannelGroupToSiteListMap[channelGroup];
                T[] subInstrumentData = instrumentData[i];

                if (subInstrumentData.Length != siteList.Count)
                {
                    throw new PinMapArgumentException(String.Format(errorMessageResourceDimension1, i, siteList.Count, subInstrumentData.Length),
                  instrumentDataParameterName);
                }
            }
        }

        /// <summary>
        /// Applies the groups-by-MaximumSitesPerChannelGroup rule to any array. The array must have
        /// at least two dimensions, because GetLength(1) throws on a one-dimensional array.
        /// </summary>
        public void VerifyPerInstrumentData(Array instrumentData, string instrumentDataParameterName, string errorMessageResource)
        {
            int expectedDimension0 = NumberOfChannelGroups;
            int expectedDimension1 = MaximumSitesPerChannelGroup;
            int actualDimension0 = instrumentData.GetLength(0);
            int actualDimension1 = instrumentData.GetLength(1);

            if (actualDimension0 != expectedDimension0 || actualDimension1 != expectedDimension1)
            {
                throw new PinMapArgumentException(
                        String.Format(errorMessageResource,
                            actualDimension0,
                            actualDimension1,
                            expectedDimension0,
                            expectedDimension1),
                        instrumentDataParameterName);
            }
        }

        /// <summary>
        /// Sessions come back from the base as objects and are unboxed to ulong, so each stored
        /// session must be a boxed ulong. Site lists are filled only when there are no system pins;
        /// otherwise every entry stays null. Each filled entry reads like "site0, site2".
        /// </summary>
        public void GenerateSessionData(out ulong[] sessions, out string[] channelLists, out string[] siteLists)
        {
            string[] channelGroupIds;
            object[] sessionData;
            GenerateSessionData("niDigitalPattern", out sessionData, out channelGroupIds, out channelLists);

            sessions = Array.ConvertAll<object, ulong>(
                sessionData,
                delegate(object session) { return (ulong)session; });

            int numberOfChannelGroups = NumberOfChannelGroups;
            siteLists = new string[numberOfChannelGroups];
            if (!ContainsSystemPins)
            {
                for (int i = 0; i < numberOfChannelGroups; i++)
                {
                    ChannelGroup channelGroup = mChannelGroupOrder[i];
                    siteLists[i] = CreateSiteList(mChannelGroupToSiteListMap[channelGroup]);
                }
            }
        }

        #endregion  Miscellaneous

        #region Publish History RAM Data

        /// <summary>
        /// Cache of expected pin counts, keyed by published data ID, that the history RAM
        /// validation reads.
        /// </summary>
        public Dictionary<string, int> NumberOfPinsForHistoryRamCycleInformation { get; } = new Dictionary<string, int>();

        public void ValidateHistoryRamCycleInformationArraySizes(
                    string publishedDataId,
                    IIndexedPinData<NIDigitalPinState> expectedPinStates,
                    IIndexedPinData<NIDigitalPinState> actualPinStates,
                    IIndexedPinData<bool> perPinPassFail)
        {
            // The data ID may not be in the cache if this is a custom measurement which skips setup.
            NumberOfPinsForHistoryRamCycleInformation.TryGetValue(publishedDataId, out int numberOfPinsForHistoryRamCycleInformation);

            // When the ID is missing, TryGetValue leaves the count at 0, so the column checks
            // below then require zero pins in each array.
            ValidateNumberOfRowsInHistoryRamCycleInformationArrays(expectedPinStates, actualPinStates, perPinPassFail);
            ValidateNumberOfColumnsInHistoryRamCycleInformationArray(expectedPinStates, "expectedPinStates", numberOfPinsForHistoryRamCycleInformation);
            ValidateNumberOfColumnsInHistoryRamCycleInformationArray(actualPinStates, "actualPinStates", numberOfPinsForHistoryRamCycleInformation);
            ValidateNumberOfColumnsInHistoryRamCycleInformationArray(perPinPassFail, "perPinPassFail", numberOfPinsForHistoryRamCycleInformation);
        }

        /// <summary>
        /// All three arrays must share one DataSize (number of rows); the error names
        /// expectedPinStates regardless of which array differs.
        /// </summary>
        private static void ValidateNumberOfRowsInHistoryRamCycleInformationArrays(
                    IIndexedPinData<NIDigitalPinState> expectedPinStates,
                    IIndexedPinData<NIDigitalPinState> actualPinStates,
                    IIndexedPinData<bool> perPinPassFail)
        {
            if (expectedPinStates.DataSize != actualPinStates.DataSize ||
                expectedPinStates.DataSize != perPinPassFail.DataSize)
            {
                throw new PinMapArgumentException(
                    ErrorMessages.HistoryRamPinDataArrayInconsistenFirstDimensionSize,
                    "expectedPinStates");
            }
        }

        /// <summary>
        /// Compares one array's NumberOfPins with the cached count; the parameter name is used both
        /// in the message and as the exception's argument name.
        /// </summary>
        private static void ValidateNumberOfColumnsInHistoryRamCycleInformationArray<T>(
                    IIndexedPinData<T> parameter,
                    string parameterName,
                    int numberOfPinsForHistoryRamCycleInformation)
        {
            int numberOfParameterPins = parameter.NumberOfPins;

            if (numberOfParameterPins != numberOfPinsForHistoryRamCycleInformation)
            {
                throw new PinMapArgumentException(
                    String.Format(
                        ErrorMessages.HistoryRamPinDataArrayIncorrectSecondDimensionSize,
                        parameterName,
                        numberOfPinsForHistoryRamCycleInformation,
                        numberOfParameterPins),
                    parameterName);
            }
        }

        /// <summary>
        /// The session index picks a channel group in mChannelGroupOrder, and the site index picks
        /// a position in that group's site list. Both are checked before indexing, so bad values
        /// raise PinMapArgumentException rather than an out-of-range error. For example, session 0
        /// with sites [4,7] and site index 1 returns 7.
        /// </summary>
        public int ValidateSessionIndexAndSiteIndexAndGetSiteNumberForPublishHistoryRam(int sessionIndex, int siteIndex)
        {
            VerifyHistoryRamSessionIndex(sessionIndex);
            IList<Site> siteList = GetSiteList(sessionIndex);
            VerifyHistoryRamSiteIndex(siteIndex, siteList.Count);
            return siteList[siteIndex].SiteNumber;
        }

        /// <summary>
        /// The valid range is 0 to NumberOfChannelGroups - 1.
        /// </summary>
        private void VerifyHistoryRamSessionIndex(int sessionIndex)
        {
            if (sessionIndex < 0 || sessionIndex >= NumberOfChannelGroups)
            {
                throw new PinMapArgumentException(
                    String.Format(
                          ErrorMessages.HistoryRamSessionIndexInvalid,
                          sessionIndex,
                          NumberOfChannelGroups),
                    "sessionIndex");
            }
        }

        /// <summary>
        /// The valid range is 0 to the session's site count - 1; a session with no sites rejects
        /// every index.
        /// </summary>
        private static void VerifyHistoryRamSiteIndex(int siteIndex, int numberOfSitesForSession)
        {
            if (siteIndex < 0 || siteIndex >= numberOfSitesForSession)
            {
                throw new PinMapArgumentException(
                    String.Format(
                          ErrorMessages.HistoryRamSiteIndexInvalid,
                          siteIndex,
                          numberOfSitesForSession),
                    "siteIndex");
            }
        }

        #endregion Publish History RAM Data

        #region Private Methods
        
        /// <summary>
        /// Channel lists for this driver name pins per site through the base PinToSitePinString
        /// instead of raw channel IDs.
        /// </summary>
        protected override string PinToChannelId(Pin pin)
        {
            return PinToSitePinString(pin);
        }

        /// <summary>
        /// Holds the site list for each channel group added through AddChannelGroup. Field
        /// initializers run before any base constructor, so the map exists even if the overrides
        /// are called during base construction.
        /// </summary>
        private readonly Dictionary<ChannelGroup, List<Site>> mChannelGroupToSiteListMap = new Dictionary<ChannelGroup, List<Site>>();

        /// <summary>
        /// Joins the site IDs with ", " in site list order; an empty list gives an empty string.
        /// </summary>
        private static string CreateSiteList(IEnumerable<Site> sites)
        {
            IEnumerable<string> siteIds = sites.Select(CreateSiteId);
            return String.Join(", ", siteIds);
        }

        private static string CreateSiteId(Site site)
        {
            // Site number 3 becomes "site3".
            return "site" + site.SiteNumber;
        }

        #endregion
    }
}
