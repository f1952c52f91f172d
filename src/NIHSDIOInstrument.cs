/*
 * Models an HSDIO instrument as one channel group holding numbered data channels followed by PFI
 * channels. It stores its generation and acquisition session pair as that group's driver session
 * under TypeIdName. The constructor registers the group before adding channels, since each channel
 * is built against it. Both SessionPair accessors look the group up under ChannelGroupId, so they
 * need an instrument built by the full constructor.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NationalInstruments.PinMapFramework.Properties;

#nullable enable

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents a NIHSDIO instrument.
    /// </summary>
    public class NIHSDIOInstrument : Instrument
    {
        /// <summary>
        /// Instrument type identifier for National Instruments HSDIO instruments.
        /// </summary>
        public const string TypeIdName = "niHSDIO";

        /// <summary>
        /// Channel group identifier for the set of channels controlled by NIHSDIO instruments.
        /// </summary>
        public const string ChannelGroupId = "";

        /// <inheritdoc/>
        public override string Description => ErrorMessages.InstrumentDescriptionHSDIO;

        [ExcludeFromCodeCoverage(Justification = "Used by test program only")]
        internal NIHSDIOInstrument(string instrumentName, int numberOfChannels, IEnumerable<int> pfiLineNumbers)
            : this(instrumentName, numberOfChannels, pfiLineNumbers, new DefaultObjectCreator())
        {
        }

        internal NIHSDIOInstrument(string instrumentName, int numberOfChannels, IEnumerable<int> pfiLineNumbers, IPinMapObjectCreator objectCreator)
            : base(instrumentName)
        {
            // The group must be registered first because every channel created below is attached
            // to it.
            var channelGroup = objectCreator.CreateChannelGroup(this, TypeIdName, ChannelGroupId);
            AddChannelGroup(channelGroup);

            for (int i = 0; i < numberOfChannels; i++)
            {
                // Data channels are named by their index, e.g. numberOfChannels 3 gives ids 0, 1
                // and 2, each flagged as dynamic-DIO capable.
                AddChannel(objectCreator.CreateNIHSDIOChannel(this, i.ToString(), true, channelGroup));
            }

            foreach (var pfiLineNumber in pfiLineNumbers)
            {
                // PFI lines follow the data channels, named from the given numbers, e.g. 0 and 2
                // give PFI0 and PFI2, and are not dynamic-DIO capable.
                AddChannel(objectCreator.CreateNIHSDIOChannel(this, "PFI" + pfiLineNumber.ToString(), false, channelGroup));
            }
        }

        /// <inheritdoc/>
        public virtual new NIHSDIOChannel? GetChannel(string channelId)
        {
            return base.GetChannel(channelId) as NIHSDIOChannel;
        }

        internal virtual NIHSDIOSessionPair? SessionPair
        {
            get
            {
                // The null-forgiving lookup assumes the group made by the full constructor; the
                // session is read once to return null when none is set and again to unbox it as
                // the pair.
                var channelGroup = GetChannelGroup(ChannelGroupId)!;
                if (channelGroup.GetDriverSession(TypeIdName) == null)
                {
                    return null;
                }

                return (NIHSDIOSessionPair)channelGroup.GetDriverSession(TypeIdName)!;
            }

            set
            {
                var channelGroup = GetChannelGroup(ChannelGroupId)!;
                // The alarm info already registered for this type is passed along with the new
                // value, so replacing the session stores it with the same alarm info.
                var oldAlarmInfo = channelGroup.GetRegisteredAlarmInfo(TypeIdName);
                channelGroup.SetDriverSession(TypeIdName, value, oldAlarmInfo);
            }
        }

        /// <summary>
        /// Gets a collection of channels.
        /// </summary>
        public virtual new ICollection<NIHSDIOChannel> Channels
        {
            get
            {
                // Each channel is cast to NIHSDIOChannel and copied into a read-only list, so
                // callers get a snapshot they cannot modify.
                return base.Channels.Cast<NIHSDIOChannel>().ToList().AsReadOnly();
            }
        }

        [ExcludeFromCodeCoverage(Justification = "Used for deep copy method only")]
        internal NIHSDIOInstrument()
        {
        }

        internal NIHSDIOInstrument(string name, Dictionary<string, Channel> channels, Dictionary<string, ChannelGroup> channelGroups)
            : base(new InstrumentState(name, channels, channelGroups))
        {
        }

        /// <summary>
        /// Holds the two session handles that SessionPair stores as one driver session value.
        /// </summary>
        internal struct NIHSDIOSessionPair
        {
            public ulong GenerationSession;
            public ulong AcquisitionSession;
        }
    }
}
