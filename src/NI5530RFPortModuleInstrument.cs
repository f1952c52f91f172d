using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// This class represents an API to interact with a NI 5530RF Attenuator.
    /// </summary>
    public class NI5530RFPortModuleInstrument : Multiplexer
    {
        public const string NI5530TypeIdName = "ni5530RFPortModule";

        /// <summary>
        /// Property the api user can query to get the Calibration File Path
        /// </summary>
        public virtual string CalibrationFilePath { get; private set; }

        /// <summary>
        /// Information about the 5530 instrument
        /// </summary>
        internal struct NI5530RFPortModuleSessionData
        {
            public ulong NI5530RFPortModuleSession;
            public ulong CalibrationStorageSession;

            public NI5530RFPortModuleSessionData(ulong ni5530Session, ulong calibrationSession)
            {
                NI5530RFPortModuleSession = ni5530Session;
                CalibrationStorageSession = calibrationSession;
            }
        }

        /// <summary>
        /// Set the Hardware Sessions for this instrument
        /// </summary>
        public void SetSessions(ulong ni5530RFPortModuleSession, ulong calibrationStorageSession)
        {
            // Each call replaces both sessions together as one value.
            SessionData = new NI5530RFPortModuleSessionData(ni5530RFPortModuleSession, calibrationStorageSession);
        }

        /// <summary>
        /// Normal constructor, used by normal client Api.
        /// </summary>
        /// <param name="multiplexerName"></param>
        /// <param name="calibrationFilePath"></param>
        public NI5530RFPortModuleInstrument(string multiplexerName, string calibrationFilePath) : base(multiplexerName, NI5530TypeIdName)
        {
            CalibrationFilePath = calibrationFilePath;
        }

        // Necessary for serialization in PinMapGenerator (via deserialization method).
        // Also, necessary for legacy propert bag serialization as well.
        [ExcludeFromCodeCoverage]
        internal NI5530RFPortModuleInstrument() { }

        /// <summary>
        /// Routes and session data are restored by the base; only the calibration path is added
        /// here.
        /// </summary>
        internal NI5530RFPortModuleInstrument(NI5530State state) : base(state)
        {
            CalibrationFilePath = state.CalibrationFilePath;
        }

        [ExcludeFromCodeCoverage]
        internal class NI5530State : MultiplexerState
        {
            public string CalibrationFilePath;

            /// <summary>
            /// The base gets an empty route dictionary and the routes are added afterwards through
            /// SetRoutes.
            /// </summary>
            internal NI5530State(string name, string calibrationFilePath,
                         Dictionary<string, MultiplexerRoute> routes,
                         NI5530RFPortModuleSessionData sessionData) :
                base(name, "ni5530RFPortModule", new Dictionary<string, MultiplexerRoute>(), sessionData)
            {
                SetRoutes(routes);
                CalibrationFilePath = calibrationFilePath;
            }
        }
    }
}
