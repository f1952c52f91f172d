namespace NationalInstruments.PinMapFramework.InstrumentLibrary
{
    /// <summary>
    /// A named property of a model or of an instrument, with its value as text.
    /// </summary>
    public interface IPropertyItem
    {
        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the value of the property as text.
        /// </summary>
        string StringValue { get; }
    }
}
