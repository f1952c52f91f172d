namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// The properties of a model-based instrument itself, with its model name.
    /// </summary>
    public interface IModelBasedInstrumentPropertyList
    {
        /// <summary>
        /// Gets the model name of the instrument.
        /// </summary>
        string InstrumentModel { get; }

        /// <summary>
        /// Gets the properties with their values.
        /// </summary>
        IModelBasedInstrumentProperty[] Properties { get; }
    }

    /// <summary>
    /// The properties of one resource of a model-based instrument.
    /// </summary>
    public interface IModelBasedInstrumentResourcePropertyList
    {
        /// <summary>
        /// Gets the name of the resource.
        /// </summary>
        string InstrumentResource { get; }

        /// <summary>
        /// Gets the properties with their values.
        /// </summary>
        IModelBasedInstrumentProperty[] Properties { get; }
    }

    /// <summary>
    /// A property of a model-based instrument and its value.
    /// </summary>
    public interface IModelBasedInstrumentProperty
    {
        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        string PropertyName { get; }

        /// <summary>
        /// Gets the value of the property as text.
        /// </summary>
        string PropertyValue { get; }
    }

    /// <summary>
    /// The name and model of a model-based instrument of the pin map.
    /// </summary>
    public interface IModelBasedInstrumentInstanceData
    {
        /// <summary>
        /// Gets the name of the instrument.
        /// </summary>
        string InstrumentName { get; }

        /// <summary>
        /// Gets the model name of the instrument.
        /// </summary>
        string InstrumentModel { get; }
    }
}
