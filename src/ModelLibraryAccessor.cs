using NationalInstruments.PinMapFramework.InstrumentLibrary;
using NationalInstruments.PinMapFramework.InstrumentLibrary.ATML;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Wraps a <see cref="ModelLibrary"/> to provide an interface to find models in the library and update their parameters.
    /// </summary>
    public class ModelLibraryAccessor : IModelLibraryAccessor
    {
        /// <summary>
        /// Every member forwards to this wrapped library; this class keeps no state of its own.
        /// </summary>
        private readonly ModelLibrary mModelLibrary;

        /// <summary>
        /// Gets bool value indicating if any model-base drivers are installed.
        /// </summary>
        public bool ModelBasedInstrumentAreAvailable
        {
            // Rebuilds the full model list on each read just to test for at least one entry.
            get { return mModelLibrary.GetModelList().Length > 0; }
        }

        /// <summary>
        /// Creates a new <see cref="ModelLibraryAccessor"/> wrapping the given model library.
        /// </summary>
        internal ModelLibraryAccessor(ModelLibrary modelLibrary)
        {
            mModelLibrary = modelLibrary;
        }

        /// <inheritdoc cref="IModelLibraryAccessor.GetModelList"/>>
        public string[] GetModelList()
        {
            return mModelLibrary.GetModelList();
        }

        /// <inheritdoc cref="IModelLibraryAccessor.GetModelPortList"/>>
        public string[] GetModelPortList(string modelName)
        {
            return mModelLibrary.GetModelPortNames(modelName);
        }

        /// <inheritdoc cref="IModelLibraryAccessor.GetModelUserProperties"/>>
        public PropertyItemList[] GetModelUserProperties(string modelName)
        {
            return mModelLibrary.GetModelUserProperties(modelName);
        }

        /// <inheritdoc cref="IModelLibraryAccessor.GetModelCategory"/>>
        public void GetModelCategory(string modelName, out string category, out string subcategory)
        {
            mModelLibrary.GetModelCategory(modelName, out category, out subcategory);
        }

        /// <inheritdoc cref="IModelLibraryAccessor.TryGetModelPropertyValue"/>>
        public bool TryGetModelPropertyValue(string modelName, string propertyName, out string propertyValue)
        {
            // GetModel is dereferenced directly, so a model name the library does not know is not
            // turned into a false return here.
            var success = mModelLibrary.GetModel(modelName).TryGetProperty(modelName, propertyName, out var p);
            // The out value is null when the lookup produced no property, even though success
            // comes straight from TryGetProperty.
            propertyValue = p?.StringValue;
            return success;
        }

        /// <inheritdoc cref="IModelLibraryAccessor.TryAddModel"/>>
        public bool TryAddModel(ModelDescription modelDescription)
        {
            return mModelLibrary.TryAddModel(modelDescription);
        }
    }
}
