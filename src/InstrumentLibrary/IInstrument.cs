using NationalInstruments.PinMapFramework.InstrumentLibrary.ATML;

namespace NationalInstruments.PinMapFramework.InstrumentLibrary
{
    /// <summary>
    /// An instrument of the instrument library: a named instance of a model, with its own property values.
    /// </summary>
    public interface IInstrument
    {
        /// <summary>
        /// Gets the name of the instrument.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the model that the instrument is an instance of.
        /// </summary>
        ModelDescription Model { get; }

        /// <summary>
        /// Gets the names of the instrument's ports, in the model's order.
        /// </summary>
        string[] GetPortNames();

        /// <summary>
        /// Sets a property of a resource of the instrument, or of the instrument itself when the resource name
        /// is empty or the model name, after checking the value against the model's definition of the property.
        /// </summary>
        /// <exception cref="InstrumentLibraryPropertyValidationException">The definition does not accept the value (or one of its derived exceptions).</exception>
        /// <exception cref="InstrumentLibraryException">The model has no such resource or property.</exception>
        void SetPropertyValue(string resourceName, string propertyName, string propertyValue);

        /// <summary>
        /// Gets a property value of a resource of the instrument, or of the instrument itself when the resource
        /// name is empty or the model name.
        /// </summary>
        /// <returns>False when the model has no such resource or property.</returns>
        bool TryGetPropertyValue(string resourceName, string propertyName, out string propertyValue);
    }
}
