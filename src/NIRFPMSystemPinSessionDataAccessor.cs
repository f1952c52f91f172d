/*
 * Builds four parallel arrays for a caller-given list of system pin names: for each pin, the
 * niRFPM session of its channel's group, the channel id as port, the resolved de-embedding file
 * path and the orientation as an int. A per-call helper walks the names in order, finds each pin's
 * channel, records its group in a field, checks that the group supports the niRFPM type, then
 * reads the session from it. Pins may sit on different instruments, each contributing its own
 * session.
 */
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    internal class NIRFPMSystemPinSessionDataAccessor
    {
        internal static void GetSystemPinSessionData(PinMapContext pinMapContext, string[] pinNames, out ulong[] sessions, out string[] portLists, out string[] deembeddingFilePaths, out int[] deembeddingOrientations)
        {
            new NIRFPMSystemPinSessionDataAccessorHelper(pinMapContext, pinNames).GetSystemPinSessionData(out sessions, out portLists, out deembeddingFilePaths, out deembeddingOrientations);
        }

        private class NIRFPMSystemPinSessionDataAccessorHelper
        {
            private readonly PinMapContext mPinMapContext;
            private readonly string[] mPinNames;
            private ulong[] mSessions;
            private string[] mPortLists;
            private string[] mDeembeddingFilePaths;
            private int[] mDeembeddingOrientations;
            /// <summary>
            /// Channel group of the pin being processed; overwritten for each pin and read by the
            /// validation and session steps, so it must be set before either runs.
            /// </summary>
            private ChannelGroup mChannelGroup;

            internal NIRFPMSystemPinSessionDataAccessorHelper(PinMapContext pinMapContext, string[] pinNames)
            {
                mPinMapContext = pinMapContext;
                mPinNames = pinNames;
            }

            internal void GetSystemPinSessionData(out ulong[] sessions, out string[] portLists, out string[] deembeddingFilePaths, out int[] deembeddingOrientations)
            {
                BuildSessionDataArraysForSystemPins();

                sessions = mSessions;
                portLists = mPortLists;
                deembeddingFilePaths = mDeembeddingFilePaths;
                deembeddingOrientations = mDeembeddingOrientations;
            }

            /// <summary>
            /// Entry i of every array corresponds to pinNames[i]; an empty name list yields four
            /// empty arrays.
            /// </summary>
            private void BuildSessionDataArraysForSystemPins()
            {
                var numPins = mPinNames.Length;
                mSessions = new ulong[numPins];
                mPortLists = new string[numPins];
                mDeembeddingFilePaths = new string[numPins];
                mDeembeddingOrientations = new int[numPins];

                for (var pinIndex = 0; pinIndex < numPins; pinIndex++)
                {
                    GetSessionDataForPin(mPinNames[pinIndex], pinIndex);
                }
            }

            private void GetSessionDataForPin(string pinName, int pinIndex)
            {
                SystemPin pin;
                string deembeddingFilePath;
                int deembeddingOrientation;
                var connection = GetConnectionForSystemPinName(pinName, out pin, out deembeddingFilePath, out deembeddingOrientation);
                mChannelGroup = connection.ChannelGroup;
                // Runs before anything is stored for this pin; a group without niRFPM support
                // raises a PinMapException listing the group's supported type ids.
                ValidatePinConnectedToRFPMInstrument(pinName);

                mPortLists[pinIndex] = connection.Id;
                mDeembeddingFilePaths[pinIndex] = deembeddingFilePath;
                mDeembeddingOrientations[pinIndex] = deembeddingOrientation;
                mSessions[pinIndex] = GetSessionForChannelGroup();
            }

            /// <summary>
            /// Throws a PinMapException naming the pin when it has no channel; the de-embedding
            /// path is resolved here, whereas the DUT-pin lookup leaves resolving to its caller.
            /// </summary>
            private Channel GetConnectionForSystemPinName(string pinName, out SystemPin pin, out string deembeddingFilePath, out int deembeddingOrientation)
            {
                pin = mPinMapContext.State.ChannelMap.GetSystemPin(pinName);
                var channel = pin.Channel;
                if (channel is null)
                {
                    throw new PinMapException(string.Format(ErrorMessages.NoChannelConnectedToSystemPinErrorMessage, pin.Name));
                }

                deembeddingFilePath = mPinMapContext.ResolvePathIfRelative(pin.ConnectionDeembeddingFile.FilePath);
                deembeddingOrientation = (int)pin.ConnectionDeembeddingFile.Orientation;

                return channel;
            }

            /// <summary>
            /// Any session value other than a boxed ulong, null included, raises a PinMapException
            /// naming the group's instrument.
            /// </summary>
            private ulong GetSessionForChannelGroup()
            {
                var session = mChannelGroup.GetDriverSession(NIRFPMInstrument.TypeIdName);

                if (!(session is ulong))
                {
                    throw new PinMapException(string.Format(ErrorMessages.NoSessionSetNIRFInstrumentErrorMessage, mChannelGroup.Instrument.Name));
                }

                return (ulong)session;
            }

            private void ValidatePinConnectedToRFPMInstrument(string pinName)
            {
                if (!mChannelGroup.SupportsTypeId(NIRFPMInstrument.TypeIdName))
                {
                    throw new PinMapException(string.Format(ErrorMessages.SystemPinWrongInstrumentTypeErrorMessage, pinName, string.Join(", ", mChannelGroup.SupportedTypeIds), NIRFPMInstrument.TypeIdName));
                }
            }
        }
    }
}
