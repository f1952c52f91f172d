using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// This class describes a channel in the Pin Map Framework.
    /// </summary>
    public class Channel
    {
        #region Public Members

        /// <summary>
        /// Gets the instrument associated with this channel.
        /// </summary>
        public virtual Instrument Instrument
        {
            get
            {
                return State.Instrument;
            }
        }

        /// <summary>
        /// Gets the channel ID that is unique within the instrument on which this channel resides.
        /// </summary>
        public virtual string Id
        {
            get
            {
                return State.Id;
            }
        }

        /// <summary>
        /// Gets the collection of pins connected to this channel.
        /// </summary>
        public virtual ICollection<Pin> Pins
        {
            get
            {
                // Read-only view over the live list, so later AddPin calls show through it but
                // callers cannot change it.
                return State.Pins.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets the collection of relays connected to this channel.
        /// </summary>
        public virtual ICollection<Relay> Relays
        {
            get
            {
                return State.Relays.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets the channel group of channels connected to the same driver session.
        /// </summary>
        public virtual ChannelGroup ChannelGroup
        {
            get
            {
                return State.ChannelGroup;
            }
        }
        #endregion
        #region Internal Helper Methods

        internal virtual void AddPin(Pin pin)
        {
            State.Pins.Add(pin);
        }

        internal virtual void AddRelay(Relay relay)
        {
            State.Relays.Add(relay);
        }

        internal virtual void AddCapability(string capability)
        {
            State.Capabilities.Add(capability);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns whether or not this channel has the specified capability.
        /// </summary>
        /// <param name="capability">The capability.</param>
        /// <returns>True if this channel has the specified capability.</returns>
        public virtual bool HasCapability(string capability)
        {
            // A null or empty capability counts as present on every channel.
            return String.IsNullOrEmpty(capability)
                        || State.Capabilities.Contains(capability);
        }

        #endregion

        #region Private Members

        // Constructors:
        internal Channel(Instrument instrument,
                         string id,
                         ChannelGroup channelGroup)
        {
            // The channel registers itself with its group on construction, so creating a channel
            // changes the group.
            State = new ChannelState(id,
                                     instrument,
                                     channelGroup,
                                     new List<Pin>(),
                                     new List<Relay>(),
                                     new List<string>());

            channelGroup.AddChannel(this);
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors",
            Justification = "This class is not intended to be sub-classed outside of Channel from PinMap.dll. Making the constructor private " +
                            "would break serialization.")]
        [ExcludeFromCodeCoverage]
        internal Channel()
        { }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors",
            Justification = "This class is not intended to be sub-classed outside of Channel from PinMap.dll. Making the constructor private " +
                            "would break serialization.")]
        [ExcludeFromCodeCoverage]
        internal Channel(ChannelState channelState)
        {
            // Copies the lists and set of the given state so the two channels do not share
            // collections; pins and relays themselves are shared.
            State = new ChannelState(channelState.Id,
                                     channelState.Instrument,
                                     channelState.ChannelGroup,
                                     channelState.Pins,
                                     channelState.Relays,
                                     channelState.Capabilities);
        }

        /// <summary>
        /// Gets the channel state.
        /// </summary>
        [ExcludeFromCodeCoverage]
        internal ChannelState State { get; private set; }
        #endregion

        #region ChannelState Class

        /// <summary>
        /// Holds the mutable data behind a Channel; the constructor copies each sequence it is
        /// given.
        /// </summary>
        internal class ChannelState
        {
            public ChannelState(
                string id,
                Instrument instrument,
                ChannelGroup channelGroup,
                IEnumerable<Pin> pins,
                IEnumerable<Relay> relays,
                IEnumerable<string> capabilities)
            {
                Id = id;
                Instrument = instrument;
                ChannelGroup = channelGroup;
                Pins = new List<Pin>(pins);
                Relays = new List<Relay>(relays);
                // Repeated capabilities collapse to one entry.
                Capabilities = new HashSet<string>(capabilities);
            }

            internal List<Pin> Pins { get; private set; }

            internal List<Relay> Relays { get; private set; }

            internal string Id { get; private set; }

            internal ChannelGroup ChannelGroup { get; private set; }

            internal Instrument Instrument { get; private set; }

            internal HashSet<string> Capabilities { get; private set; }
        }
        #endregion
    }
}
