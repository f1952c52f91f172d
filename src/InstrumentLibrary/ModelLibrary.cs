using System.Xml.Serialization;
using NationalInstruments.PinMapFramework.InstrumentLibrary.ATML;

namespace NationalInstruments.PinMapFramework.InstrumentLibrary
{
    /// <summary>
    /// The instrument models that this machine knows. A new library starts with the model descriptions
    /// (one XML file per model) found in the folder that the environment variable
    /// <see cref="ModelLibraryPathVariable"/> names; more can be added with <see cref="TryAddModel"/>.
    /// </summary>
    public class ModelLibrary
    {
        /// <summary>
        /// The environment variable that names the folder of installed model descriptions.
        /// </summary>
        public const string ModelLibraryPathVariable = "PINMAP_MODEL_LIBRARY_PATH";

        private readonly Dictionary<string, ModelDescription> mModels = new Dictionary<string, ModelDescription>();

        /// <summary>
        /// Creates a library with the models installed on this machine; with no folder set, or a folder
        /// that does not exist, the library starts empty.
        /// </summary>
        public ModelLibrary()
        {
            string folder = Environment.GetEnvironmentVariable(ModelLibraryPathVariable);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;

            var serializer = new XmlSerializer(typeof(ModelDescription));
            foreach (string file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
            {
                try
                {
                    using var stream = File.OpenRead(file);
                    TryAddModel((ModelDescription)serializer.Deserialize(stream));
                }
                catch (InvalidOperationException e)
                {
                    throw new InstrumentLibraryException($"The model description file '{file}' cannot be read: {e.InnerException?.Message ?? e.Message}", e);
                }
            }
        }

        /// <summary>
        /// Gets the names of the models in the library.
        /// </summary>
        public string[] GetModelList()
        {
            return mModels.Keys.ToArray();
        }

        /// <summary>
        /// Gets a model by name.
        /// </summary>
        /// <exception cref="InstrumentLibraryException">The library does not hold the model.</exception>
        public ModelDescription GetModel(string modelName)
        {
            if (modelName == null || !mModels.TryGetValue(modelName, out var model))
                throw new InstrumentLibraryException($"The instrument model '{modelName}' is not in the model library.");
            return model;
        }

        /// <summary>
        /// Gets the port names of a model.
        /// </summary>
        public string[] GetModelPortNames(string modelName)
        {
            return GetModel(modelName).Ports.ToArray();
        }

        /// <summary>
        /// Gets the user properties of a model, one list for the model itself and one for each resource.
        /// </summary>
        public PropertyItemList[] GetModelUserProperties(string modelName)
        {
            return GetModel(modelName).UserProperties.ToArray();
        }

        /// <summary>
        /// Gets the category and subcategory of a model.
        /// </summary>
        public void GetModelCategory(string modelName, out string category, out string subcategory)
        {
            var model = GetModel(modelName);
            category = model.Category;
            subcategory = model.Subcategory;
        }

        /// <summary>
        /// Adds a model to the library.
        /// </summary>
        /// <returns>False when the model has no name or the library already holds a model of that name.</returns>
        public bool TryAddModel(ModelDescription modelDescription)
        {
            if (string.IsNullOrEmpty(modelDescription?.Name) || mModels.ContainsKey(modelDescription.Name))
                return false;
            mModels.Add(modelDescription.Name, modelDescription);
            return true;
        }
    }
}
