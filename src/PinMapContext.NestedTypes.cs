/*
 * Turns data laid out by instrument channel group and channel into data laid out by site and pin.
 * PinDataExtractor validates and expands the pin names, builds a PinQueryData for one instrument
 * type, and then, for each site and pin, looks up a channel group index and a channel index. It
 * hands those indices to a subclass, which reads the value from a flat, rectangular or jagged
 * source array. The copier types share one interface for merging a single instrument entry into a
 * per-site slot: pattern results are combined with AND and waveforms with bitwise OR. Small holder
 * types and the pin and relay category enums complete the set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PinMapFramework;

/// <summary>
/// Holds the nested helper types of PinMapContext.
/// </summary>
public partial class PinMapContext : IPinMapContext
{
    internal abstract partial class PinDataExtractor<TElementType, TArrayType>
    {
        /// <summary>
        /// The null check on data runs before any other work. Pin names are expanded with
        /// ValidPinTypes.AllPins. pin is optional: the all-pin extractions never read it, while
        /// ExtractPinData looks it up in the expanded list.
        /// </summary>
        protected PinDataExtractor
        (
            string instrumentTypeId,
            PinMapContext context,
            TArrayType data,
            string[] pinsInContext,
            string pin
        )
        {
            if (data == null)
            {
                throw
                    new PinMapArgumentException(
                        NationalInstruments.PinMapFramework.Properties.ErrorMessages.NullParameterErrorMessage, nameof(data));
            }

            mPinMapContext = context;
            Data = data;

            mPinsInContext = mPinMapContext.ValidateAndExpandPinNames(
            pinsInContext, "pins", ValidPinTypes.AllPins, true);

            if (pin != null)
            {
                mPin = mPinMapContext.ValidateAndExpandPinName(pin, "pin", ValidPinTypes.AllPins, true);
            }
            else
            {
                mPin = null;
            }

            // The query is built from the expanded list, because later code uses positions in
            // mPinsInContext as the first index into the tables this query returns.
            PinQueryData =
                PinQueryData.CreateForSpecificInstrumentTypePinQuery(mPinMapContext, instrumentTypeId, mPinsInContext);
        }

        /// <summary>
        /// The dimension check runs first, so a badly shaped source array fails before any index
        /// lookup. The result holds one value per site for mPin alone.
        /// </summary>
        public TElementType[] ExtractPinData()
        {
            VerifyMeasurementDataDimension();
            return ExtractData();
        }

        private TElementType[] ExtractData()
        {
            // IndexOf returns the first match. A result of -1 means the requested pin is not among
            // the expanded context pins, and that is reported as an argument error.
            var pinIndex = System.Array.IndexOf(mPinsInContext, mPin);
            if (pinIndex == -1)
            {
                throw new PinMapArgumentException(string.Format(
                    NationalInstruments.PinMapFramework.Properties.ErrorMessages.PinNotInLookupErrorMessage, mPin), "pin");
            }

            // This call must come before any GetMeasurementData call, because it sets
            // AllChannelGroupsHaveOnePin, which the flat-array subclass reads.
            SetupDataExtraction(out int[,] channelGroupIndices, out int[,] channelIndices);

            // Results follow the order of SiteNumbers, so retVal[i] belongs to SiteNumbers[i].
            var retVal = new TElementType[mPinMapContext.SiteNumbers.Length];
            for (int siteIndex = 0; siteIndex < mPinMapContext.SiteNumbers.Length; siteIndex++)
            {
                // Both index tables are addressed as [pin, site], which is the reverse of the
                // result layout.
                var instrumentChannelGroupIndex = channelGroupIndices[pinIndex, siteIndex];
                var instrumentChannelIndex = channelIndices[pinIndex, siteIndex];

                retVal[siteIndex] = GetMeasurementData(instrumentChannelGroupIndex, instrumentChannelIndex);
            }
            return retVal;
        }

        /// <summary>
        /// Rows are sites and columns are pins. For example, 2 sites and 3 pins give a 2 by 3
        /// array.
        /// </summary>
        public TElementType[,] ExtractAllPinData2D()
        {
            VerifyMeasurementDataDimension();

            var numberOfPins = mPinsInContext.Length;
            var retVal = new RowAndColumnArrayRectangular<TElementType>(mPinMapContext.SiteNumbers.Length, numberOfPins);

            ExtractAllData(retVal, numberOfPins);
            return retVal.GetUnderlyingArray();
        }

        public TElementType[][] ExtractAllPinDataJagged()
        {
            VerifyMeasurementDataDimension();

            var numberOfPins = mPinsInContext.Length;
            var retVal = new RowAndColumnArrayJagged<TElementType>(mPinMapContext.SiteNumbers.Length, numberOfPins);

            ExtractAllData(retVal, numberOfPins);

            return retVal.GetUnderlyingArray();
        }

        /// <summary>
        /// This method is shared by the rectangular and jagged results through IRowAndColumnArray,
        /// and it fills every (site, pin) cell once.
        /// </summary>
        private void ExtractAllData(IRowAndColumnArray<TElementType> initializedPinDataArray, int numberOfPins)
        {
            SetupDataExtraction(out int[,] channelGroupIndices, out int[,] channelIndices);

            for (int siteIndex = 0; siteIndex < mPinMapContext.SiteNumbers.Length; siteIndex++)
            {
                for (int pinIndex = 0; pinIndex < numberOfPins; pinIndex++)
                {
                    var instrumentChannelGroupIndex = channelGroupIndices[pinIndex, siteIndex];
                    var instrumentChannelIndex = channelIndices[pinIndex, siteIndex];

                    initializedPinDataArray.SetElement(siteIndex, pinIndex, GetMeasurementData(instrumentChannelGroupIndex, instrumentChannelIndex));
                }
            }
        }

        /// <summary>
        /// The first table returned by GetChannelGroupAndChannelIndex is discarded. The per-group
        /// counts of distinct channel pins follow instrument order. All returns true for an empty
        /// sequence, so with no channel groups the flag is true.
        /// </summary>
        private void SetupDataExtraction(out int[,] channelGroupIndices, out int[,] channelIndices)
        {
            PinQueryData.GetChannelGroupAndChannelIndex(out int[] _, out channelGroupIndices, out channelIndices);

            var channelGroupsInOrder = PinQueryData.GetInstrumentOrder(out var channelGroupsToPinsTouchedByChannelsInChannelGroup);
            var numberOfPinsPerChannelForChannelGroup = channelGroupsInOrder.Select(group => PinQueryData.GetUniqueChannelPins(group).Count);

            // For example, counts {1, 1, 1} set the flag to true, and counts {2, 1} set it to
            // false.
            AllChannelGroupsHaveOnePin = numberOfPinsPerChannelForChannelGroup.All(x => x == 1);
        }
    }

    internal class PinDataExtractorFor1DSourceData<T> : PinDataExtractor<T, T[]>
    {
        public PinDataExtractorFor1DSourceData
        (
                string instrumentTypeId,
                PinMapContext context,
                T[] data,
                string[] pinsInContext,
                string pin
        ) : base(instrumentTypeId, context, data, pinsInContext, pin)
        {
        }

        protected override void VerifyMeasurementDataDimension()
        {
            PinQueryData.VerifyMeasurementDataDimension(Data, true);
        }

        /// <summary>
        /// When the flag is set, the flat array holds one value per channel group, so the channel
        /// index is ignored. Otherwise the offset is the pin-count sum of the earlier groups. For
        /// example, with counts {2, 3}, channelGroupIndex 1 and channelIndex 2 read element 2 + 2 =
        /// 4. GetInstrumentOrder and the sum are recomputed on every call.
        /// </summary>
        protected override T GetMeasurementData(int channelGroupIndex, int channelIndex)
        {
            if (AllChannelGroupsHaveOnePin)
            {
                return Data[channelGroupIndex];
            }
            // The flat array holds the channel groups one after another, so the channel index is
            // offset by the channels of the groups before this one.
            return Data[PinQueryData.GetInstrumentOrder(out _).Take(channelGroupIndex).Sum(group => PinQueryData.GetUniqueChannelPins(group).Count) + channelIndex];
        }
    }

    internal class PinDataExtractorFor2DSourceData<T> : PinDataExtractor<T, T[,]>
    {
        public PinDataExtractorFor2DSourceData
        (
            string instrumentTypeId,
            PinMapContext context,
            T[,] data,
            string[] pinsInContext,
            string pin
        ) : base(instrumentTypeId, context, data, pinsInContext, pin)
        {
        }

        protected override void VerifyMeasurementDataDimension()
        {
            PinQueryData.VerifyMeasurementDataDimension(Data, true);
        }

        /// <summary>
        /// The rectangular source is addressed as [channel group, channel].
        /// </summary>
        protected override T GetMeasurementData(int channelGroupIndex, int channelIndex)
        {
            return Data[channelGroupIndex, channelIndex];
        }
    }

    internal class PinDataExtractorForJaggedSourceData<T> : PinDataExtractor<T, T[][]>
    {
        public PinDataExtractorForJaggedSourceData
        (
            string instrumentTypeId,
            PinMapContext context,
            T[][] data,
            string[] pinsInContext,
            string pin
        ) : base(instrumentTypeId, context, data, pinsInContext, pin)
        {
        }

        protected override void VerifyMeasurementDataDimension()
        {
            PinQueryData.VerifyMeasurementDataDimension(Data, true);
        }

        /// <summary>
        /// The jagged source has one inner array per channel group, indexed by channel.
        /// </summary>
        protected override T GetMeasurementData(int channelGroupIndex, int channelIndex)
        {
            return Data[channelGroupIndex][channelIndex];
        }
    }

    /// <summary>
    /// Folds every instrument pattern result that maps to one site into that site's single bool
    /// with AND. For example, the entries true, false, true leave false. The delegate reads one
    /// result from whatever shape T has, so this class works for any source layout.
    /// </summary>
    private class PatternResultsCopier<T> : IPerInstrumentToPerSiteDataCopier
    {
        private readonly bool[] mPerSitePatternResults;
        private readonly bool[] mAlreadyInitializedPerSitePatternResult;
        private readonly T mInstrumentPatternResults;
        private readonly Func<T, int, int, bool> mGetSinglePatternResult;

        public PatternResultsCopier(bool[] perSitePatternResults, T instrumentPatternResults, Func<T, int, int, bool> getSinglePatternResult)
        {
            mPerSitePatternResults = perSitePatternResults;
            // This array runs parallel to the destination and starts all false. The first entry
            // for a site is therefore assigned, not ANDed, and the destination's prior contents
            // never affect the result.
            mAlreadyInitializedPerSitePatternResult = new bool[perSitePatternResults.Length];
            mInstrumentPatternResults = instrumentPatternResults;
            mGetSinglePatternResult = getSinglePatternResult;
        }

        public void CopyDataFromPerInstrumentToPerSiteStructure(int sourceDimension0Index, int sourceDimension1Index, int destinationIndex)
        {
            var singlePatternResult = mGetSinglePatternResult(mInstrumentPatternResults, sourceDimension0Index, sourceDimension1Index);

            if (!mAlreadyInitializedPerSitePatternResult[destinationIndex])
            {
                mPerSitePatternResults[destinationIndex] = singlePatternResult;
                mAlreadyInitializedPerSitePatternResult[destinationIndex] = true;
            }
            else
            {
                mPerSitePatternResults[destinationIndex] &= singlePatternResult;
            }
        }
    }

    /// <summary>
    /// ORs each sample of one instrument waveform into the site's row of the destination. The
    /// existing contents of the destination are kept, so it should start at zero. The loop length
    /// comes from the instrument array's third dimension, so the destination's second dimension
    /// must be at least that long.
    /// </summary>
    private class MultidimensionalWaveformCopier : IPerInstrumentToPerSiteDataCopier
    {
        private readonly uint[,,] mInstrumentWaveforms;
        private readonly uint[,] mPerSiteWaveforms;

        public MultidimensionalWaveformCopier(uint[,] perSiteWaveforms, uint[,,] instrumentWaveforms)
        {
            mInstrumentWaveforms = instrumentWaveforms;
            mPerSiteWaveforms = perSiteWaveforms;
        }

        public void CopyDataFromPerInstrumentToPerSiteStructure(int sourceDimension0Index, int sourceDimension1Index, int destinationIndex)
        {
            for (int i = 0; i < mInstrumentWaveforms.GetLength(2); i++)
            {
                var instrumentWaveform = mInstrumentWaveforms[sourceDimension0Index, sourceDimension1Index, i];
                mPerSiteWaveforms[destinationIndex, i] |= instrumentWaveform;
            }
        }
    }

    /// <summary>
    /// The first waveform for a site sets the row's length. Later waveforms for the same site are
    /// ORed element by element over their own length, so they must not be longer than the first.
    /// </summary>
    private class JaggedWaveformCopier : IPerInstrumentToPerSiteDataCopier
    {
        private readonly uint[][][] mInstrumentWaveforms;
        private readonly uint[][] mPerSiteWaveforms;

        public JaggedWaveformCopier(uint[][] perSiteWaveforms, uint[][][] instrumentWaveforms)
        {
            mInstrumentWaveforms = instrumentWaveforms;
            mPerSiteWaveforms = perSiteWaveforms;
        }

        public void CopyDataFromPerInstrumentToPerSiteStructure(int sourceDimension0Index, int sourceDimension1Index, int destinationIndex)
        {
            var instrumentWaveform = mInstrumentWaveforms[sourceDimension0Index][sourceDimension1Index];

            if (mPerSiteWaveforms[destinationIndex] == null)
            {
                // The first waveform for a site is copied, so later ORs leave the instrument
                // array unchanged.
                mPerSiteWaveforms[destinationIndex] = (uint[])instrumentWaveform.Clone();
            }
            else
            {
                for (int i = 0; i < instrumentWaveform.Length; i++)
                {
                    mPerSiteWaveforms[destinationIndex][i] |= instrumentWaveform[i];
                }
            }
        }
    }

    /// <summary>
    /// Pairs an instrument name with one of its channel groups. ChannelIds starts empty, and its
    /// items are added through the list itself.
    /// </summary>
    private class ChannelGroupInformation
    {
        public ChannelGroupInformation(string instrumentName, ChannelGroup channelGroup)
        {
            ChannelGroup = channelGroup;
            InstrumentName = instrumentName;
            ChannelIds = new List<string>();
        }

        public string InstrumentName { get; private set; }
        public ChannelGroup ChannelGroup { get; private set; }

        public List<string> ChannelIds { get; private set; }
    }

    /// <summary>
    /// Holds one slot per channel index. A slot stays null until it is set, and setting it again
    /// replaces the stored list.
    /// </summary>
    private class PinSitePairsByChannel : IPinSitePairsByChannel
    {
        private readonly IList<IPinSitePair>[] mPinSitePairs;

        public PinSitePairsByChannel(int numberOfChannels)
        {
            mPinSitePairs = new IList<IPinSitePair>[numberOfChannels];
        }

        public void SetPinSitePairsForChannel(int channelIndex, IList<IPinSitePair> pinSitePairList)
        {
            mPinSitePairs[channelIndex] = pinSitePairList;
        }

        public IList<IPinSitePair> GetPinSitePairsForChannel(int channelIndex)
        {
            return mPinSitePairs[channelIndex];
        }
    }

    private class PinSitePair : IPinSitePair
    {
        public PinSitePair(Pin pin)
        {
            PinName = pin.Name;
            // A DUT pin takes its site's number, and any other pin type gets -1.
            SiteNumber = pin is DUTPin dutPin ? dutPin.Site.SiteNumber : -1;
        }

        public string PinName { get; }

        public int SiteNumber { get; }
    }

    private delegate void GetChannelPinIndexAndSiteIndexDelegate(int channelIndex, out int channelPinIndex, out int channelSiteIndex);

    /// <summary>
    /// sourceDimension0Index and sourceDimension1Index select the source entry, and
    /// destinationIndex selects the per-site slot. Each shown implementation handles repeated calls
    /// for the same destination by merging, not by overwriting.
    /// </summary>
    private interface IPerInstrumentToPerSiteDataCopier
    {
        void CopyDataFromPerInstrumentToPerSiteStructure(int sourceDimension0Index, int sourceDimension1Index, int destinationIndex);
    }

    /// <summary>
    /// ValidateAndExpandPinNames and ValidateAndExpandPinName take one of these values to limit
    /// which pin kinds they accept.
    /// </summary>
    private enum ValidPinTypes
    {
        AllPins,
        DUTPinsOnly,
        SystemPinsOnly
    }

    private enum ValidRelayTypes
    {
        AllRelays,
        SiteRelaysOnly,
        SystemRelaysOnly
    }
}
