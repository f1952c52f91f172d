using NationalInstruments.PinMapFramework.InstrumentLibrary;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// This object creates a new instrument library accessor.
    /// </summary>
    internal interface IModelBasedLibrariesProvider
    {
        /// <summary>
        /// Retrieves an interface to the model library.
        /// </summary>
        IModelLibraryAccessor ModelLibrary { get; }

        /// <summary>
        /// Creates a new accessor for the instrument library.
        /// </summary>
        IInstrumentLibraryAccessor CreateNewInstrumentLibraryAccessor();
    }

    /// <summary>
    /// One model library is created per provider and shared by its accessor and by every instrument
    /// library accessor made from it, so models added through one are seen by all.
    /// </summary>
    internal class ModelBasedLibrariesProvider : IModelBasedLibrariesProvider
    {
        private readonly ModelLibrary mModelLibrary;

        /// <inheritdoc cref="IModelBasedLibrariesProvider.ModelLibrary"/>
        public IModelLibraryAccessor ModelLibrary { get; }

        /// <summary>
        /// Creates a new <see cref="ModelBasedLibrariesProvider"/>.
        /// </summary>
        public ModelBasedLibrariesProvider()
        {
            mModelLibrary = new ModelLibrary();
            ModelLibrary = new ModelLibraryAccessor(mModelLibrary);
        }

        /// <inheritdoc cref="IModelBasedLibrariesProvider.CreateNewInstrumentLibraryAccessor"/>
        public IInstrumentLibraryAccessor CreateNewInstrumentLibraryAccessor()
        {
            // Each call builds a fresh instrument library over the shared model library; callers
            // do not share instrument library state.
            return new InstrumentLibraryAccessor(new InstrumentLibrary.InstrumentLibrary(mModelLibrary));
        }
    }
}
