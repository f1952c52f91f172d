using System.Collections;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Specifies information about relay configurations.
    /// </summary>
    public class RelayConfigurations : IEnumerable<RelayConfiguration>
    {
        #region Fields

        private readonly List<RelayConfiguration> mRelayConfigurationsList = new List<RelayConfiguration>();
        private readonly Dictionary<string, RelayConfiguration> mRelayConfigurationsDictionary = new Dictionary<string, RelayConfiguration>();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="RelayConfigurations"/> object
        /// </summary>
        public RelayConfigurations()
        {
        }

        #endregion Constructors

        #region Methods

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return mRelayConfigurationsList.GetEnumerator();
        }

        /// <inheritdoc/>
        public IEnumerator<RelayConfiguration> GetEnumerator()
        {
            return mRelayConfigurationsList.GetEnumerator();
        }

        /// <summary>
        /// Add relay configuration to relay configuration list.
        /// </summary>
        /// <param name="relayConfiguration">Relay configuration to add.</param>
        internal void AddRelayConfiguration(RelayConfiguration relayConfiguration)
        {
            // The indexer replaces an earlier configuration with the same name in the lookup, but
            // the list keeps both, so enumeration can return duplicates.
            mRelayConfigurationsDictionary[relayConfiguration.Name] = relayConfiguration;
            mRelayConfigurationsList.Add(relayConfiguration);
        }

        /// <summary>
        /// Retrieve relay configuration object from relay configutaion list using name.
        /// </summary>
        /// <param name="relayConfigurationName">Relay configuration name.</param>
        /// <returns>Relay configuration</returns>

        public RelayConfiguration GetRelayConfiguration(string relayConfigurationName)
        {
            // A null name gives null instead of a dictionary exception.
            return (relayConfigurationName != null && mRelayConfigurationsDictionary.TryGetValue(relayConfigurationName, out RelayConfiguration relayConfig)) ? relayConfig : null;
        }
        #endregion Methods
    }
}
