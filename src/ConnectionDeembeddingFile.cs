/*
 * Holds a deembedding file path and a port orientation for one connection, and turns that
 * orientation into the integer a given driver type expects. DriverSpecificOrientationValue picks
 * one of four private enum mappings by instrument type id. Each mapping property reads the shared
 * Orientation that the constructor sets once.
 */
namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// A deembedding info file for a specific connection.
    /// </summary>
    public class ConnectionDeembeddingFile
    {
        /// <summary>
        /// Creates a new instance of <see cref="ConnectionDeembeddingFile"/>
        /// </summary>
        public ConnectionDeembeddingFile(string filePath, DeembeddingOrientation orientation)
        {
            // Both values are fixed after construction, because the setters are private.
            FilePath = filePath;
            Orientation = orientation;
        }
        /// <summary>
        /// Gets the file path.
        /// </summary>
        public string FilePath { get; private set; }
        /// <summary>
        /// Gets the orientation.
        /// </summary>
        public DeembeddingOrientation Orientation { get; private set; }

        /// <summary>
        /// Translates the general connection orientation into driver-specific number.
        /// </summary>
        /// <param name="instrumentTypeId">Instrument type ID</param>
        public int DriverSpecificOrientationValue(string instrumentTypeId)
        {
            // The match is exact and case-sensitive, and any other id, including null, falls to
            // the default branch. For example, "niRFSA" with Port2TowardDUT returns 3801, while
            // "niDCPower" with the same orientation returns 2.
            switch (instrumentTypeId)
            {
                case "niRFmx":
                    return (int)RFmxOrientation;
                case "niRFSA":
                    return (int)RFSAOrientation;
                case "niRFSG":
                    return (int)RFSGOrientation;
                default:
                    return (int)RFPMOrientation;
                   
            }
        }
        
        /// <summary>
        /// Every orientation other than Port1TowardDUT maps to Port2TowardDUT, and the three
        /// properties below follow the same rule.
        /// </summary>
        private RFmxDeembeddingOrientation RFmxOrientation
        {
            get { return Orientation == DeembeddingOrientation.Port1TowardDUT ? RFmxDeembeddingOrientation.Port1TowardDUT : RFmxDeembeddingOrientation.Port2TowardDUT; }
        }

        private RFSADeembeddingOrientation RFSAOrientation
        {
            get { return Orientation == DeembeddingOrientation.Port1TowardDUT ? RFSADeembeddingOrientation.Port1TowardDUT : RFSADeembeddingOrientation.Port2TowardDUT; }
        }
        
        private RFSGDeembeddingOrientation RFSGOrientation
        {
            get { return Orientation == DeembeddingOrientation.Port1TowardDUT ? RFSGDeembeddingOrientation.Port1TowardDUT : RFSGDeembeddingOrientation.Port2TowardDUT; }
        }
        
        private RFPMDeembeddingOrientation RFPMOrientation
        {
            get { return Orientation == DeembeddingOrientation.Port1TowardDUT ? RFPMDeembeddingOrientation.Port1TowardDUT : RFPMDeembeddingOrientation.Port2TowardDUT; }
        }

        /// <summary>
        /// Only the numeric values of these enums matter: they are cast to int and returned
        /// unchanged by DriverSpecificOrientationValue, so changing one changes what callers pass
        /// on.
        /// </summary>
        private enum RFSADeembeddingOrientation
        {
            Port1TowardDUT = 3800,
            Port2TowardDUT = 3801
        }

        private enum RFSGDeembeddingOrientation
        {
            Port1TowardDUT = 24000,
            Port2TowardDUT = 24001
        }

        private enum RFmxDeembeddingOrientation
        {
            Port1TowardDUT = 0,
            Port2TowardDUT = 1
        }
        
        private enum RFPMDeembeddingOrientation
        {
            Port1TowardDUT = 1,
            Port2TowardDUT = 2
        }
    }
}
