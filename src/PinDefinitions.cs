using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Specifies the information for pin definitions.
    /// </summary>
    public class PinDefinitions
    {
        /// <summary>
        /// The getter is read by every public member, so the parameterless constructor leaves an
        /// instance whose members throw until State is set.
        /// </summary>
        internal PinDefinitionsState State { get; private set; }

        internal class PinDefinitionsState
        {
            internal Dictionary<string, PinDefinition> DUTPinDefinitions { get; private set; }

            internal Dictionary<string, PinDefinition> SystemPinDefinitions { get; private set; }

            internal PinGroups PinGroups { get; private set; }

            /// <summary>
            /// The dictionaries are copied, so a state built from another never shares pin
            /// definitions with it. The pin groups always start empty and are not copied.
            /// </summary>
            internal PinDefinitionsState(Dictionary<string, PinDefinition> dutPinDefinitions, Dictionary<string, PinDefinition> systemPinDefinitions)
            {
                DUTPinDefinitions = new Dictionary<string, PinDefinition>(dutPinDefinitions);
                SystemPinDefinitions = new Dictionary<string, PinDefinition>(systemPinDefinitions);
                PinGroups = new PinGroups();
            }
        }


        /// <summary>
        /// Gets a collection of <see cref="PinDefinition"/> objects with the information for DUT pins
        /// </summary>
        public virtual ICollection<PinDefinition> DUTPinDefinitions => State.DUTPinDefinitions.Values;

        /// <summary>
        /// Gets a collection of <see cref="PinGroup"/> objects with the information for pin groups
        /// </summary>
        public virtual PinGroups PinGroups => State.PinGroups;

        /// <summary>
        /// Gets a collection of <see cref="PinDefinition"/> objects with the information for system pins
        /// </summary>
        public virtual ICollection<PinDefinition> SystemPinDefinitions => State.SystemPinDefinitions.Values;

        /// <summary>
        /// Gets value if a given name is a system pin.
        /// </summary>
        public virtual bool ContainsSystemPin(string pinName)
        {
            return State.SystemPinDefinitions.ContainsKey(pinName);
        }

        /// <summary>
        /// Gets value if a given name is a DUT pin.
        /// </summary>
        public virtual bool ContainsDUTPin(string pinName)
        {
            return State.DUTPinDefinitions.ContainsKey(pinName);
        }

        /// <summary>
        /// Starts with empty collections before loading, because the reader adds pins and groups
        /// into this instance's state.
        /// </summary>
        internal PinDefinitions(string path, IPinMapObjectCreator objectCreator)
        {
            State = new PinDefinitionsState(new Dictionary<string, PinDefinition>(), new Dictionary<string, PinDefinition>());
            LoadFromFile(path, objectCreator);
        }

        [ExcludeFromCodeCoverage]
        internal PinDefinitions()
        {
        }

        internal PinDefinitions(PinDefinitionsState pinDefinitionsState)
        {
            // A copy of the DUT and system pins only; pin groups from the source state are not
            // carried over.
            State = new PinDefinitionsState(pinDefinitionsState.DUTPinDefinitions, pinDefinitionsState.SystemPinDefinitions);
        }

        /// <summary>
        /// Creates a new <see cref="PinDefinition"/> object and adds the DUT pin to the list in this class.
        /// </summary>
        internal virtual void CreateDUTPinDefinition(string name, IPinMapObjectCreator objectCreator)
        {
            var pinDefn = objectCreator.CreatePinDefinition(name);
            // Keyed by the name the creator put on the definition, which need not match the name
            // passed in. A repeated name throws.
            State.DUTPinDefinitions.Add(pinDefn.Name, pinDefn);
        }

        /// <summary>
        /// Creates a new <see cref="PinDefinition"/> object and adds the system pin to the list in this class.
        /// </summary>
        internal virtual void CreateSystemPinDefinition(string name, IPinMapObjectCreator objectCreator)
        {
            var pinDefn = objectCreator.CreatePinDefinition(name);
            State.SystemPinDefinitions.Add(pinDefn.Name, pinDefn);
        }

        private void LoadFromFile(string path, IPinMapObjectCreator objectCreator)
        {
            // Pin definitions are read before pin groups, so groups are loaded after the pins they
            // may refer to.
            var pinMapReader = objectCreator.CreateXmlFileReader(path);
            pinMapReader.ReadPinDefinitions(this, objectCreator);
            pinMapReader.ReadPinGroups(State.PinGroups);
        }
    }
}
