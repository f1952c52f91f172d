/*
 * Answers questions about instruments in an instrument library by passing each call on to the
 * wrapped library. Every method looks the instrument up again by name. Model name, category and
 * properties are read from the instrument found and from its model.
 */
using System.Linq;
using InstrumentLib = NationalInstruments.PinMapFramework.InstrumentLibrary;

namespace NationalInstruments.PinMapFramework;

/// <summary> Provides access to what instruments are supported by this version of pin map.</summary>
public class InstrumentLibraryAccessor : IInstrumentLibraryAccessor
{
    private readonly InstrumentLib.InstrumentLibrary mInstruments;

    public InstrumentLibraryAccessor(InstrumentLib.InstrumentLibrary instrumentLibrary) 
    {
        mInstruments = instrumentLibrary;
    }

    public bool TryGetInstrument(string instrumentName, out InstrumentLib.IInstrument instrument)
    {
        return mInstruments.TryGetInstrument(instrumentName, out instrument);
    }

    public InstrumentLib.Instrument CreateInstrument(string modelName, string instrumentName)
    {
        return mInstruments.CreateInstrument(modelName, instrumentName);
    }

    public IModelBasedInstrumentPropertyList GetModelBasedInstrumentProperties(string instrumentName)
    {
        var instrument = mInstruments[instrumentName];
        var props = instrument.GetPropertiesForInstrument();
        // The result pairs the model's name with the instrument-level properties.
        return new ModelBasedInstrumentPropertyList(instrument.Model.Name, props);
    }

    public IModelBasedInstrumentResourcePropertyList[] GetModelBasedResourceProperties(string instrumentName)
    {
        var instrument = mInstruments[instrumentName];
        // Builds one property list per model resource name, pairing the name with that resource's
        // properties; the cast yields an array typed as the interface the method returns.
        return instrument.GetModelResourceNames().Select(resource => new ModelBasedInstrumentResourcePropertyList(resource, instrument.GetPropertiesForModelResource(resource))).Cast<IModelBasedInstrumentResourcePropertyList>().ToArray();
    }

    public string[] GetModelBasedInstrumentResourceNames(string instrumentName)
    {
        return mInstruments[instrumentName].GetModelResourceNames();
    }

    public string GetInstrumentModelName(string instrumentName)
    {
        return mInstruments[instrumentName].Model.Name;
    }

    public string GetInstrumentCategory(string instrumentName)
    {
        return mInstruments[instrumentName].Model.Category;
    }

    public string GetInstrumentSubcategory(string instrumentName)
    {
        // A missing subcategory comes back as an empty string rather than null, while category and
        // model name are returned as stored.
        return mInstruments[instrumentName].Model.Subcategory ?? string.Empty;
    }

    public void SetInstrumentPropertyValue(string instrumentName, string resourceName, string propertyName, string propertyValue)
    {
        mInstruments[instrumentName].SetPropertyValue(resourceName, propertyName, propertyValue);
    }
}
