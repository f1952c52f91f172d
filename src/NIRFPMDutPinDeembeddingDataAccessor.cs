/*
 * Builds per-site, per-pin tables of RFPM session, port, deembedding file path and orientation for
 * every DUT pin connected to an niRFPM instrument. Each public call makes a fresh helper, which
 * lists the pins on construction. The helper then fills both a rectangular and a jagged copy of
 * each table in one pass and returns the shape the caller asked for. Rows follow the order of
 * sites in the context state and columns the pin order returned by ClassifyPins, so one index pair
 * addresses the same pin in all four tables.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.PinMapFramework.Properties;

#nullable enable

namespace NationalInstruments.PinMapFramework
{
    internal static class NIRFPMDutPinDeembeddingDataAccessor
    {
        /// <summary>
        /// Rectangular overload: entry [site, pin] of each array describes one DUT pin on one site.
        /// </summary>
        public static void GetDeembeddingData(PinMapContext pinMapContext, out ulong[,]? sessionData, out string[,]? portLists, out string[,]? deembeddingFilePaths, out int[,]? deembeddingOrientations)
        {
            new NIRFPMDutPinDeembeddingDataAccessorHelper(pinMapContext).GetRFPMDeembeddingData(out sessionData, out portLists, out deembeddingFilePaths, out deembeddingOrientations);
        }

        /// <summary>
        /// Jagged overload: the same data held as one array per site.
        /// </summary>
        public static void GetDeembeddingData(PinMapContext pinMapContext, out ulong[][]? sessionData, out string[][]? portLists, out string[][]? deembeddingFilePaths, out int[][]? deembeddingOrientations)
        {
            new NIRFPMDutPinDeembeddingDataAccessorHelper(pinMapContext).GetRFPMDeembeddingData(out sessionData, out portLists, out deembeddingFilePaths, out deembeddingOrientations);
        }

        private class NIRFPMDutPinDeembeddingDataAccessorHelper
        {
            private readonly PinMapContext mPinMapContext;
            /// <summary>
            /// Pin names fixed at construction; their order sets the column order of every table.
            /// </summary>
            private readonly List<string> mDUTPinNames;

            // multidimensional sessions
            private ulong[,] mSessions;
            // jagged sessions
            private ulong[][] mSessionsJagged;
            // multidimensional port lists
            private string[,] mPortLists;
            // jagged port lists
            private string[][] mPortListsJagged;
            // multidimensional deembedding file paths
            private string[,] mDeembeddingFilePaths;
            // jagged deembedding file paths
            private string[][] mDeembeddingFilePathsJagged;
            // multidimensional deembedding orientations
            private int[,] mDeembeddingOrientations;
            // jagged deembedding orientations
            private int[][] mDeembeddingOrientationsJagged;

            internal NIRFPMDutPinDeembeddingDataAccessorHelper(PinMapContext pinMapContext)
            {
                mPinMapContext = pinMapContext;
                mDUTPinNames = GetAllDutPinsConnectedToRFPM();
            }

            internal void GetRFPMDeembeddingData(out ulong[,]? sessionData, out string[,]? portLists, out string[,]? deembeddingFilePaths, out int[,]? deembeddingOrientations)
            {
                // The tables are rebuilt on every call, so each call reflects the current sessions
                // and file paths.
                BuildDeembeddingData();
                sessionData = mSessions;
                portLists = mPortLists;
                deembeddingFilePaths = mDeembeddingFilePaths;
                deembeddingOrientations = mDeembeddingOrientations;
            }

            internal void GetRFPMDeembeddingData(out ulong[][]? sessionData, out string[][]? portLists, out string[][]? deembeddingFilePaths, out int[][]? deembeddingOrientations)
            {
                BuildDeembeddingData();
                sessionData = mSessionsJagged;
                portLists = mPortListsJagged;
                deembeddingFilePaths = mDeembeddingFilePathsJagged;
                deembeddingOrientations = mDeembeddingOrientationsJagged;
            }

            private void BuildDeembeddingData()
            {
                // With no sites or no matching pins the tables are created empty rather than null,
                // e.g. 2 sites and 3 pins give 2 by 3 tables.
                var siteCount = mPinMapContext.State.Sites.Count;
                var pinCount = mDUTPinNames.Count;

                // initialize multidimensional arrays and jagged arrays
                mSessions = new ulong[siteCount, pinCount];
                mSessionsJagged = new ulong[siteCount][];

                mPortLists = new string[siteCount, pinCount];
                mPortListsJagged = new string[siteCount][];

                mDeembeddingFilePaths = new string[siteCount, pinCount];
                mDeembeddingFilePathsJagged = new string[siteCount][];

                mDeembeddingOrientations = new int[siteCount, pinCount];
                mDeembeddingOrientationsJagged = new int[siteCount][];

                BuildDUTPinDeembeddingData(siteCount);
            }

            private void BuildDUTPinDeembeddingData(int siteCount)
            {
                for (int siteIndex = 0; siteIndex < siteCount; siteIndex++)
                {
                    var site = mPinMapContext.State.Sites[siteIndex];
                    var pinCount = mDUTPinNames.Count;

                    // Each jagged row gets the same pin count as the rectangular arrays, so both
                    // shapes stay equal index for index.
                    mSessionsJagged[siteIndex] = new ulong[pinCount];
                    mPortListsJagged[siteIndex] = new string[pinCount];
                    mDeembeddingFilePathsJagged[siteIndex] = new string[pinCount];
                    mDeembeddingOrientationsJagged[siteIndex] = new int[pinCount];

                    for (int pinIndex = 0; pinIndex < pinCount; pinIndex++)
                    {
                        // A pin without an RFPM session throws here, which ends the build before
                        // any table is returned.
                        GetDutPinDeembeddingDataForPin(site, mDUTPinNames[pinIndex], out var session, out var port, out var deembeddingFilePath, out var deembeddingOrientation);

                        mSessions[siteIndex, pinIndex] = session;
                        mSessionsJagged[siteIndex][pinIndex] = session;

                        mPortLists[siteIndex, pinIndex] = port;
                        mPortListsJagged[siteIndex][pinIndex] = port;

                        mDeembeddingOrientations[siteIndex, pinIndex] = deembeddingOrientation;
                        mDeembeddingOrientationsJagged[siteIndex][pinIndex] = deembeddingOrientation;

                        // Relative paths are resolved through the context before storing, so both
                        // shapes hold the resolved path; session, port and orientation are stored
                        // as read.
                        deembeddingFilePath = mPinMapContext.ResolvePathIfRelative(deembeddingFilePath);
                        mDeembeddingFilePaths[siteIndex, pinIndex] = deembeddingFilePath;
                        mDeembeddingFilePathsJagged[siteIndex][pinIndex] = deembeddingFilePath;
                    }
                }
            }

            private static void GetDutPinDeembeddingDataForPin(Site site, string pinName, out ulong session, out string port, out string deembeddingFilePath, out int deembeddingOrientation)
            {
                // Looks up the pin's niRFPM connection on this site; the channel group of that
                // connection's channel holds the RFPM driver session.
                var dutPin = site.GetDUTPin(pinName, "niRFPM");
                var channel = dutPin.Channel;
                var rfpmSession = channel.ChannelGroup.GetDriverSession("niRFPM");
                // The session must be stored as a ulong; anything else, including no session,
                // raises a PinMapException naming the instrument.
                if (!(rfpmSession is ulong))
                {
                    throw new PinMapException(string.Format(ErrorMessages.NoSessionSetNIRFInstrumentErrorMessage, channel.Instrument.Name));
                }

                // The channel id serves as the port entry.
                port = channel.Id;
                // The null-forgiving access assumes every RFPM-connected pin has a deembedding
                // file; the orientation enum is stored as its integer value.
                deembeddingFilePath = dutPin.ConnectionDeembeddingFile!.FilePath;
                deembeddingOrientation = (int)dutPin.ConnectionDeembeddingFile.Orientation;
                session = (ulong)rfpmSession!;
            }

            private List<string> GetAllDutPinsConnectedToRFPM()
            {
                // Keeps the pins with an niRFPM connection, applying no capability filter.
                var dutPinsConnectedToRFPM = mPinMapContext.State.PinNames.Where(pinName => mPinMapContext.PinMatchesInstrumentAndCapability(pinName, "niRFPM", null)).ToArray();
                // Only the pin names output of ClassifyPins is kept; the second output is
                // discarded.
                mPinMapContext.ClassifyPins(dutPinsConnectedToRFPM, out var pinNames, out _);
                return pinNames;
            }
        }
    }
}
