using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Object containing all relay definitions(i.e, independent-bit as well as dependent-bit relays)
    /// from single pin map file.
    /// </summary>
    public class RelayDefinitions
    {
        internal RelayDefinitionsState State { get; private set; }
        /// <summary>
        /// A read-only collection of site relay definitions
        /// </summary>
        public virtual ICollection<RelayDefinition> SiteRelayDefinitions => State.SiteRelayDefinitions.Values;
        /// <summary>
        /// Holds information about all relay group definitions
        /// </summary>
        public virtual RelayGroups RelayGroups => State.RelayGroups;
        /// <summary>
        /// Holds information about all relay configurations
        /// </summary>
        public virtual RelayConfigurations RelayConfigurations => State.RelayConfigurations;
        /// <summary>
        /// A read-only collection of system relay definitions
        /// </summary>
        public virtual ICollection<RelayDefinition> SystemRelayDefinitions => State.SystemRelayDefinitions.Values;

        /// <summary>
        /// Returns whether the relay with the given name is present in the system relay definition.
        /// </summary>
        /// <param name="relayName"></param>
        /// <returns></returns>
        public virtual bool ContainsSystemRelay(string relayName) => State.SystemRelayDefinitions.ContainsKey(relayName);

        /// <summary>
        /// Returns whether the relay with the given name is present in the site relay definition.
        /// </summary>
        /// <param name="relayName"></param>
        /// <returns></returns>
        public virtual bool ContainsSiteRelay(string relayName) => State.SiteRelayDefinitions.ContainsKey(relayName);

        /// <summary>
        /// Built from a pin map file. State is created empty first because LoadFromFile fills it
        /// through this object.
        /// </summary>
        internal RelayDefinitions(string path, IPinMapObjectCreator objectCreator)
        {
            State = new RelayDefinitionsState(new Dictionary<string, RelayDefinition>(), new Dictionary<string, RelayDefinition>());
            LoadFromFile(path, objectCreator);
        }
        
        internal virtual void CreateSiteRelayDefinition(string name, IPinMapObjectCreator objectCreator)
        {
            RelayDefinition newRelayDefinition = objectCreator.CreateRelayDefinition(name);
            State.SiteRelayDefinitions.Add(newRelayDefinition.Name, newRelayDefinition);
        }

        internal virtual void CreateSystemRelayDefinition(string name, IPinMapObjectCreator objectCreator)
        {
            RelayDefinition newRelayDefinition = objectCreator.CreateRelayDefinition(name);
            State.SystemRelayDefinitions.Add(newRelayDefinition.Name, newRelayDefinition);
        }

        /// <summary>
        /// Order matters. Relay definitions are read first, then groups are read into the state's
        /// own RelayGroups instance, and configurations replace the default last.
        /// </summary>
        private void LoadFromFile(string path, IPinMapObjectCreator objectCreator)
        {
            PinMapXmlFileReader reader = objectCreator.CreateXmlFileReader(path);

            reader.ReadRelayDefinitions(this, objectCreator);
            reader.ReadRelayGroups(State.RelayGroups);
            State.RelayConfigurations = reader.ReadRelayConfigurations();
        }

        #region Deep copy implementation
        /// <summary>
        /// Prevents a default instance of the <see cref="RelayDefinitions"/> class from being created.
        /// </summary>
        [ExcludeFromCodeCoverage]
        internal RelayDefinitions()
        {
        }

        /// <summary>
        /// The dictionaries are copied into new ones, so adding a relay to the copy does not change
        /// the source. The RelayDefinition objects themselves are shared. Groups and configurations
        /// are not carried over, so the copy starts with empty ones.
        /// </summary>
        internal RelayDefinitions(RelayDefinitionsState relayDefinitionsState)
        {
            State = new RelayDefinitionsState(relayDefinitionsState.SiteRelayDefinitions, relayDefinitionsState.SystemRelayDefinitions);
        }

        internal class RelayDefinitionsState
        {
            internal Dictionary<string, RelayDefinition> SiteRelayDefinitions { get; private set; }
            internal Dictionary<string, RelayDefinition> SystemRelayDefinitions { get; private set; }
            internal RelayGroups RelayGroups { get; private set; }
            internal RelayConfigurations RelayConfigurations { get; set; }

            internal RelayDefinitionsState(Dictionary<string, RelayDefinition> siteRelayDefinitions, Dictionary<string, RelayDefinition> systemRelayDefinitions)
            {
                // The copy constructor duplicates the caller's dictionaries, so the state owns its
                // own key maps.
                SiteRelayDefinitions = new Dictionary<string, RelayDefinition>(siteRelayDefinitions);
                SystemRelayDefinitions = new Dictionary<string, RelayDefinition>(systemRelayDefinitions);
                RelayGroups = new RelayGroups();
                RelayConfigurations = new RelayConfigurations();
            }
        }
        #endregion
    }
}
