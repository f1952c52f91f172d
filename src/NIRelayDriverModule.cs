using System.Diagnostics.CodeAnalysis;
using NationalInstruments.PinMapFramework.Properties;

#nullable enable

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents a NIRelayDriver instrument.
    /// </summary>
    public class NIRelayDriverModule : Instrument
    {
        /// <summary>
        /// Instrument type identifier for National Instruments relay driver instruments.
        /// </summary>
        public const string TypeIdName = "niRelayDriver";

        /// <summary>
        /// Channel group identifier for the set of channels controlled by NIRelayDriver instruments.
        /// </summary>
        public const string ChannelGroupId = "";

        /// <inheritdoc/>
        public override string Description => ErrorMessages.InstrumentDescriptionRelayDriver;

        internal NIRelayDriverModule(string relayDriverName, int numberOfRelays)
            : this(relayDriverName, numberOfRelays, new DefaultObjectCreator())
        {
        }

        internal NIRelayDriverModule(string relayDriverName, int numberOfRelays, IPinMapObjectCreator objectCreator)
            : base(relayDriverName)
        {
            var channelGroup = objectCreator.CreateChannelGroup(this, TypeIdName, ChannelGroupId);
            AddChannelGroup(channelGroup);

            for (int i = 0; i < numberOfRelays; i++)
            {
                // Relay ids are "K0" to "K{numberOfRelays-1}", e.g. 2 relays give "K0", "K1".
                AddChannel(objectCreator.CreateChannel(this, $"K{i}", channelGroup));
            }
        }

        /// <summary>
        /// Relay drivers accept only relay connections, never pin connections.
        /// </summary>
        internal override bool SupportsPinConnections => false;

        internal override bool SupportsRelayConnections => true;

        internal NIRelayDriverModule()
        {
        }
    }
}
