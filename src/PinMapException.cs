using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Defines the <see cref="PinMapException"/> object.  This is the base class of a PinMapException exception.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class PinMapException : Exception
    {
        /// <summary>
        /// Gets or sets the line number around where the exception occurred.
        /// </summary>
        public int LineNumber { get; set; } = -1;
        /// <summary>
        /// Creates a new instance of <see cref="PinMapException"/> object
        /// </summary>
        public PinMapException()
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="PinMapException"/> object
        /// </summary>
        public PinMapException(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="PinMapException"/> object
        /// </summary>
        public PinMapException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="PinMapException"/> object
        /// </summary>
        public PinMapException(string message, int lineNumber) : base(message) => LineNumber = lineNumber;
    }
}
