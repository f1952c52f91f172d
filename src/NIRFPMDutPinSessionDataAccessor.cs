/*
 * Turns a pin map context and a list of DUT pin names into per-site arrays for niRFPM Configure
 * DUT Connection Information 2D: one session per site, and a port, de-embedding file path and
 * orientation per site and pin. A helper object made for each call holds the inputs and outputs.
 * The two public overloads hand it rectangular or jagged array wrappers through I2DArray, so one
 * build routine fills either shape. For each site, the first pin's connection chooses the channel
 * group, every pin must sit on that same group, and that group's niRFPM driver session becomes the
 * site's session. Per-site pin map contexts are created last.
 */
using NationalInstruments.PinMapFramework.Properties;
using System.Collections.Generic;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Builds the per-site and per-site-per-pin arrays of DUT pins passed to niRFPM Configure DUT
    /// Connection Information 2D. Both overloads share one helper and differ only in whether the 2D
    /// outputs are rectangular or jagged.
    /// </summary>
    internal static class NIRFPMDutPinSessionDataAccessor
    {
        /// <summary>
        /// Validates the pins and returns arrays to pass to niRFPM Configure DUT Connection Information 2D.
        /// </summary>
        /// <param name="pinMapContext">The relevant pin map context.</param>
        /// <param name="pinNames">Pin Names to validate.</param>
        /// <param name="pinMapContexts">Returns per-site pin map contexts.</param>
        /// <param name="sessions">Returns sessions in the sites.</param>
        /// <param name="portLists">Returns port lists</param>
        /// <param name="deembeddingFilePaths">The deembedding file paths</param>
        /// <param name="deembeddingOrientations">The deembedding file orientations</param>
        internal static void GetDUTPinSessionData(PinMapContext pinMapContext, string[] pinNames, out IPinMapContext[] pinMapContexts, out ulong[] sessions, out string[,] portLists, out string[,] deembeddingFilePaths, out int[,] deembeddingOrientations)
        {
            new NIRFPMDutPinSessionDataAccessorHelper(pinMapContext, pinNames).GetDUTPinSessionData(out pinMapContexts, out sessions, out portLists, out deembeddingFilePaths, out deembeddingOrientations);
        }

        /// <summary>
        /// Validates the pins and returns arrays to pass to niRFPM Configure DUT Connection Information 2D.
        /// </summary>
        /// <param name="pinMapContext">The relevant pin map context.</param>
        /// <param name="pinNames">Pin Names to validate.</param>
        /// <param name="pinMapContexts">Returns per-site pin map contexts.</param>
        /// <param name="sessions">Returns sessions in the sites.</param>
        /// <param name="portLists">Returns port lists</param>
        /// <param name="deembeddingFilePaths">The deembedding file paths</param>
        /// <param name="deembeddingOrientations">The deembedding file orientations</param>
        internal static void GetDUTPinSessionData(PinMapContext pinMapContext, string[] pinNames, out IPinMapContext[] pinMapContexts, out ulong[] sessions, out string[][] portLists, out string[][] deembeddingFilePaths, out int[][] deembeddingOrientations)
        {
            new NIRFPMDutPinSessionDataAccessorHelper(pinMapContext, pinNames).GetDUTPinSessionData(out pinMapContexts, out sessions, out portLists, out deembeddingFilePaths, out deembeddingOrientations);
        }

        /// <summary>
        /// Wraps a T[siteCount, pinCount] array; Data stays null until Initialize runs, so SetItem
        /// must come after Initialize.
        /// </summary>
        private class Rectangular2DArray<T> : I2DArray<T>
        {
            public T[,] Data { get; private set; }

            public void Initialize(int siteCount, int pinCount)
            {
                Data = new T[siteCount, pinCount];
            }

            public void SetItem(int siteIndex, int pinIndex, T data)
            {
                Data[siteIndex, pinIndex] = data;
            }
        }

        /// <summary>
        /// Same contract as the rectangular wrapper but backed by one row array per site, each
        /// allocated with pinCount slots in Initialize, so all rows have equal length.
        /// </summary>
        private class Jagged2DArray<T> : I2DArray<T>
        {
            public T[][] Data { get; private set; }

            public void Initialize(int siteCount, int pinCount)
            {
                Data = new T[siteCount][];
                for (var siteIndex = 0; siteIndex < siteCount; siteIndex++)
                {
                    Data[siteIndex] = new T[pinCount];
                }
            }

            public void SetItem(int siteIndex, int pinIndex, T data)
            {
                Data[siteIndex][pinIndex] = data;
            }
        }

        /// <summary>
        /// Holds one call's inputs and the arrays being filled; both public entry points create a
        /// fresh instance, so these mutable fields are not shared between calls.
        /// </summary>
        private class NIRFPMDutPinSessionDataAccessorHelper
        {
            private readonly PinMapContext mPinMapContext;
            private readonly string[] mPinNames;

            /// <summary>
            /// Allocated by BuildSessionDataArraysForDUTPins; the three wrapper fields below must
            /// be assigned before that build runs, since it calls Initialize on them.
            /// </summary>
            private ulong[] mSessions;
            private I2DArray<string> mPortsLists;
            private I2DArray<string> mDeembeddingFilePaths;
            private I2DArray<int> mDeembeddingOrientations;

            internal NIRFPMDutPinSessionDataAccessorHelper(PinMapContext pinMapContext, string[] pinNames)
            {
                mPinMapContext = pinMapContext;
                mPinNames = pinNames;
            }

            /// <summary>
            /// Assigns the wrapper fields first because the build calls Initialize and SetItem
            /// through them, and reads Data only after the build, once it has been allocated. If
            /// any pin fails validation, the PinMapException leaves this method before any out
            /// value is assigned.
            /// </summary>
            internal void GetDUTPinSessionData(out IPinMapContext[] pinMapContexts, out ulong[] sessions, out string[,] portLists, out string[,] deembeddingFilePaths, out int[,] deembeddingOrientations)
            {
                var portListsArray = new Rectangular2DArray<string>();
                var deembeddingFilePathsArray = new Rectangular2DArray<string>();
                var deembeddingOrientationsArray = new Rectangular2DArray<int>();

                mPortsLists = portListsArray;
                mDeembeddingFilePaths = deembeddingFilePathsArray;
                mDeembeddingOrientations = deembeddingOrientationsArray;

                BuildSessionDataArraysForDUTPins();

                sessions = mSessions;
                portLists = portListsArray.Data;
                deembeddingFilePaths = deembeddingFilePathsArray.Data;
                deembeddingOrientations = deembeddingOrientationsArray.Data;

                // Built last and from SiteNumbers rather than State.Sites, so contexts are only
                // created once every site has passed validation.
                pinMapContexts = CreatePerSitePinMapContexts();
            }

            /// <summary>
            /// Jagged counterpart of the overload above; the steps and their order are the same,
            /// only the wrapper type differs.
            /// </summary>
            internal void GetDUTPinSessionData(out IPinMapContext[] pinMapContexts, out ulong[] sessions, out string[][] portLists, out string[][] deembeddingFilePaths, out int[][] deembeddingOrientations)
            {
                var portListsArray = new Jagged2DArray<string>();
                var deembeddingFilePathsArray = new Jagged2DArray<string>();
                var deembeddingOrientationsArray = new Jagged2DArray<int>();

                mPortsLists = portListsArray;
                mDeembeddingFilePaths = deembeddingFilePathsArray;
                mDeembeddingOrientations = deembeddingOrientationsArray;

                BuildSessionDataArraysForDUTPins();

                sessions = mSessions;
                portLists = portListsArray.Data;
                deembeddingFilePaths = deembeddingFilePathsArray.Data;
                deembeddingOrientations = deembeddingOrientationsArray.Data;

                pinMapContexts = CreatePerSitePinMapContexts();
            }


            /// <summary>
            /// Sizes every output by site count and pin count, e.g. 2 sites and 3 pins give 2
            /// sessions and three 2x3 tables, then fills each site's row and session in State.Sites
            /// order.
            /// </summary>
            private void BuildSessionDataArraysForDUTPins()
            {
                var numSites = mPinMapContext.State.Sites.Count;
                var numPins = mPinNames.Length;
                mSessions = new ulong[numSites];
                mPortsLists.Initialize(numSites, numPins);
                mDeembeddingFilePaths.Initialize(numSites, numPins);
                mDeembeddingOrientations.Initialize(numSites, numPins);

                for (var siteIndex = 0; siteIndex < numSites; siteIndex++)
                {
                    var site = mPinMapContext.State.Sites[siteIndex];
                    // Looked up once per site and reused both to validate that site's pins and to
                    // read its session.
                    var channelGroup = GetChannelGroupForSite(site);

                    BuildPortListsAndDeembeddingFilePathsForSite(site, channelGroup, siteIndex);

                    mSessions[siteIndex] = GetSessionDataForSite(channelGroup);
                }
            }

            private IPinMapContext[] CreatePerSitePinMapContexts()
            {
                var pinMapContexts = new List<IPinMapContext>();

                foreach (var siteNumber in mPinMapContext.SiteNumbers)
                {
                    pinMapContexts.Add(CreateSingleSitePinMapContext(siteNumber));
                }

                return pinMapContexts.ToArray();
            }

            private IPinMapContext CreateSingleSitePinMapContext(int siteNumber)
            {
                return mPinMapContext.CreatePinMapContextWithSite(siteNumber);
            }

            /// <summary>
            /// Chooses a site's channel group from the first pin name, so pinNames needs at least
            /// one entry whenever there is a site; the pin and de-embedding out values are
            /// discarded.
            /// </summary>
            private ChannelGroup GetChannelGroupForSite(Site site)
            {
                DUTPin pin;
                string deembeddingFilePath;
                int deembeddingOrientation;
                return GetConnectionForDUTPinName(mPinNames[0], site, out pin, out deembeddingFilePath, out deembeddingOrientation).ChannelGroup;
            }

            /// <summary>
            /// The niRFPM session is stored on the channel group as an object; anything other than
            /// a boxed ulong, null included, raises a PinMapException naming the instrument.
            /// </summary>
            private static ulong GetSessionDataForSite(ChannelGroup channelGroup)
            {
                var session = channelGroup.GetDriverSession(NIRFPMInstrument.TypeIdName);

                if (!(session is ulong))
                {
                    throw new PinMapException(string.Format(ErrorMessages.NoSessionSetNIRFInstrumentErrorMessage, channelGroup.Instrument.Name));
                }

                return (ulong)session;
            }

            /// <summary>
            /// Fills one site's row in pinNames order, so column j refers to pinNames[j] for every
            /// site.
            /// </summary>
            private void BuildPortListsAndDeembeddingFilePathsForSite(Site site, ChannelGroup channelGroup, int siteIndex)
            {
                var numPins = mPinNames.Length;

                for (var pinIndex = 0; pinIndex < numPins; pinIndex++)
                {
                    DUTPin pin;
                    string deembeddingFilePath;
                    int deembeddingOrientation;
                    var connection = GetConnectionForDUTPinName(mPinNames[pinIndex], site, out pin, out deembeddingFilePath, out deembeddingOrientation);

                    // Rejects a pin whose channel belongs to a different group than the first
                    // pin's, e.g. pins of one site spread over two niRFPM instruments.
                    ValidatePinConnectedToSiteRFPMInstrument(connection, channelGroup, site);

                    var channelId = connection.Id;

                    mPortsLists.SetItem(siteIndex, pinIndex, channelId);
                    // Relative de-embedding paths are resolved against the pin map context before
                    // being stored; the orientation was already converted to its int value.
                    mDeembeddingFilePaths.SetItem(siteIndex, pinIndex, mPinMapContext.ResolvePathIfRelative(deembeddingFilePath));
                    mDeembeddingOrientations.SetItem(siteIndex, pinIndex, deembeddingOrientation);
                }
            }

            /// <summary>
            /// Looks up the pin on this site for the niRFPM type and throws a PinMapException
            /// naming pin and site when it has no channel; otherwise returns the channel plus the
            /// unresolved de-embedding path and the orientation as an int.
            /// </summary>
            private static Channel GetConnectionForDUTPinName(string pinName, Site site, out DUTPin pin, out string deembeddingFilePath, out int deembeddingOrientation)
            {
                pin = site.GetDUTPin(pinName, NIRFPMInstrument.TypeIdName);
                var channel = pin.Channel;
                if (channel is null)
                {
                    throw new PinMapException(string.Format(ErrorMessages.NoChannelConnectedToDUTPinErrorMessage, pinName, site.SiteNumber));
                }

                deembeddingFilePath = pin.ConnectionDeembeddingFile.FilePath;
                deembeddingOrientation = (int)pin.ConnectionDeembeddingFile.Orientation;

                return channel;
            }

            private static void ValidatePinConnectedToSiteRFPMInstrument(Channel channel, ChannelGroup channelGroup, Site site)
            {
                if (channel.ChannelGroup != channelGroup)
                {
                    throw new PinMapException(string.Format(ErrorMessages.NotAllPinsInSiteConnectedToSameRFPMInstrument, site.SiteNumber));
                }
            }
        }

        /// <summary>
        /// Lets the shared build write into either array shape; T is contravariant because values
        /// only flow in.
        /// </summary>
        private interface I2DArray<in T>
        {
            void Initialize(int siteCount, int pinCount);
            void SetItem(int siteIndex, int pinIndex, T data);
        }
    }
}
