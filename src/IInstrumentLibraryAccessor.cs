using InstrumentLib = NationalInstruments.PinMapFramework.InstrumentLibrary;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Gives the pin map reader and the context access to the model-based instruments of an instrument library.
    /// </summary>
    public interface IInstrumentLibraryAccessor
    {
        /// <summary>
        /// Gets an instrument of the library by name; false when the library does not hold it.
        /// </summary>
        bool TryGetInstrument(string instrumentName, out InstrumentLib.IInstrument instrument);

        /// <summary>
        /// Creates an instrument of a model in the library.
        /// </summary>
        InstrumentLib.Instrument CreateInstrument(string modelName, string instrumentName);

        /// <summary>
        /// Gets the model name and the properties of the instrument itself.
        /// </summary>
        IModelBasedInstrumentPropertyList GetModelBasedInstrumentProperties(string instrumentName);

        /// <summary>
        /// Gets the properties of each resource of an instrument.
        /// </summary>
        IModelBasedInstrumentResourcePropertyList[] GetModelBasedResourceProperties(string instrumentName);

        /// <summary>
        /// Gets the resource names of an instrument.
        /// </summary>
        string[] GetModelBasedInstrumentResourceNames(string instrumentName);

        /// <summary>
        /// Gets the model name of an instrument.
        /// </summary>
        string GetInstrumentModelName(string instrumentName);

        /// <summary>
        /// Gets the category of an instrument's model.
        /// </summary>
        string GetInstrumentCategory(string instrumentName);

        /// <summary>
        /// Gets the subcategory of an instrument's model, empty when it has none.
        /// </summary>
        string GetInstrumentSubcategory(string instrumentName);

        /// <summary>
        /// Sets a property of a resource of an instrument after checking the value against the model.
        /// </summary>
        void SetInstrumentPropertyValue(string instrumentName, string resourceName, string propertyName, string propertyValue);
    }
}
