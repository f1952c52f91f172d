using NationalInstruments.PinMapFramework.InstrumentLibrary.ATML;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Finds the models of the model library and their properties, and adds models to it.
    /// </summary>
    public interface IModelLibraryAccessor
    {
        /// <summary>
        /// Gets the names of the models in the library.
        /// </summary>
        string[] GetModelList();

        /// <summary>
        /// Gets the port names of a model.
        /// </summary>
        string[] GetModelPortList(string modelName);

        /// <summary>
        /// Gets the user properties of a model, one list for the model itself and one for each resource.
        /// </summary>
        PropertyItemList[] GetModelUserProperties(string modelName);

        /// <summary>
        /// Gets the category and subcategory of a model.
        /// </summary>
        void GetModelCategory(string modelName, out string category, out string subcategory);

        /// <summary>
        /// Gets the value of a property of the model itself; false when the model has no such property.
        /// </summary>
        bool TryGetModelPropertyValue(string modelName, string propertyName, out string propertyValue);

        /// <summary>
        /// Adds a model to the library; false when it has no name or a model of that name is already there.
        /// </summary>
        bool TryAddModel(ModelDescription modelDescription);
    }
}
