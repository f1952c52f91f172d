namespace NationalInstruments.PinMapFramework.InstrumentLibrary
{
    /// <summary>
    /// The error that the instrument library and the model library report: an unknown model, instrument,
    /// resource or property, or a property value that its definition does not accept.
    /// </summary>
    public class InstrumentLibraryException : Exception
    {
        /// <summary>
        /// Creates a new <see cref="InstrumentLibraryException"/> with a message.
        /// </summary>
        public InstrumentLibraryException(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates a new <see cref="InstrumentLibraryException"/> with a message and the exception that caused it.
        /// </summary>
        public InstrumentLibraryException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A property value that its definition does not accept: not of the property's type, or outside its limits.
    /// </summary>
    public class InstrumentLibraryPropertyValidationException : InstrumentLibraryException
    {
        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        public string PropertyName { get; }

        /// <summary>
        /// Gets the value that was refused.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Gets the limits that the value must meet, for example "[0, 5]"; empty when the property has none.
        /// </summary>
        public string Limits { get; }

        /// <summary>
        /// Creates a new <see cref="InstrumentLibraryPropertyValidationException"/>.
        /// </summary>
        public InstrumentLibraryPropertyValidationException(string propertyName, string value, string limits)
            : this(propertyName, value, limits, string.IsNullOrEmpty(limits)
                ? $"The value '{value}' is not valid for property '{propertyName}'."
                : $"The value '{value}' is not valid for property '{propertyName}'; it must be within {limits}.")
        {
        }

        /// <summary>
        /// Creates a new <see cref="InstrumentLibraryPropertyValidationException"/> with its message.
        /// </summary>
        protected InstrumentLibraryPropertyValidationException(string propertyName, string value, string limits, string message)
            : base(message)
        {
            PropertyName = propertyName;
            Value = value;
            Limits = limits ?? string.Empty;
        }
    }

    /// <summary>
    /// A string property value that does not match the property's validation rule.
    /// </summary>
    public class InstrumentLibraryStringPropertyValidationException : InstrumentLibraryPropertyValidationException
    {
        /// <summary>
        /// Gets the words that tell what a valid value is; empty when the model gives none.
        /// </summary>
        public string ValidationDescription { get; }

        /// <summary>
        /// Creates a new <see cref="InstrumentLibraryStringPropertyValidationException"/>.
        /// </summary>
        public InstrumentLibraryStringPropertyValidationException(string propertyName, string value, string validationDescription)
            : base(propertyName, value, string.Empty, $"The value '{value}' is not valid for property '{propertyName}'. {validationDescription}".TrimEnd())
        {
            ValidationDescription = validationDescription ?? string.Empty;
        }
    }

    /// <summary>
    /// A port list property value that names a port the model does not have.
    /// </summary>
    public class InstrumentLibraryPortListPropertyValidationException : InstrumentLibraryPropertyValidationException
    {
        /// <summary>
        /// Gets the words that tell what a valid value is.
        /// </summary>
        public string ValidationDescription { get; }

        /// <summary>
        /// Creates a new <see cref="InstrumentLibraryPortListPropertyValidationException"/>.
        /// </summary>
        public InstrumentLibraryPortListPropertyValidationException(string propertyName, string value, string validationDescription)
            : base(propertyName, value, string.Empty, $"The value '{value}' is not valid for property '{propertyName}'. {validationDescription}".TrimEnd())
        {
            ValidationDescription = validationDescription ?? string.Empty;
        }
    }

    /// <summary>
    /// A file property value that is not a path of the kind the property asks for.
    /// </summary>
    public class InstrumentLibraryFilePropertyValidationException : InstrumentLibraryPropertyValidationException
    {
        /// <summary>
        /// What a file path value violates.
        /// </summary>
        public enum ViolationTypeCode
        {
            /// <summary>The file does not exist.</summary>
            FileDoesNotExist,
            /// <summary>The path must be absolute and is not.</summary>
            FilePathNotAbsolute,
            /// <summary>The path must be relative and is not.</summary>
            FilePathNotRelative,
            /// <summary>The file's extension is not one of the accepted file types (<see cref="InstrumentLibraryPropertyValidationException.Limits"/>).</summary>
            IncorrectFileType
        }

        /// <summary>
        /// Gets what the value violates.
        /// </summary>
        public ViolationTypeCode ViolationType { get; }

        /// <summary>
        /// Creates a new <see cref="InstrumentLibraryFilePropertyValidationException"/>; limits are the accepted file types.
        /// </summary>
        public InstrumentLibraryFilePropertyValidationException(string propertyName, string value, ViolationTypeCode violationType, string limits)
            : base(propertyName, value, limits, $"The value '{value}' is not valid for file property '{propertyName}': {violationType}.")
        {
            ViolationType = violationType;
        }
    }
}
