/*
 * Wraps an instrument-library instrument as a pin-map instrument whose single channel group
 * supports a list of instrument type ids derived from the instrument's boolean properties. The
 * constructor records the library model name and fills that list from property flags. When no flag
 * is set, it falls back to a fixed RF set, then creates one channel per port in a group carrying
 * every id. The flags found along the way decide whether pins, relays and FPGA VI references are
 * supported. RenameInstrumentFromMultichannelVstResource can later rename the instrument to its
 * VST resource string and re-register it with the tester configuration.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.PinMapFramework.Properties;
using System.Diagnostics.CodeAnalysis;
using NationalInstruments.PinMapFramework.InstrumentLibrary;

#nullable enable

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents a NIModelBasedInstrument instrument.
    /// </summary>
    public class NIModelBasedInstrument : Instrument
    {
        /// <summary>
        /// Instrument type identifier for National Instruments model based instruments.
        /// </summary>
        public const string TypeIdName = "niModelBasedInstrument";

        /// <summary>
        /// Channel group identifier for the set of channels controlled by NIModelBasedInstrument instruments.
        /// </summary>
        public const string ChannelGroupId = "";

        // Instrument type id for multiple types of rf instruments defined by third party modules.
        internal const string CustomModelBasedInstrumentTypeId = "niCustomModelBasedInstrument";

        /// <summary>
        /// The library instrument this object was built from; its properties are read during
        /// construction and its resource name property is rewritten by the VST rename.
        /// </summary>
        private IInstrument? mInstrumentLibraryInstrument;
        private readonly string mInstrumentModel;
        /// <summary>
        /// Type ids given to the single channel group; it starts with TypeIdName and grows through
        /// the property scan or the legacy fallback.
        /// </summary>
        private readonly List<string> mSupportedInstrumentTypeIds;
        /// <summary>
        /// FPGA VI reference held for this instrument; it is cleared with session data and only
        /// handed out by GetFPGAVIReference when FPGA support is set.
        /// </summary>
        ulong? mLegacyPropertyFPGAVIReference;
        /// <summary>
        /// Becomes true once the property scan finds any flagged type other than the relay driver,
        /// or when the legacy fallback runs.
        /// </summary>
        private bool mSupportsPins;
        /// <summary>
        /// Becomes true only when the property scan finds the relay driver type; the legacy
        /// fallback resets it to false.
        /// </summary>
        private bool mSupportsRelays;

        /// <summary>
        /// Gets the instrument name as it was defined in the PinMap file.
        /// The instrument is initially created with the VST Resource String as the name
        /// and then is renamed to be the multi-port name.
        /// Therefore it is necessary to keep track of the PinMap name as it was defined.
        /// This is the name that should be used for reserving and other instrument operations.
        /// </summary>
        public string? PinMapInstrumentName { get; private set; }

        /// <summary>
        /// Gets whether the instrument driver supports an associated FPGA VI.
        /// </summary>
        public bool SupportsFPGAInstrument { get; private set; }

        /// <inheritdoc/>
        public override string? Description => mInstrumentModel;

        [ExcludeFromCodeCoverage(Justification = "Used by test program only")]
        internal NIModelBasedInstrument(IInstrument instrumentLibraryInstrument)
            : this(instrumentLibraryInstrument, new DefaultObjectCreator())
        {
        }

        internal NIModelBasedInstrument(IInstrument instrumentLibraryInstrument, IPinMapObjectCreator objectCreator)
            : base(instrumentLibraryInstrument.Name)
        {
            // Captures the name before any rename, so PinMapInstrumentName holds the pin map name;
            // the VST rename sets it again just before Name changes.
            PinMapInstrumentName = Name;
            mInstrumentLibraryInstrument = instrumentLibraryInstrument;
            mInstrumentModel = instrumentLibraryInstrument.Model.Name;
            mSupportedInstrumentTypeIds = new List<string>();
            // TypeIdName is added first so that InitializeSupportedTypeIdsForLegacyModels can tell
            // from a count of one that no property flag matched.
            mSupportedInstrumentTypeIds.Add(TypeIdName);
            InitializeSupportedTypeIdsFromProperties(mSupportedInstrumentTypeIds, instrumentLibraryInstrument);
            // Must run after the property scan, because it only acts when the scan added nothing.
            InitializeSupportedTypeIdsForLegacyModels(mSupportedInstrumentTypeIds, instrumentLibraryInstrument);
            // Channels come last since the channel group is created from the finished type id
            // list.
            InitializeChannels(instrumentLibraryInstrument, objectCreator);
        }

        /// <summary>
        /// Multichannel VST resources support a resource name that is propagated
        ///   to the model based instrument and used as the instrument name.  Single channel
        ///   VST resources do not support a resource name.
        /// </summary>
        /// <param name="testerConfiguration">The tester configuration containing the instrument.</param>
        public void RenameInstrumentFromMultichannelVstResource(TesterConfiguration testerConfiguration)
        {
            // Nothing happens unless a non-empty resource channel and a resource name are both
            // present, e.g. name VST1 and channel 0 give VST1/0; the check precedes the rename, so
            // a clash throws before this instrument leaves the configuration.
            if (TryGetMultichannelVstResource(out var vstResourceName, out var vstResourceChannel))
            {
                var vstResourceString = vstResourceName + "/" + vstResourceChannel;
                VerifyVstResourceIsNotUsed(testerConfiguration, vstResourceString);
                RenameInstrument(testerConfiguration, vstResourceName, vstResourceString);
                SetVstResourceNameProperty(vstResourceString);
            }
        }

        private bool TryGetMultichannelVstResource(out string? vstResourceName, out string? vstResourceChannel)
        {
            vstResourceName = null;
            // Short-circuiting means the resource name is read only once a non-empty channel is
            // found, and vstResourceName stays null otherwise; the null-forgiving operator assumes
            // the channel value is set when its lookup succeeds.
            return mInstrumentLibraryInstrument!.TryGetPropertyValue("VST", "Resource Channel", out vstResourceChannel)
                    && vstResourceChannel!.Length > 0
                    && mInstrumentLibraryInstrument!.TryGetPropertyValue("VST", "Resource Name", out vstResourceName);
        }

        private void VerifyVstResourceIsNotUsed(TesterConfiguration testerConfiguration, string vstResourceString)
        {
            // Any instrument already registered under the combined string makes this throw a
            // PinMapException naming both the string and this instrument.
            if (testerConfiguration.GetInstrument(vstResourceString) != null)
            {
                throw new PinMapException(string.Format(ErrorMessages.VstResourceUsedByMultipleModelBasedInstruments, vstResourceString, Name));
            }
        }

        private void RenameInstrument(TesterConfiguration testerConfiguration, string? vstResourceName, string vstResourceString)
        {
            // The instrument is removed before Name changes and added back afterwards, so the
            // configuration finds it under the new name.
            testerConfiguration.RemoveInstrument(this);
            // The resource name becomes the original instrument name, and PinMapInstrumentName is
            // set from Name before it is overwritten.
            OriginalInstrumentNames = new[] { vstResourceName! };
            PinMapInstrumentName = Name;
            Name = vstResourceString;
            testerConfiguration.AddInstrument(this);
        }

        private void SetVstResourceNameProperty(string vstResourceName)
        {
            // The library instrument's resource name property is replaced with the full
            // name/channel string.
            mInstrumentLibraryInstrument!.SetPropertyValue("VST", "Resource Name", vstResourceName);
        }

        private void InitializeChannels(IInstrument modelBasedInstrument, IPinMapObjectCreator objectCreator)
        {
            // One group carries every supported type id, so all the driver types share the same
            // channels.
            var channelGroup = CreateInstrumentChannelGroup(mSupportedInstrumentTypeIds.ToArray(), objectCreator);
            // Each port name from the library instrument becomes a channel id in that group.
            foreach (var channelName in modelBasedInstrument.GetPortNames())
            {
                AddChannel(objectCreator.CreateChannel(this, channelName, channelGroup));
            }
        }

        private ChannelGroup CreateInstrumentChannelGroup(string[] supportedInstrumentTypeIds, IPinMapObjectCreator objectCreator)
        {
            var channelGroup = objectCreator.CreateChannelGroup(this, supportedInstrumentTypeIds, ChannelGroupId);
            AddChannelGroup(channelGroup);
            return channelGroup;
        }

        /// <inheritdoc/>
        /// <summary>
        /// Gets a channel group containing the specified channelGroupId.
        /// The Model Based Instrument has a single channel group and will always
        /// return the this channel group if its channel group Id is specified.
        /// </summary>
        public override ChannelGroup? GetChannelGroup(string unusedChannelGroupId)
        {
            // The argument is ignored; the group stored under ChannelGroupId is returned, or null
            // if none has been added.
            State.ChannelGroups.TryGetValue(ChannelGroupId, out var channelGroup);
            return channelGroup;
        }

        internal override bool SupportsInstrumentType(string instrumentTypeId)
        {
            // True when the base accepts the requested id; when the base accepts
            // CustomModelBasedInstrumentTypeId, the result is true for every requested id.
            return base.SupportsInstrumentType(instrumentTypeId) || base.SupportsInstrumentType(CustomModelBasedInstrumentTypeId);
        }

        internal override void ClearSessionData()
        {
            base.ClearSessionData();
            // The FPGA VI reference is dropped along with the rest of the session data.
            mLegacyPropertyFPGAVIReference = null;
        }

        /// <summary>
        /// Determines if a given instrument driver model supports DC Power or RF functionality.
        /// </summary>
        public static bool SupportsPins(IModelLibraryAccessor modelLibrary, string modelName)
        {
            // Collects the type ids whose flag property is true on the named model, e.g. the
            // DCPower and RelayDriver flags give niDCPower and niRelayDriver.
            var supportedTypeIds = sSupportedInstrumentTypes.Where(kv => IsBooleanPropertySetOnModel(modelLibrary, modelName, kv.Key))
                                                            .Select(kv => kv.Value)
                                                            .ToArray();
            var instrumentsWithPinsAreSupported = supportedTypeIds.Any(id => id != NIRelayDriverModule.TypeIdName);
            var instrumentsWithoutPins = !supportedTypeIds.Any();

            // True if any flagged type is not the relay driver, or if no flag is set at all; a
            // model flagged only for the relay driver returns false. This matches the constructor,
            // where unflagged instruments fall back to RF types with pins.
            return instrumentsWithPinsAreSupported || instrumentsWithoutPins;
        }

        /// <summary>
        /// Determines if a given instrument driver model supports relay functionality.
        /// </summary>
        public static bool SupportsRelays(IModelLibraryAccessor modelLibrary, string modelName)
        {
            // A model counts as relay capable only when its relay driver property exists and
            // parses as true.
            return IsBooleanPropertySetOnModel(modelLibrary, modelName, SupportsRelayDriverPropertyName);
        }

        private static bool IsBooleanPropertySetOnModel(IModelLibraryAccessor modelLibrary, string modelName, string propertyName)
        {
            // A missing property, text that bool.TryParse rejects, or a false value all count as
            // not set; TryParse ignores letter case.
            return modelLibrary.TryGetModelPropertyValue(modelName, propertyName, out var propertyValue) && bool.TryParse(propertyValue, out var result) && result;
        }

        internal static bool IsBooleanPropertySetOnInstrument(IInstrument instrument, string propertyName)
        {
            // Applies the same test to an instrument, reading the property from the category named
            // by ChannelGroupId.
            return instrument.TryGetPropertyValue(ChannelGroupId, propertyName, out var propertyValue) && bool.TryParse(propertyValue, out var result) && result;
        }

        /// <summary>
        /// Fixed at construction by the property scan or the legacy fallback.
        /// </summary>
        internal override bool SupportsPinConnections => mSupportsPins;

        internal override bool SupportsRelayConnections => mSupportsRelays;

        /// <summary>
        /// Maps each instrument-library property flag to the pin map type id it enables. The
        /// property scan and SupportsPins both walk it, and only the relay driver entry counts as a
        /// relay type.
        /// </summary>
        internal static readonly Dictionary<string, string> sSupportedInstrumentTypes = new Dictionary<string, string>()
        {
            { "NI.SupportsCustomInstruments", CustomModelBasedInstrumentTypeId },
            { "NI.SupportsDAQmx", "niDAQmx" },
            { SupportsDCPowerPropertyName, NIDCPowerInstrument.TypeIdName },
            { "NI.SupportsDigital", NIDigitalPatternInstrument.TypeIdName },
            { "NI.SupportsDMM", NIDmmInstrument.TypeIdName },
            { "NI.SupportsFGen", NIFGenInstrument.TypeIdName },
            { "NI.SupportsHSDIO", NIHSDIOInstrument.TypeIdName },
            { SupportsRelayDriverPropertyName, NIRelayDriverModule.TypeIdName },
            { "NI.SupportsRFmx", "niRFmx" },
            { "NI.SupportsRFPM", "niRFPM" },
            { "NI.SupportsRFsa", "niRFSA" },
            { "NI.SupportsRFsg", "niRFSG" },
            { "NI.SupportsScope", "niScope" },
            { "NI.SupportsMultiplexer", "NIGenericMultiplexer" },
            { "NI.SupportsRFPortModule5530", "ni5530RFPortModule" }
        };

        internal const string SupportsRelayDriverPropertyName = "NI.SupportsRelayDriver";

        internal const string SupportsDCPowerPropertyName = "NI.SupportsDCPower";

        /// <summary>
        /// Flagged types that turn on SupportsFPGAInstrument during the property scan.
        /// </summary>
        internal static readonly HashSet<string> sInstrumentTypesThatSupportFPGA = new HashSet<string>()
        {
            "niRFmx",
            "niRFSA",
            "niRFSG",
            "niRFPM",
            CustomModelBasedInstrumentTypeId
        };

        private void InitializeSupportedTypeIdsFromProperties(List<string> supportedInstrumentTypeIds, IInstrument modelBasedInstrument)
        {
            // The flags accumulate across entries, so one matching type is enough to turn each on,
            // e.g. DMM plus RFSA gives pins and FPGA support but no relays.
            SupportsFPGAInstrument = false;
            foreach (var instrumentType in sSupportedInstrumentTypes)
            {
                var instrumentLibraryPropertyName = instrumentType.Key;
                var pinMapInstrumentTypeId = instrumentType.Value;
                if (IsBooleanPropertySetOnInstrument(modelBasedInstrument, instrumentLibraryPropertyName))
                {
                    supportedInstrumentTypeIds.Add(pinMapInstrumentTypeId);
                    SupportsFPGAInstrument |= sInstrumentTypesThatSupportFPGA.Contains(pinMapInstrumentTypeId);
                    mSupportsPins |= pinMapInstrumentTypeId != NIRelayDriverModule.TypeIdName;
                    mSupportsRelays |= pinMapInstrumentTypeId == NIRelayDriverModule.TypeIdName;
                }
            }
        }

        private void InitializeSupportedTypeIdsForLegacyModels(List<string> supportedInstrumentTypeIds, IInstrument modelBasedInstrument)
        {
            // A count of one means only TypeIdName is present, so no property flag matched.
            if (supportedInstrumentTypeIds.Count != 1)
            {
                return;
            }

            // Instruments with no flags are treated as RF instruments; niRFPM is added only when
            // an STS.RFPM property exists, whatever its value.
            supportedInstrumentTypeIds.AddRange(new[] { "niRFmx", "niRFSA", "niRFSG" });
            if (modelBasedInstrument.TryGetPropertyValue(ChannelGroupId, "STS.RFPM", out var rfpmPropertyValue))
            {
                supportedInstrumentTypeIds.Add("niRFPM");
            }

            // Unflagged instruments therefore support FPGA and pins but not relays.
            SupportsFPGAInstrument = true;
            mSupportsPins = true;
            mSupportsRelays = false;
        }

        internal ulong? GetFPGAVIReference()
        {
            // Throws a PinMapException for an instrument with no FPGA-capable type; otherwise it
            // returns the stored reference, which is null if never set or if it was cleared.
            if (!SupportsFPGAInstrument)
            {
                throw new PinMapException(string.Format(ErrorMessages.ModelBasedInstrumentFPGANotSupperted, Name));
            }

            return mLegacyPropertyFPGAVIReference;
        }

        internal void SetFPGAVIReference(ulong? fpgaReference)
        {
            // No FPGA check happens here; the check is made when the reference is read.
            mLegacyPropertyFPGAVIReference = fpgaReference;
        }

        [ExcludeFromCodeCoverage(Justification = "Used for deep copy method only")]
        internal NIModelBasedInstrument()
        {
        }

        /// <summary>
        /// Builds the base from a ready InstrumentState for deep copies; the fields of this class
        /// are not set here.
        /// </summary>
        [ExcludeFromCodeCoverage(Justification = "Used for deep copy method only")]
        internal NIModelBasedInstrument(string name, Dictionary<string, Channel> channels, Dictionary<string, ChannelGroup> channelGroups)
            : base(new InstrumentState(name, channels, channelGroups))
        {
        }
    }
}
