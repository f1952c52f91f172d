namespace NationalInstruments.PinMapFramework
{
    internal class ModelBasedInstrumentPropertyValidationError
    {
        /// <summary>
        /// Model Instrument Name in the hardware configuration in the pinmap.
        /// </summary>
        internal string Instrument { get; set; }

        /// <summary>
        /// Resource on the instrument with mismatched property
        /// </summary>
        internal string Resource { get; set; }

        /// <summary>
        /// Name of the property in the instrument model attribute property to validate.
        /// </summary>
        internal string Property { get; set; }

        /// <summary>
        /// Joined into the exception message by
        /// PinMapModelBasedInstrumentPropertyValidationException.
        /// </summary>
        internal string ErrorMessage { get; set; }
    }
}
