/*
 * Collects de-embedding data for all system pins in the pin map that are connected to an niRFPM
 * instrument, with no caller-supplied pin list. The helper's constructor picks the pins.
 * GetRFPMDeembeddingData then sizes four parallel arrays by that pin count and fills slot i from
 * the i-th pin: its channel group's niRFPM session, the channel id as port, the resolved
 * de-embedding path and the orientation as an int.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    internal static class NIRFPMSystemPinDeembeddingDataAccessor
    {
        public static void GetDeembeddingData(PinMapContext pinMapContext, out ulong[] sessionData,
           out string[] portList, out string[] deembeddingFilePaths, out int[] deembeddingOrientations)
        {
            new NIRFPMSystemPinDeembeddingDataAccessorHelper(pinMapContext).GetRFPMDeembeddingData(out sessionData, out portList, out deembeddingFilePaths, out deembeddingOrientations);
        }

        private class NIRFPMSystemPinDeembeddingDataAccessorHelper
        {
            private readonly PinMapContext mPinMapContext;
            private readonly List<string> mSystemPinNames;

            private ulong[] mSessions;
            private string[] mPortList;
            private string[] mDeembeddingFilePaths;
            private int[] mDeembeddingOrientations;

            /// <summary>
            /// The pin list is computed once here, so an instance keeps the set of pins found at
            /// construction.
            /// </summary>
            internal NIRFPMSystemPinDeembeddingDataAccessorHelper(PinMapContext pinMapContext)
            {
                mPinMapContext = pinMapContext;
                mSystemPinNames = GetAllSystemPinsConnectedToRFPM();
            }

            internal void GetRFPMDeembeddingData(out ulong[] sessionData, out string[] portLists, out string[] deembeddingFilePaths, out int[] deembeddingOrientations)
            {
                BuildDeembeddingData();
                sessionData = mSessions;
                portLists = mPortList;
                deembeddingFilePaths = mDeembeddingFilePaths;
                deembeddingOrientations = mDeembeddingOrientations;
            }

            /// <summary>
            /// With no matching system pins, all four arrays are empty rather than null.
            /// </summary>
            private void BuildDeembeddingData()
            {
                var numPins = mSystemPinNames.Count;
                mSessions = new ulong[numPins];
                mPortList = new string[numPins];
                mDeembeddingFilePaths = new string[numPins];
                mDeembeddingOrientations = new int[numPins];

                BuildSystemPinDeembeddingData();
            }

            private void BuildSystemPinDeembeddingData()
            {
                for (var pinIndex = 0; pinIndex < mSystemPinNames.Count; pinIndex++)
                {
                    GetSystemPinDeembeddingDataForPin(mSystemPinNames[pinIndex], out mSessions[pinIndex], out mPortList[pinIndex], out mDeembeddingFilePaths[pinIndex], out mDeembeddingOrientations[pinIndex]);
                }
            }

            private void GetSystemPinDeembeddingDataForPin(string pinName, out ulong session,
                out string port, out string deembeddingFilePath, out int deembeddingOrientation)
            {
                var pin = mPinMapContext.State.ChannelMap.GetSystemPin(pinName);
                var channel = pin.Channel;
                // Each pin takes the session from its own channel group, so pins on different
                // niRFPM instruments get different sessions; a value that is not a boxed ulong
                // raises a PinMapException naming the instrument.
                var rfpmSession = channel.ChannelGroup.GetDriverSession(NIRFPMInstrument.TypeIdName);
                if (!(rfpmSession is ulong))
                {
                    throw new PinMapException(string.Format(ErrorMessages.NoSessionSetNIRFInstrumentErrorMessage, channel.Instrument.Name));
                }
                port = channel.Id;
                deembeddingFilePath = mPinMapContext.ResolvePathIfRelative(pin.ConnectionDeembeddingFile.FilePath);
                deembeddingOrientation = (int)pin.ConnectionDeembeddingFile.Orientation;
                session = (ulong)rfpmSession;
            }

            private List<string> GetAllSystemPinsConnectedToRFPM()
            {
                // Keeps pin names matching the niRFPM type with no capability filter, then
                // ClassifyPins splits them and only the system-pin list is returned; the DUT-pin
                // list is discarded.
                var pinNamesConnectedToInstrument = mPinMapContext.State.PinNames.Where(pinName => mPinMapContext.PinMatchesInstrumentAndCapability(pinName, NIRFPMInstrument.TypeIdName, null));
                mPinMapContext.ClassifyPins(pinNamesConnectedToInstrument, out _, out List<string> onlySystemPins);
                return onlySystemPins;
            }
        }
    }
}
