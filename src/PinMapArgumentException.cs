using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Defines the <see cref="PinMapArgumentException"/> object.  This is a PinMapException that names the invalid parameter.
    /// </summary>
    public class PinMapArgumentException : PinMapException
    {
        /// <summary>
        /// The name of the parameter that caused the <see cref="PinMapArgumentException"/>.
        /// </summary>
        public string ParameterName { get; set; }

        /// <summary>
        /// Creates a new instance of <see cref="PinMapArgumentException"/> object
        /// </summary>
        public PinMapArgumentException()
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="PinMapArgumentException"/> object
        /// </summary>
        public PinMapArgumentException(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="PinMapArgumentException"/> object
        /// </summary>
        public PinMapArgumentException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="PinMapArgumentException"/> object
        /// </summary>
        public PinMapArgumentException(string message, string parameterName) : base(message)
            => ParameterName = parameterName;

        /// <summary>
        /// Creates a new instance of <see cref="PinMapArgumentException"/> object
        /// </summary>
        public PinMapArgumentException(string message, string parameterName, Exception innerException) : base(message, innerException)
            => ParameterName = parameterName;

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public override string Message => AddParameterNameToMessage(base.Message);

        private string AddParameterNameToMessage(string message)
        {
            // The parameter name is added through the resource format only when one is set;
            // otherwise the base message is returned as is.
            return string.IsNullOrEmpty(ParameterName) ? message : string.Format(ErrorMessages.PinMapArgumentExceptionErrorMessage, ParameterName, message);
        }
    }
}
