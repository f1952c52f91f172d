namespace NationalInstruments.PinMapFramework.InstrumentLibrary
{
    /// <summary>
    /// The instruments configured over a <see cref="ModelLibrary"/>, by name.
    /// </summary>
    public class InstrumentLibrary
    {
        private readonly ModelLibrary mModelLibrary;
        private readonly Dictionary<string, Instrument> mInstruments = new Dictionary<string, Instrument>();

        /// <summary>
        /// Creates an empty instrument library over a model library.
        /// </summary>
        public InstrumentLibrary(ModelLibrary modelLibrary)
        {
            mModelLibrary = modelLibrary;
        }

        /// <summary>
        /// Gets an instrument by name.
        /// </summary>
        /// <exception cref="InstrumentLibraryException">The library holds no instrument of that name.</exception>
        public Instrument this[string instrumentName]
        {
            get
            {
                if (instrumentName == null || !mInstruments.TryGetValue(instrumentName, out var instrument))
                    throw new InstrumentLibraryException($"The instrument '{instrumentName}' is not in the instrument library.");
                return instrument;
            }
        }

        /// <summary>
        /// Creates an instrument of a model and adds it to the library.
        /// </summary>
        /// <exception cref="InstrumentLibraryException">The model is not in the model library, or the instrument name is empty or already used.</exception>
        public Instrument CreateInstrument(string modelName, string instrumentName)
        {
            if (string.IsNullOrEmpty(instrumentName) || mInstruments.ContainsKey(instrumentName))
                throw new InstrumentLibraryException($"The instrument name '{instrumentName}' is empty or already used in the instrument library.");
            var instrument = new Instrument(mModelLibrary.GetModel(modelName), instrumentName);
            mInstruments.Add(instrumentName, instrument);
            return instrument;
        }

        /// <summary>
        /// Gets an instrument by name.
        /// </summary>
        /// <returns>False when the library holds no instrument of that name.</returns>
        public bool TryGetInstrument(string instrumentName, out IInstrument instrument)
        {
            instrument = instrumentName != null && mInstruments.TryGetValue(instrumentName, out var found) ? found : null;
            return instrument != null;
        }
    }
}
