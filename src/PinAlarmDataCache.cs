/*
 * Caches PinAlarmData per combination of context site numbers, pin names and alarm-name list,
 * building it on first request. The lookup and the build run under one lock, so concurrent callers
 * with the same inputs share one instance.
 */
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PinMapFramework
{
    internal class PinAlarmDataCache
    {
        private readonly object mLock = new object();
        private readonly Dictionary<PinAlarmDataCacheKey, PinAlarmData> mCache = new Dictionary<PinAlarmDataCacheKey, PinAlarmData>();

        public PinAlarmData GetOrCreatePinAlarmData(PinMapContext pinMapContext, string[] pinNames, string alarmNameList)
        {
            int[] siteNumbers = pinMapContext.SiteNumbers;
            // The lock covers construction too, so two threads asking for the same key cannot both
            // build and store separate instances.
            lock (mLock)
            {
                if (!TryGetPinAlarmData(siteNumbers, pinNames, alarmNameList, out PinAlarmData pinAlarmData))
                {
                    pinAlarmData = new PinAlarmData(pinMapContext, pinNames, alarmNameList);
                    CachePinAlarmData(siteNumbers, pinNames, alarmNameList, pinAlarmData);
                }
                return pinAlarmData;
            }
        }

        private bool TryGetPinAlarmData(int[] siteNumbers, string[] pinNames, string alarmNameList, out PinAlarmData pinAlarmData)
        {
            var key = new PinAlarmDataCacheKey(siteNumbers, pinNames, alarmNameList);
            return mCache.TryGetValue(key, out pinAlarmData);
        }

        private void CachePinAlarmData(int[] siteNumbers, string[] pinNames, string alarmNameList, PinAlarmData pinAlarmData)
        {
            var key = new PinAlarmDataCacheKey(siteNumbers, pinNames, alarmNameList);
            mCache[key] = pinAlarmData;
        }

        /// <summary>
        /// Compares contents rather than array references, so a fresh array with the same site
        /// numbers and pin names finds an earlier entry. Order counts: sites 0,1 and 1,0 are
        /// different keys.
        /// </summary>
        private class PinAlarmDataCacheKey
        {
            private readonly int[] mSiteNumbers;
            private readonly IList<string> mPinNames;
            private readonly string mAlarmNameList;

            public PinAlarmDataCacheKey(int[] siteNumbers, string[] pinNames, string alarmNameList)
            {
                mSiteNumbers = siteNumbers;
                mPinNames = pinNames;
                mAlarmNameList = alarmNameList;
            }

            public override bool Equals(object? obj)
            {
                if (!(obj is PinAlarmDataCacheKey other))
                {
                    return false;
                }
                return mSiteNumbers.SequenceEqual(other.mSiteNumbers)
                    && mPinNames.SequenceEqual(other.mPinNames)
                    && mAlarmNameList == other.mAlarmNameList;
            }

            /// <summary>
            /// Folds each value in order by multiplying by 397 and then xoring, so the site part
            /// gives 1 for [0,1] and 397 for [1,0], matching the order-sensitive Equals. A null
            /// alarm-name list or pin name would throw here.
            /// </summary>
            public override int GetHashCode()
            {
                int accumulated = 0;
                foreach (var siteNumber in mSiteNumbers)
                {
                    accumulated = (accumulated * 397) ^ siteNumber;
                }
                foreach (var pinName in mPinNames)
                {
                    accumulated = (accumulated * 397) ^ pinName.GetHashCode();
                }
                accumulated = (accumulated * 397) ^ mAlarmNameList.GetHashCode();
                return accumulated;

            }
        }
    }
}
