using System.Linq;
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Use along the InstrumentLibrary package to expose the error messages from the Visitor.
    /// </summary>
    public class PinMapErrorMessageInformation
    {
        /// <summary>
        /// Pin Map Context
        /// </summary>
        public virtual string PinMapContextName => "PinMapContext";

        /// <summary>
        /// Pin name is not in context error message.
        /// </summary>
        public virtual string PinNameNotInContextErrorMessage => ErrorMessages.PinNameNotInContextErrorMessage;

        /// <summary>
        /// Relay not in context error message.
        /// </summary>
        public virtual string RelayNameNotInContextErrorMessage => ErrorMessages.RelayNameNotInContextErrorMessage;
    }
}
