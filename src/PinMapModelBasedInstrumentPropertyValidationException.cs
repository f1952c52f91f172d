/*
 * Bundles model-based instrument property validation errors into one pin map exception, keeping
 * the array for callers and building the message from it.
 */
using System.Linq;

namespace NationalInstruments.PinMapFramework
{
    internal class PinMapModelBasedInstrumentPropertyValidationException : PinMapException
    {
        internal ModelBasedInstrumentPropertyValidationError[] ValidationErrors { get; }

        internal PinMapModelBasedInstrumentPropertyValidationException(ModelBasedInstrumentPropertyValidationError[] errors) : base(GetErrorMessage(errors))
        {
            ValidationErrors = errors;
        }

        private static string GetErrorMessage(ModelBasedInstrumentPropertyValidationError[] errors)
        {
            // Joins each error's message with newlines, one error per line; an empty array gives
            // an empty message.
            return string.Join(Environment.NewLine, errors.Select(error => error.ErrorMessage));
        }
    }
}
