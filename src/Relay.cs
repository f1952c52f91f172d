using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// An abstract class providing shared members for all types of relays.
    /// </summary>
    public abstract class Relay
    {
        /// <summary>
        /// Gets the sites that are has access to the relay.
        /// </summary>
        public abstract ICollection<Site> Sites { get; }

        /// <summary>
        /// Gets the name of this relay.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return RelayDefinition.Name;
            }
        }
        /// <summary>
        /// Gets the the definition for this relay.
        /// </summary>
        public virtual RelayDefinition RelayDefinition { get; private set; }

        /// <summary>
        /// Gets the channel to which this relay is connected.
        /// </summary>
        public virtual Channel Channel
        {
            get { return mChannel; }
            internal set { mChannel = value; }
        }
        private Channel mChannel;

        [ExcludeFromCodeCoverage]
        internal Relay()
        {
        }

        [ExcludeFromCodeCoverage]
        internal Relay(RelayDefinition definition)
        {
            RelayDefinition = definition;
        }
    }
}
