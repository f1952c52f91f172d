/*
 * Loads a pin map XML document from a file or stream and turns its sections into the framework's
 * pin, group, relay, instrument, site and connection objects. Construction checks the schema
 * version and can validate against the schema embedded in the assembly. It then keeps the parsed
 * document and the "pm" namespace manager that every later query uses. Callers invoke the public
 * Read methods, each of which queries one section and pushes what it finds into the object passed
 * in, mostly through IPinMapObjectCreator. ReadConnections looks up instruments, multiplexers and
 * virtual devices in the channel map's tester configuration, and pins and relays on its sites, so
 * those must be filled first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using NationalInstruments.PinMapFramework.InstrumentLibrary;
using NationalInstruments.PinMapFramework.Properties;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>Reads a pin map XML file.</summary>
    public class PinMapXmlFileReader
    {
        /// <summary>Represents the current pin map schema version.</summary>
        public static readonly Version PinMapCurrentSchemaVersion = new Version("1.7");

        /// <summary>
        /// Namespace that the "pm" prefix is bound to in mNamespaceManager; every XPath query in
        /// this class uses that prefix, so elements in any other namespace are not found.
        /// </summary>
        internal const string SchemaURI = "http://www.ni.com/TestStand/SemiconductorModule/PinMap.xsd";

        /// <summary>
        /// Maps the "pm" prefix for all queries; it is built on the document's name table in Read
        /// and left null by the parameterless constructor.
        /// </summary>
        private XmlNamespaceManager mNamespaceManager;
        /// <summary>
        /// The parsed pin map shared by every Read method; it is filled once in Read and only
        /// queried afterwards, so one reader can serve any number of Read calls.
        /// </summary>
        private XmlDocument mDocument;

        /// <summary>
        /// Initializes a new instance of the <see cref = "PinMapXmlFileReader"/> class.
        /// </summary>
        /// <param name = "path">The path to the Pin Map XML file.</param>
        public PinMapXmlFileReader(string path)
        {
            // check to see if the file exists
            if (!File.Exists(path))
            {
                // Checked up front so a missing file surfaces as FileNotFoundException carrying
                // the path rather than as an error from opening the stream.
                throw new FileNotFoundException("File not found.", path);
            }

            // Opened read-only; a FileStream on a file is seekable, which Read needs because it
            // rewinds the stream after the version check.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // The path constructor always asks for schema validation and discards the warning
                // text, so a version the verifier only warns about is accepted without notice
                // here, with validation switched off inside Read.
                Read(stream, true, out _);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PinMapXmlFileReader"/> class.
        /// </summary>
        /// <param name="stream">A stream containing the Pin Map XML data.</param>
        /// <param name="validateSchema">
        /// Whether to validate if the stream conforms to the Pin Map XML schema or not.
        /// </param>
        /// <param name="warningMessage">
        /// A description of any non-critical issues that need to be indicated back to the user,
        /// such as against an unexpected schema version.  May be null if there was no issue.
        /// </param>
        public PinMapXmlFileReader(Stream stream, bool validateSchema, out string? warningMessage)
        {
            // The caller's stream must be seekable and readable from its start. Read rewinds it to
            // position 0 and disposes it through its StreamReader wrappers, so it cannot be reused
            // afterwards.
            Read(stream, validateSchema, out warningMessage);
        }

        /// <summary>
        /// Order matters here: the version check runs first because a rejection throws before any
        /// XML is parsed and a warning turns schema validation off. Next comes a rewind and a
        /// second reader for the XmlReader. Last the document is loaded, and if any problem text
        /// was recorded, a single PinMapException is thrown with the first failing line.
        /// </summary>
        private void Read(Stream stream, bool validateSchema, out string? warningMessage)
        {
            // Cleared first because it is an out parameter that only the version-warning path
            // sets.
            warningMessage = null;

            // The nested verifier supplies the PinMap-specific version rules and messages through
            // its overrides.
            var verifier = new PinmapSchemaVersionVerifier();

            using (StreamReader streamReader = new StreamReader(stream))
            {
                string readErrorMessage;
                int firstLineWithError;
                // Counts lines written into the combined problem message; maxErrorMessageLines
                // caps how long the exception text can grow.
                int numErrorMessageLines = 0;
                const int maxErrorMessageLines = 10;

                // A false result means the verifier rejected the version; its message becomes the
                // exception text and nothing further is read.
                if (!verifier.ValidateSchemaVersion(streamReader, out string errorOrWarningMessage))
                {
                    throw new PinMapException(errorOrWarningMessage);
                }

                // A true result can still carry text; that text is passed back to the caller as
                // the warning.
                if (errorOrWarningMessage != null)
                {
                    warningMessage = errorOrWarningMessage;
                    numErrorMessageLines += 1;

                    // If a warning is returned, this means that schema validation would inevitably fail anyway.
                    validateSchema = false;
                }

                // So far we successfully read off of the stream, but now we need to allow the XmlReader to read the stream in
                // as an XmlDocument.  To do this, we need to set the position of the input stream back to the start.
                stream.Position = 0;

                // The second reader wraps the same base stream and reuses the encoding the first
                // reader settled on, with byte order mark detection off, so the XML is decoded the
                // same way the version check decoded it. Disposing it also disposes that stream.
                using (StreamReader reader = new StreamReader(streamReader.BaseStream, streamReader.CurrentEncoding, detectEncodingFromByteOrderMarks: false))
                {
                    // The branches below either attach the embedded schema and a problem
                    // collector, or set ValidationType.None explicitly.
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // Reset before loading; firstLineWithError stays -1 until a validation event
                    // or an XmlException supplies a line number.
                    readErrorMessage = string.Empty;
                    firstLineWithError = -1;

                    if (validateSchema)
                    {
                        // The schema comes from an embedded resource looked up by its full
                        // manifest name, so that name must match how the resource is built into
                        // this assembly.
                        using (Stream schemaStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("NationalInstruments.PinMapFramework.PinMap.xsd"))
                        {
                            // Problems in the schema itself go to SchemaValidationEventHandler
                            // instead of being thrown.
                            XmlSchema schema = XmlSchema.Read(schemaStream, SchemaValidationEventHandler);
                            settings.Schemas.Add(schema);
                            settings.ValidationType = ValidationType.Schema;
                        }

                        // ReportValidationWarnings routes warnings to the same handler as errors,
                        // and the handler makes no distinction, so a schema warning also ends in a
                        // PinMapException. ProcessIdentityConstraints enables any key, unique or
                        // keyref constraints in the schema.
                        settings.ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings | XmlSchemaValidationFlags.ProcessIdentityConstraints;
                        // With a handler attached, XmlReader reports validation problems here
                        // instead of throwing, so loading continues and all of them can be
                        // gathered. Worked example with the count starting at 0: problems one to
                        // ten are appended and raise the count to 10; the eleventh appends "..."
                        // and makes it 11; later ones change nothing.
                        settings.ValidationEventHandler += (sender, args) =>
                        {
                            if (numErrorMessageLines < maxErrorMessageLines)
                            {
                                // Each line pairs the file line of the problem with the
                                // validator's text, using the localized format from ErrorMessages.
                                string errorMessage = string.Format(ErrorMessages.XmlValidationErrorMessage, args.Exception.LineNumber, args.Message);
                                readErrorMessage += $"{errorMessage}\n";
                                numErrorMessageLines++;
                                // Only the first recorded problem sets the line number reported
                                // with the exception.
                                if (firstLineWithError < 0)
                                {
                                    firstLineWithError = args.Exception.LineNumber;
                                }
                            }
                            else if (numErrorMessageLines == maxErrorMessageLines)
                            {
                                readErrorMessage += "...\n";
                                numErrorMessageLines++;
                            }
                        };
                    }
                    else
                    {
                        // Reached when the caller opts out or the version check produced a
                        // warning.
                        settings.ValidationType = ValidationType.None;
                    }

                    mDocument = new XmlDocument();
                    mNamespaceManager = new XmlNamespaceManager(mDocument.NameTable);
                    // Every query in this class addresses elements through this prefix.
                    mNamespaceManager.AddNamespace("pm", PinMapXmlFileReader.SchemaURI);
                    try
                    {
                        // The reader is disposed right after loading; mDocument holds the whole
                        // tree in memory, so no reader or stream is needed after construction.
                        using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                        {
                            mDocument.Load(xmlReader);
                        }
                    }
                    catch (XmlException xmlException)
                    {
                        // Well-formedness errors still throw XmlException even with a validation
                        // handler, ending the load. A line recorded earlier by validation wins
                        // over the exception's line.
                        if (firstLineWithError < 0 && xmlException.LineNumber >= 0)
                        {
                            firstLineWithError = xmlException.LineNumber;
                        }

                        // When validation already produced text, that text is kept and the parse
                        // exception's own message is dropped.
                        if (string.IsNullOrEmpty(readErrorMessage))
                        {
                            readErrorMessage = xmlException.Message;
                        }
                    }

                    // Any recorded text, from validation or parsing, aborts construction; with
                    // neither, the document is ready for the Read methods.
                    if (!string.IsNullOrEmpty(readErrorMessage))
                    {
                        throw new PinMapException(readErrorMessage, firstLineWithError);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the DUT pin definitions and system pin definitions and fills in a PinDefinitions instance.
        /// </summary>
        /// <param name="pinDefinitions">The instance the PinDefinitions instance that will be filled in.</param>
        /// <param name="objectCreator">Creator of Pin Map objects.</param>
        /// <remarks>
        /// The <paramref name="pinDefinitions"/>'s CreateDUTPinDefinition and CreateSystemPinDefinition methods
        /// must be called for every DUT pin definition and every system pin definition.
        /// </remarks>
        public virtual void ReadPinDefinitions(PinDefinitions pinDefinitions, IPinMapObjectCreator objectCreator)
        {
            // A missing Pins section leaves pinDefinitions untouched instead of failing.
            XmlNode pinsNode = mDocument.SelectSingleNode("./pm:PinMap/pm:Pins", mNamespaceManager);
            if (pinsNode != null)
            {
                // Every DUTPin definition is created before any SystemPin, however the two are
                // interleaved in the file. The name attribute is read without a null check, so
                // each element must carry it.
                foreach (XmlNode dutPinNode in pinsNode.SelectNodes("./pm:DUTPin", mNamespaceManager))
                {
                    pinDefinitions.CreateDUTPinDefinition(dutPinNode.Attributes["name"].Value, objectCreator);
                }

                foreach (XmlNode systemPinNode in pinsNode.SelectNodes("./pm:SystemPin", mNamespaceManager))
                {
                    pinDefinitions.CreateSystemPinDefinition(systemPinNode.Attributes["name"].Value, objectCreator);
                }
            }
        }

        /// <summary>
        /// Reads the pin group definitions and fills in a PinGroups instance.
        /// </summary>
        /// <param name="pinGroups">The instance the PinGroups instance that will be filled in.</param>
        /// <remarks>
        /// The <paramref name="pinGroups"/>'s AddGroup method must be called for every pin group definition.
        /// </remarks>
        public virtual void ReadPinGroups(PinGroups pinGroups)
        {
            // Without a PinGroups section nothing is added and ComputePins is not called.
            var pinGroupsNode = mDocument.SelectSingleNode("./pm:PinMap/pm:PinGroups", mNamespaceManager);
            if (pinGroupsNode != null)
            {
                var pinGroupNodes = pinGroupsNode.SelectNodes("./pm:PinGroup", mNamespaceManager);
                foreach (XmlNode pinGroupNode in pinGroupNodes)
                {
                    // Groups without a name attribute are skipped without error, as are references
                    // without a pin attribute below.
                    var nameNode = pinGroupNode.Attributes.GetNamedItem("name");
                    if (nameNode != null)
                    {
                        // References are kept in document order, duplicates included; resolving
                        // them to pins is left to PinGroups.
                        List<string> pinReferences = new List<string>();
                        var pinReferenceNodes = pinGroupNode.SelectNodes("./pm:PinReference", mNamespaceManager);
                        foreach (XmlNode pinReferenceNode in pinReferenceNodes)
                        {
                            var pinNode = pinReferenceNode.Attributes.GetNamedItem("pin");
                            if (pinNode != null)
                            {
                                pinReferences.Add(pinNode.Value);
                            }
                        }

                        pinGroups.AddGroup(nameNode.Value, pinReferences);
                    }
                }

                // Runs once, after every group has been added, so the complete set of groups is in
                // place when pins are computed.
                pinGroups.ComputePins();
            }
        }

        /// <summary>
        /// Reads the relay group definitions and fills in a RelayGroups instance.
        /// </summary>
        /// <param name="relayGroups">The instance the RelayGroups instance that will be filled in.</param>
        /// <remarks>
        /// The <paramref name="relayGroups"/>'s AddGroup method must be called for every relay group definition.
        /// </remarks>
        public virtual void ReadRelayGroups(RelayGroups relayGroups)
        {
            // Same shape as ReadPinGroups: nameless groups and references lacking a relay
            // attribute are skipped, and ComputeRelays runs once after all groups are added, only
            // when a RelayGroups section exists.
            var relayGroupsNode = mDocument.SelectSingleNode("./pm:PinMap/pm:RelayGroups", mNamespaceManager);
            if (relayGroupsNode != null)
            {
                var relayGroupNodes = relayGroupsNode.SelectNodes("./pm:RelayGroup", mNamespaceManager);
                foreach (XmlNode relayGroupNode in relayGroupNodes)
                {
                    var nameNode = relayGroupNode.Attributes.GetNamedItem("name");
                    if (nameNode != null)
                    {
                        List<string> relayReferences = new List<string>();
                        var relayReferenceNodes = relayGroupNode.SelectNodes("./pm:RelayReference", mNamespaceManager);
                        foreach (XmlNode relayReferenceNode in relayReferenceNodes)
                        {
                            var relayNode = relayReferenceNode.Attributes.GetNamedItem("relay");
                            if (relayNode != null)
                            {
                                relayReferences.Add(relayNode.Value);
                            }
                        }

                        relayGroups.AddGroup(nameNode.Value, relayReferences);
                    }
                }

                relayGroups.ComputeRelays();
            }
        }

        /// <summary>
        /// Reads the relay configuration definitions and creates a RelayConfigurations object.
        /// </summary>
        /// <returns>A new RelayConfigurations instance.</returns>
        /// <remarks>
        /// Relay configurations may reference relays contained in either RelayGroups or RelayDefinitions,
        /// so this method should be called after both of those have been read in.
        /// </remarks>
        public virtual RelayConfigurations ReadRelayConfigurations()
        {
            // Created before the lookup so a file without a RelayConfigurations section still
            // returns an empty object instead of null.
            var relayConfigurations = new RelayConfigurations();
            var relayConfigurationsNode = mDocument.SelectSingleNode("./pm:PinMap/pm:RelayConfigurations", mNamespaceManager);
            if (relayConfigurationsNode != null)
            {
                var relayConfigurationNodes = relayConfigurationsNode.SelectNodes("./pm:RelayConfiguration", mNamespaceManager);
                foreach (XmlNode relayConfigurationNode in relayConfigurationNodes)
                {
                    var nameNode = relayConfigurationNode.Attributes.GetNamedItem("name");
                    if (nameNode != null)
                    {
                        List<RelayAndStateData> relayPositions = new List<RelayAndStateData>();
                        var relayPositionNodes = relayConfigurationNode.SelectNodes("./pm:RelayPosition", mNamespaceManager);
                        foreach (XmlNode relayPositionNode in relayPositionNodes)
                        {
                            var relayNode = relayPositionNode.Attributes.GetNamedItem("relay");
                            var positionNode = relayPositionNode.Attributes.GetNamedItem("position");
                            // A position entry needs both attributes; one missing either is
                            // dropped without error.
                            if (relayNode != null && positionNode != null)
                            {
                                // The position text goes through ReadRelayPosition, so a value
                                // naming no RelayState member becomes Open.
                                relayPositions.Add(new RelayAndStateData(relayNode.Value, ReadRelayPosition(positionNode.Value)));
                            }
                        }

                        // Each configuration keeps its positions in file order; a configuration
                        // with no valid positions is still added.
                        relayConfigurations.AddRelayConfiguration(new RelayConfiguration { Name = nameNode.Value, RelayPositions = relayPositions });
                    }
                }
            }

            return relayConfigurations;
        }

        /// <summary>
        /// Reads the relay definitions and fills in a RelayDefinitions instance.
        /// </summary>
        /// <param name="relayDefinitions">The instance the RelayDefinitions instance that will be filled in.</param>
        /// <param name="objectCreator">Creator of Pin Map objects.</param>
        /// <remarks>
        /// The <paramref name="relayDefinitions"/>'s CreateSiteRelayDefinition and CreateSystemRelayDefinition methods
        /// must be called for every site relay definition and every system relay definition.
        /// </remarks>
        public virtual void ReadRelayDefinitions(RelayDefinitions relayDefinitions, IPinMapObjectCreator objectCreator)
        {
            // All site relays are created before any system relay; a missing Relays section adds
            // nothing.
            var relaysNode = mDocument.SelectSingleNode("./pm:PinMap/pm:Relays", mNamespaceManager);
            if (relaysNode != null)
            {
                foreach (XmlNode siteRelayNode in relaysNode.SelectNodes("./pm:SiteRelay", mNamespaceManager))
                {
                    relayDefinitions.CreateSiteRelayDefinition(siteRelayNode.Attributes["name"].Value, objectCreator);
                }

                foreach (XmlNode systemRelayNode in relaysNode.SelectNodes("./pm:SystemRelay", mNamespaceManager))
                {
                    relayDefinitions.CreateSystemRelayDefinition(systemRelayNode.Attributes["name"].Value, objectCreator);
                }
            }
        }

        /// <summary>
        /// Reads the list of Instruments and Multiplexers for a tester configuration and fills in a TesterConfiguration instance.
        /// </summary>
        /// <param name="configuration">The instance the TesterConfiguration instance that will be filled in.</param>
        /// <param name="objectCreator">Creator of Pin Map objects.</param>
        /// <remarks>
        /// The <paramref name="configuration"/>'s AddInstrument and AddMultiplexer methods
        /// must be called for every instrument and multiplexer.
        /// </remarks>
        public virtual void ReadTesterConfiguration(TesterConfiguration configuration, IPinMapObjectCreator objectCreator)
        {
            var instrumentsNode = mDocument.SelectSingleNode("./pm:PinMap/pm:Instruments", mNamespaceManager);

            // With no Instruments section the configuration receives no instruments, multiplexers
            // or virtual devices at all.
            if (instrumentsNode == null)
                return;

            // Each reader queries one element type, so entries reach the configuration grouped by
            // type in this call order, not in file order. NI5530RFPortModule and Multiplexer
            // entries go to AddMultiplexer, and virtual devices to
            // AddSwitchExecutiveVirtualDevice. Model-based instruments are read last and also
            // update the configuration's instrument library.
            ReadNIDCPowerInstruments(configuration, objectCreator, instrumentsNode);
            ReadNIHSDIOInstruments(configuration, objectCreator, instrumentsNode);
            ReadNIRFSAInstruments(configuration, objectCreator, instrumentsNode);
            ReadNIRFSGInstruments(configuration, objectCreator, instrumentsNode);
            ReadNIVSTInstruments(configuration, objectCreator, instrumentsNode);
            ReadNIRFPMInstruments(configuration, objectCreator, instrumentsNode);
            ReadNI5530RFPortModuleInstruments(configuration, objectCreator, instrumentsNode);
            ReadNIDigitalPatternInstruments(configuration, objectCreator, instrumentsNode);
            ReadNIDmmInstruments(configuration, objectCreator, instrumentsNode);
            ReadNIFGenInstruments(configuration, objectCreator, instrumentsNode);
            ReadNIScopeInstruments(configuration, objectCreator, instrumentsNode);
            ReadNIDAQmxTasks(configuration, objectCreator, instrumentsNode);
            ReadNIRelayDriverModules(configuration, objectCreator, instrumentsNode);
            ReadMultiplexers(configuration, objectCreator, instrumentsNode);
            ReadSwitchExecutiveVirtualDevices(configuration, objectCreator, instrumentsNode);
            ReadCustomInstruments(configuration, objectCreator, instrumentsNode);
            ReadModelBasedInstruments(configuration, objectCreator, instrumentsNode);
        }

        /// <summary>
        /// Builds each DCPower instrument with its channel grouping. Named groups come from
        /// ChannelGroup children, then elements are created for channels not yet covered, and
        /// finally a cross-instrument check runs once every DCPower instrument is in the
        /// configuration.
        /// </summary>
        private void ReadNIDCPowerInstruments(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var niDcPowerInstrumentNodes = instruments.SelectNodes("./pm:NIDCPowerInstrument", mNamespaceManager);

            foreach (XmlNode niDCPowerInstrumentNode in niDcPowerInstrumentNodes)
            {
                string instrumentName = niDCPowerInstrumentNode.Attributes["name"].Value;
                // XmlConvert.ToInt32 throws FormatException or OverflowException on text that is
                // not an XML Int32.
                int numberOfChannels = XmlConvert.ToInt32(niDCPowerInstrumentNode.Attributes["numberOfChannels"].Value);

                ChannelGroupInformation channelGroupInformation = new ChannelGroupInformation();
                // ChildNodes is filtered by local name only, so the match ignores the namespace.
                // The query is lazy and is enumerated again by Any below.
                var channelGroupNodes = niDCPowerInstrumentNode.ChildNodes.OfType<XmlNode>().Where(x => x.LocalName == "ChannelGroup");

                foreach (XmlNode channelGroupNode in channelGroupNodes)
                {
                    // An empty group name skips the identifier check in ValidateGroupName; any
                    // other name must pass it.
                    string groupName = channelGroupNode.Attributes["name"].Value;
                    ValidateGroupName(groupName);
                    // The channels attribute is optional and is passed as null when absent,
                    // together with the instrument's channel count.
                    channelGroupInformation.AddChannelGroupElement(new ChannelGroupInformationElement(groupName, channelGroupNode.Attributes["channels"]?.Value, numberOfChannels));
                }

                // The full-assignment check runs only when the element has ChannelGroup children,
                // so an instrument with none, or with only a comment, skips it.
                if (channelGroupNodes.Any())
                {
                    channelGroupInformation.ValidateAllChannelsAreAssignedToAChannelGroup(instrumentName, numberOfChannels);
                }

                // Runs whether or not any ChannelGroup was read, before the instrument is created.
                channelGroupInformation.CreateElementsForMissingChannels(numberOfChannels);

                configuration.AddInstrument(objectCreator.CreateNIDCPowerInstrument(instrumentName, numberOfChannels, channelGroupInformation));
            }

            // Called once after the loop, so it sees every DCPower instrument from this file
            // together with any already in the configuration.
            ValidateDCPowerInstrumentsAreDefinedIdentically(configuration.Instruments);
        }

        /// <summary>
        /// Null and empty names pass, which lets the optional group attributes of digital pattern
        /// and scope instruments be absent. Any other name must satisfy
        /// ChannelMap.IsValidCIdentifier, or a PinMapException quoting the name is thrown.
        /// </summary>
        private static void ValidateGroupName(string groupName)
        {
            if (!string.IsNullOrEmpty(groupName))
            {
                if (!ChannelMap.IsValidCIdentifier(groupName))
                {
                    throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InstrumentGroupNameDoesNotMeetNameRestrictionsErrorMessage, groupName));
                }
            }
        }

        /// <summary>
        /// Counts the distinct LegacyInstrumentDefinition values across all DCPower instruments.
        /// Zero instruments, one instrument, or any number sharing one value pass. Two instruments
        /// whose values differ give a count of 2 and throw ChannelGroupsMixedModeError, so every
        /// DCPower instrument must be defined the same way.
        /// </summary>
        private static void ValidateDCPowerInstrumentsAreDefinedIdentically(ICollection<Instrument> instruments)
        {
            int uniqueLegacyInstrumentDefinitions = instruments.OfType<NIDCPowerInstrument>()
                                                               .Select(dcPowerInstrument => dcPowerInstrument.LegacyInstrumentDefinition)
                                                               .Distinct()
                                                               .Count();

            if (uniqueLegacyInstrumentDefinitions > 1)
            {
                throw new PinMapException(ErrorMessages.ChannelGroupsMixedModeError);
            }
        }

        private void ReadNIHSDIOInstruments(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var niHSDIOInstrumentNodes = instruments.SelectNodes("./pm:NIHSDIOInstrument", mNamespaceManager);

            foreach (XmlNode niHSDIOInstrumentNode in niHSDIOInstrumentNodes)
            {
                // PFILines is optional; without it the instrument gets an empty list, and with it
                // the text is expanded by PFILineStringToArray.
                XmlNode pfiLinesNode = niHSDIOInstrumentNode.Attributes["PFILines"];
                List<int> pfiLines = new List<int>();
                if (pfiLinesNode != null)
                {
                    pfiLines = PFILineStringToArray(pfiLinesNode.Value);
                }

                configuration.AddInstrument(objectCreator.CreateNIHSDIOInstrument(niHSDIOInstrumentNode.Attributes["name"].Value, XmlConvert.ToInt32(niHSDIOInstrumentNode.Attributes["numberOfChannels"].Value), pfiLines));
            }
        }

        private void ReadNIRFSAInstruments(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            // Only the name attribute is read for RFSA and RFSG instruments.
            var niRFSAInstrumentNodes = instruments.SelectNodes("./pm:NIRFSAInstrument", mNamespaceManager);

            foreach (XmlNode niRFSAInstrumentNode in niRFSAInstrumentNodes)
                configuration.AddInstrument(objectCreator.CreateNIRFSAInstrument(niRFSAInstrumentNode.Attributes["name"].Value));
        }

        private void ReadNIRFSGInstruments(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var niRFSGInstrumentNodes = instruments.SelectNodes("./pm:NIRFSGInstrument", mNamespaceManager);

            foreach (XmlNode niRFSGInstrumentNode in niRFSGInstrumentNodes)
                configuration.AddInstrument(objectCreator.CreateNIRFSGInstrument(niRFSGInstrumentNode.Attributes["name"].Value));
        }

        private void ReadNIVSTInstruments(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var niVSTInstrumentNodes = instruments.SelectNodes("./pm:NIVSTInstrument", mNamespaceManager);

            // fpgaFilePath is optional and is passed as null when the attribute is absent.
            foreach (XmlNode niVSTInstrumentNode in niVSTInstrumentNodes)
                configuration.AddInstrument(objectCreator.CreateNIVSTInstrument(niVSTInstrumentNode.Attributes["name"].Value, niVSTInstrumentNode.Attributes["fpgaFilePath"] == null ? null : niVSTInstrumentNode.Attributes["fpgaFilePath"].Value));
        }

        private void ReadNIRFPMInstruments(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var niRFPMInstrumentNodes = instruments.SelectNodes("./pm:NIRFPMInstrument", mNamespaceManager);

            foreach (XmlNode niRFPMInstrumentNode in niRFPMInstrumentNodes)
            {
                string instrumentName = niRFPMInstrumentNode.Attributes["name"].Value;
                string switchModuleName = niRFPMInstrumentNode.Attributes["iviSwitchName"].Value;
                string? fpgaFilePathAttribute = niRFPMInstrumentNode.Attributes["fpgaFilePath"]?.Value;
                var portsListAttribute = niRFPMInstrumentNode.Attributes["portsList"];
                var channelListAttribute = niRFPMInstrumentNode.Attributes["channelList"];
                var maxPortNumberAttribute = niRFPMInstrumentNode.Attributes["maxPortNumber"];

                // The three attributes are alternatives tried in the order below. With none of
                // them the instrument has no channel list, so a PinMapException naming it is
                // thrown.
                if (portsListAttribute is null && channelListAttribute is null && maxPortNumberAttribute is null)
                {
                    throw new PinMapException(string.Format(ErrorMessages.RfpmInstrumentMissingChannelListAttribute, instrumentName));
                }

                string channelList;
                // portsList wins over channelList, which wins over maxPortNumber; when several are
                // present the later ones are ignored.
                if (portsListAttribute != null)
                {
                    channelList = portsListAttribute.Value;
                }
                else if (channelListAttribute != null)
                {
                    channelList = channelListAttribute.Value;
                }
                else
                {
                    // Only maxPortNumber remains, and the check above guarantees it is present. It
                    // becomes a range starting at port 1, so maxPortNumber="8" gives "1-8".
                    channelList = $"1-{maxPortNumberAttribute!.Value}";
                }

                // calibrationFilePath and iviSwitchName are required; fpgaFilePath may be null.
                configuration.AddInstrument(objectCreator.CreateNIRFPMInstrument(instrumentName, channelList, niRFPMInstrumentNode.Attributes["calibrationFilePath"].Value, switchModuleName, fpgaFilePathAttribute));
            }
        }

        /// <summary>
        ///     Reads the model-based instrument configurations from a pin map and uses them to configure instruments in the instrument library.
        /// </summary>
        /// <param name="instrumentLibrary">The instrument library that will be updated.</param>
        public void UpdateModelBasedInstrumentsFromPinMap(IInstrumentLibraryAccessor instrumentLibrary)
        {
            // Works only on the instrument library: it creates missing model-based instruments
            // there and applies their properties. The pin map instruments built along the way are
            // thrown away, so no TesterConfiguration is touched.
            XmlNode? instruments = mDocument.SelectSingleNode("./pm:PinMap/pm:Instruments", mNamespaceManager);

            if (instruments == null)
                return;

            // ReadModelBasedInstrumentsFromPinMap will throw if there are any errors; no need to read result or
            // find out whether any instruments are returned.
            ReadModelBasedInstrumentsFromPinMap(instrumentLibrary, instruments, new DefaultObjectCreator());
        }

        /// <summary>
        /// Instruments are added only after the helper has read and validated all of them, since it
        /// returns a complete list or throws.
        /// </summary>
        private void ReadModelBasedInstruments(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            foreach (var instrument in ReadModelBasedInstrumentsFromPinMap(configuration.InstrumentLibrary, instruments, objectCreator))
                configuration.AddInstrument(instrument);
        }

        /// <summary>
        /// For each NIModelBasedInstrument element, finds the instrument in the library by name or
        /// creates it from its model. It then checks category and subcategory, pushes every
        /// resource property into the library and builds the pin map instrument. Model and category
        /// problems throw at once. Property errors are collected across all instruments and thrown
        /// together at the end, after every accepted property has already been written to the
        /// library.
        /// </summary>
        private IEnumerable<Instrument> ReadModelBasedInstrumentsFromPinMap(IInstrumentLibraryAccessor instrumentLibrary, XmlNode instruments, IPinMapObjectCreator objectCreator)
        {
            var niModelBasedInstrumentNodes = instruments.SelectNodes("./pm:NIModelBasedInstrument", mNamespaceManager);

            var result = new List<Instrument>();
            var validationErrors = new List<ModelBasedInstrumentPropertyValidationError>();
            foreach (XmlNode niModelBasedInstrumentNode in niModelBasedInstrumentNodes)
            {
                string instrumentName = niModelBasedInstrumentNode.Attributes["name"].Value;
                string instrumentModel = niModelBasedInstrumentNode.Attributes["instrumentModel"].Value;
                string category = niModelBasedInstrumentNode.Attributes["category"].Value;

                // subcategory is optional; assume it is blank if it does not exist
                string subcategory = niModelBasedInstrumentNode.Attributes.GetNamedItem("subcategory")?.Value ?? string.Empty;

                // Lookup is by instance name; an instrument already in the library is reused as it
                // is, and instrumentModel is only used when one must be created.
                IInstrument instrumentLibraryInstrument = GetInstrumentLibraryInstanceOrCreateIfItDoesNotExist(instrumentModel, instrumentName);

                ValidateInstrumentCategories(instrumentLibraryInstrument, category, subcategory);

                // Each child node is read as a resource whose own children carry the property
                // settings.
                foreach (XmlNode resource in niModelBasedInstrumentNode.ChildNodes)
                    ReadModelBasedInstrumentResource(instrumentLibrary, instrumentName, resource, validationErrors);

                NIModelBasedInstrument niModelBasedInstrument = CreateModelBasedInstrument(objectCreator, instrumentLibraryInstrument);
                result.Add(niModelBasedInstrument);
            }

            // One exception carries every property error from every instrument, so all of them are
            // reported together.
            if (validationErrors.Any())
                throw new PinMapModelBasedInstrumentPropertyValidationException(validationErrors.ToArray());

            return result;

            // Local function using the enclosing method's instrumentLibrary. An empty model name
            // is rejected before the lookup, so even an instrument already in the library needs
            // one in the file. Creation failures from the library are rewrapped as PinMapException
            // with the original kept as the inner exception.
            IInstrument GetInstrumentLibraryInstanceOrCreateIfItDoesNotExist(string instrumentModel, string instrumentName)
            {
                if (string.IsNullOrEmpty(instrumentModel))
                    throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.ModelBasedInstrumentMissingModelName, instrumentName));

                if (!instrumentLibrary.TryGetInstrument(instrumentName, out IInstrument modelBasedInstrument))
                {
                    try
                    {
                        modelBasedInstrument = instrumentLibrary.CreateInstrument(instrumentModel, instrumentName);
                    }
                    catch (InstrumentLibraryException e)
                    {
                        throw new PinMapException(e.Message, e);
                    }
                }

                return modelBasedInstrument;
            }
        }

        /// <summary>
        /// Any exception from the creator becomes a PinMapException carrying only its message; the
        /// original exception is not attached.
        /// </summary>
        private static NIModelBasedInstrument CreateModelBasedInstrument(IPinMapObjectCreator objectCreator,
            IInstrument instrumentLibraryInstrument)
        {
            try
            {
                return objectCreator.CreateNIModelBasedInstrument(instrumentLibraryInstrument);
            }
            catch (Exception e)
            {
                throw new PinMapException(e.Message);
            }
        }

        /// <summary>
        /// Category is required and must equal the model's category exactly, using ordinal,
        /// case-sensitive comparison. A missing subcategory in the file and a null one in the model
        /// both count as empty. For example, file "" against model null passes, while file "A"
        /// against model null fails.
        /// </summary>
        private static void ValidateInstrumentCategories(IInstrument modelBasedInstrument, string category, string subcategory)
        {
            if (string.IsNullOrEmpty(category))
                throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.ModelBasedInstrumentMissingCategory, modelBasedInstrument.Name));

            if (!category.Equals(modelBasedInstrument.Model.Category))
                throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.ModelBasedInstrumentDifferentCategory, modelBasedInstrument.Name,
                    category, modelBasedInstrument.Model.Category));

            if (!subcategory.Equals(modelBasedInstrument.Model.Subcategory ?? string.Empty))
            {
                throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.ModelBasedInstrumentDifferentSubcategory, modelBasedInstrument.Name,
                    subcategory, modelBasedInstrument.Model.Subcategory));
            }
        }

        /// <summary>
        /// Each child of the resource element is one property setting. Errors are appended to the
        /// shared list instead of stopping, so later properties and instruments are still applied.
        /// </summary>
        private static void ReadModelBasedInstrumentResource(IInstrumentLibraryAccessor instrumentLibrary, string instrumentName, XmlNode resource,
            IList<ModelBasedInstrumentPropertyValidationError> validationErrors)
        {
            // The owner attribute names the resource within the instrument that these properties
            // belong to.
            string resourceName = resource.Attributes["owner"].Value;
            foreach (XmlNode userData in resource.ChildNodes)
            {
                if (!TryReadModelBasedInstrumentResourceProperty(instrumentLibrary, instrumentName, resourceName, userData, out var error))
                    validationErrors.Add(error);
            }
        }

        /// <summary>
        /// Sets one property in the library and turns a library rejection into an error record.
        /// Catch clauses are tried in order: the three specialised exception types get their own
        /// formats first, then the general property validation type. Any other
        /// InstrumentLibraryException is last, and its message is used unchanged.
        /// </summary>
        private static bool TryReadModelBasedInstrumentResourceProperty(IInstrumentLibraryAccessor instrumentLibrary, string instrumentName,
            string resourceName, XmlNode userData, out ModelBasedInstrumentPropertyValidationError? validationError)
        {
            // Both attributes are required, and the value is handed to the library as raw text.
            string propertyName = userData.Attributes["propertyName"].Value;
            string propertyValue = userData.Attributes["propertyValue"].Value;

            try
            {
                instrumentLibrary.SetInstrumentPropertyValue(instrumentName, resourceName, propertyName, propertyValue);
                validationError = null;
                return true;
            }
            catch (InstrumentLibraryFilePropertyValidationException exception)
            {
                validationError = GetFilePropertyValidationError(instrumentName, resourceName, propertyName, exception);
                return false;
            }
            catch (InstrumentLibraryStringPropertyValidationException exception)
            {
                validationError = GetStringPropertyValidationError(instrumentName, resourceName, propertyName, exception);
                return false;
            }
            catch (InstrumentLibraryPortListPropertyValidationException exception)
            {
                validationError = GetPortListPropertyValidationError(instrumentName, resourceName, propertyName, exception);
                return false;
            }
            catch (InstrumentLibraryPropertyValidationException exception)
            {
                validationError = GetGenericPropertyValidationError(instrumentName, resourceName, propertyName, exception);
                return false;
            }
            catch (InstrumentLibraryException ex)
            {
                validationError = new ModelBasedInstrumentPropertyValidationError
                {
                    Instrument = instrumentName,
                    Resource = resourceName,
                    Property = propertyName,
                    ErrorMessage = ex.Message
                };
                return false;
            }
        }

        /// <summary>
        /// Uses the format with limits when the exception carries limits, otherwise the plain
        /// format. The message quotes the exception's PropertyName and Value, while the record's
        /// Property field keeps the name read from the file.
        /// </summary>
        private static ModelBasedInstrumentPropertyValidationError GetGenericPropertyValidationError(string instrumentName, string resourceName, string propertyName, InstrumentLibraryPropertyValidationException exception)
        {
            string message = string.IsNullOrEmpty(exception.Limits) ? string.Format(CultureInfo.CurrentCulture, ErrorMessages.ModelBasedValidationError, instrumentName, exception.PropertyName, exception.Value)
                             : string.Format(CultureInfo.CurrentCulture, ErrorMessages.ModelBasedValidationErrorWithLimits, instrumentName, exception.PropertyName, exception.Value, exception.Limits);
            return new ModelBasedInstrumentPropertyValidationError
            {
                Instrument = instrumentName,
                Resource = resourceName,
                Property = propertyName,
                ErrorMessage = message
            };
        }

        /// <summary>
        /// A validation description, when present, is added to the message; otherwise the same
        /// plain format as generic errors is used.
        /// </summary>
        private static ModelBasedInstrumentPropertyValidationError GetStringPropertyValidationError(string instrumentName, string resourceName, string propertyName, InstrumentLibraryStringPropertyValidationException exception)
        {
            string message;
            if (string.IsNullOrEmpty(exception.ValidationDescription))
                message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.ModelBasedValidationError, instrumentName, exception.PropertyName, exception.Value);
            else
            {
                message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.ModelBasedStringValidationErrorWithDescription, instrumentName, exception.PropertyName, exception.Value,
                    exception.ValidationDescription);
            }

            return new ModelBasedInstrumentPropertyValidationError
            {
                Instrument = instrumentName,
                Resource = resourceName,
                Property = propertyName,
                ErrorMessage = message
            };
        }

        /// <summary>
        /// Picks a message format by ViolationType, and only IncorrectFileType also quotes the
        /// allowed limits. A code not listed here leaves the message as an empty string.
        /// </summary>
        private static ModelBasedInstrumentPropertyValidationError GetFilePropertyValidationError(string instrumentName, string resourceName, string propertyName, InstrumentLibraryFilePropertyValidationException exception)
        {
            string message = string.Empty;
            switch (exception.ViolationType)
            {
                case InstrumentLibraryFilePropertyValidationException.ViolationTypeCode.FileDoesNotExist:
                    message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.ModelBasedValidationErrorFilePath,
                        instrumentName, exception.PropertyName, exception.Value);
                    break;
                case InstrumentLibraryFilePropertyValidationException.ViolationTypeCode.FilePathNotAbsolute:
                    message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.ModelBasedValidationErrorFilePathAbsolute,
                        instrumentName, exception.PropertyName, exception.Value);
                    break;
                case InstrumentLibraryFilePropertyValidationException.ViolationTypeCode.FilePathNotRelative:
                    message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.ModelBasedValidationErrorFilePathRelative,
                        instrumentName, exception.PropertyName, exception.Value);
                    break;
                case InstrumentLibraryFilePropertyValidationException.ViolationTypeCode.IncorrectFileType:
                    message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.ModelBasedValidationErrorFileType,
                        instrumentName, exception.PropertyName, exception.Value, exception.Limits);
                    break;
            }

            return new ModelBasedInstrumentPropertyValidationError
            {
                Instrument = instrumentName,
                Resource = resourceName,
                Property = propertyName,
                ErrorMessage = message
            };
        }

        /// <summary>
        /// Same pattern as the string case, with the port-list format used when a description is
        /// present.
        /// </summary>
        private static ModelBasedInstrumentPropertyValidationError GetPortListPropertyValidationError(string instrumentName, string resourceName, string propertyName, InstrumentLibraryPortListPropertyValidationException exception)
        {
            string message;
            if (string.IsNullOrEmpty(exception.ValidationDescription))
                message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.ModelBasedValidationError, instrumentName, exception.PropertyName, exception.Value);
            else
            {
                message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.ModelBasedPortListValidationErrorWithDescription, instrumentName, exception.PropertyName, exception.Value,
                    exception.ValidationDescription);
            }

            return new ModelBasedInstrumentPropertyValidationError
            {
                Instrument = instrumentName,
                Resource = resourceName,
                Property = propertyName,
                ErrorMessage = message
            };
        }

        /// <summary>
        /// NI5530 port modules are registered as multiplexers, so multiplexed connections can find
        /// them later through GetMultiplexer; calibrationFilePath is required.
        /// </summary>
        private void ReadNI5530RFPortModuleInstruments(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var ni5530RFPortModuleNodes = instruments.SelectNodes("./pm:NI5530RFPortModule", mNamespaceManager);

            foreach (XmlNode ni5530RFPortModuleNode in ni5530RFPortModuleNodes)
                configuration.AddMultiplexer(objectCreator.CreateNI5530RFPortModuleInstrument(ni5530RFPortModuleNode.Attributes["name"].Value, ni5530RFPortModuleNode.Attributes["calibrationFilePath"].Value));
        }

        /// <summary>
        /// group is optional: ValidateGroupName lets a null or empty value through, and any other
        /// value must be a valid C identifier.
        /// </summary>
        private void ReadNIDigitalPatternInstruments(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var niDigitalPatternInstrumentNodes = instruments.SelectNodes("./pm:NIDigitalPatternInstrument", mNamespaceManager);

            foreach (XmlNode niDigitalPatternInstrumentNode in niDigitalPatternInstrumentNodes)
            {
                string instrumentName = niDigitalPatternInstrumentNode.Attributes["name"].Value;
                int numberOfChannels = XmlConvert.ToInt32(niDigitalPatternInstrumentNode.Attributes["numberOfChannels"].Value);
                string? group = niDigitalPatternInstrumentNode.Attributes["group"]?.Value;

                ValidateGroupName(group);

                configuration.AddInstrument(objectCreator.CreateNIDigitalPatternInstrument(instrumentName, numberOfChannels, group));
            }
        }

        private void ReadNIDmmInstruments(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var niDmmInstrumentNodes = instruments.SelectNodes("./pm:NIDmmInstrument", mNamespaceManager);

            foreach (XmlNode niDmmInstrumentNode in niDmmInstrumentNodes)
            {
                configuration.AddInstrument(objectCreator.CreateNIDmmInstrument(niDmmInstrumentNode.Attributes["name"].Value));
            }
        }

        /// <summary>
        /// numberOfChannels is required and must be an XML integer.
        /// </summary>
        private void ReadNIFGenInstruments(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var niFGenInstrumentNodes = instruments.SelectNodes("./pm:NIFGenInstrument", mNamespaceManager);

            foreach (XmlNode niFGenInstrumentNode in niFGenInstrumentNodes)
            {
                configuration.AddInstrument(objectCreator.CreateNIFGenInstrument(niFGenInstrumentNode.Attributes["name"].Value, XmlConvert.ToInt32(niFGenInstrumentNode.Attributes["numberOfChannels"].Value)));
            }
        }

        /// <summary>
        /// Reads the same attributes as digital pattern instruments, with the same optional,
        /// validated group.
        /// </summary>
        private void ReadNIScopeInstruments(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var niScopeInstrumentNodes = instruments.SelectNodes("./pm:NIScopeInstrument", mNamespaceManager);

            foreach (XmlNode niScopeInstrumentNode in niScopeInstrumentNodes)
            {
                string instrumentName = niScopeInstrumentNode.Attributes["name"].Value;
                int numberOfChannels = XmlConvert.ToInt32(niScopeInstrumentNode.Attributes["numberOfChannels"].Value);
                string? group = niScopeInstrumentNode.Attributes["group"]?.Value;

                ValidateGroupName(group);

                configuration.AddInstrument(objectCreator.CreateNIScopeInstrument(instrumentName, numberOfChannels, group));
            }
        }

        /// <summary>
        /// All three attributes are required; channelList and taskType are passed on as raw text.
        /// </summary>
        private void ReadNIDAQmxTasks(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var niDAQmxTaskNodes = instruments.SelectNodes("./pm:NIDAQmxTask", mNamespaceManager);

            foreach (XmlNode niDAQmxTaskNode in niDAQmxTaskNodes)
            {
                configuration.AddInstrument(objectCreator.CreateNIDAQmxTask(niDAQmxTaskNode.Attributes["name"].Value, niDAQmxTaskNode.Attributes["channelList"].Value, niDAQmxTaskNode.Attributes["taskType"].Value));
            }
        }

        /// <summary>
        /// numberOfControlLines must be an XML integer. Relay connections later resolve a
        /// relayDriverModule's channel through their controlLine attribute.
        /// </summary>
        private void ReadNIRelayDriverModules(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var niRelayDriverModuleNodes = instruments.SelectNodes("./pm:NIRelayDriverModule", mNamespaceManager);

            foreach (XmlNode niRelayDriverModuleNode in niRelayDriverModuleNodes)
            {
                string instrumentName = niRelayDriverModuleNode.Attributes["name"].Value;
                int numberOfControlLines = XmlConvert.ToInt32(niRelayDriverModuleNode.Attributes["numberOfControlLines"].Value);
                configuration.AddInstrument(objectCreator.CreateNIRelayDriverModule(instrumentName, numberOfControlLines));
            }
        }

        /// <summary>
        /// Generic multiplexers carry only a name and multiplexerTypeId; their routes are added
        /// later while reading multiplexed connections.
        /// </summary>
        private void ReadMultiplexers(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var multiplexerNodes = instruments.SelectNodes("./pm:Multiplexer", mNamespaceManager);

            foreach (XmlNode multiplexerNode in multiplexerNodes)
            {
                configuration.AddMultiplexer(objectCreator.CreateMultiplexer(multiplexerNode.Attributes["name"].Value, multiplexerNode.Attributes["multiplexerTypeId"].Value));
            }
        }

        /// <summary>
        /// Virtual devices go into their own collection, which switch executive connections later
        /// search by name.
        /// </summary>
        private void ReadSwitchExecutiveVirtualDevices(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var switchExecutiveVirtualDeviceNodes = instruments.SelectNodes("./pm:NISwitchExecutiveVirtualDevice", mNamespaceManager);

            foreach (XmlNode switchExecutiveVirtualDeviceNode in switchExecutiveVirtualDeviceNodes)
            {
                configuration.AddSwitchExecutiveVirtualDevice(objectCreator.CreateSwitchExecutiveVirtualDevice(switchExecutiveVirtualDeviceNode.Attributes["name"].Value));
            }
        }

        /// <summary>
        /// Builds user-defined instruments. Channels placed directly under the instrument each get
        /// a channel group of their own, named by the channel id. Channels inside a ChannelGroup
        /// share that group's id. Groups and channels are added to the instrument before the
        /// instrument joins the configuration.
        /// </summary>
        private void ReadCustomInstruments(TesterConfiguration configuration, IPinMapObjectCreator objectCreator, XmlNode instruments)
        {
            var instrumentNodes = instruments.SelectNodes("./pm:Instrument", mNamespaceManager);

            foreach (XmlNode instrumentNode in instrumentNodes)
            {
                var instrumentTypeId = instrumentNode.Attributes["instrumentTypeId"].Value;
                // The reserved prefix check ignores case, so "NiScope" and "nifty" are both
                // rejected.
                if (instrumentTypeId.ToLowerInvariant().StartsWith("ni"))
                {
                    throw new PinMapException(string.Format(ErrorMessages.ReservedInstrumentTypeIdErrorMessage, instrumentTypeId));
                }

                var newinstrument = objectCreator.CreateInstrument(instrumentNode.Attributes["name"].Value);

                var channelNodes = instrumentNode.SelectNodes("./pm:Channel", mNamespaceManager);
                foreach (XmlNode channelNode in channelNodes)
                {
                    // A bare channel gets a one-channel group whose id is the channel's own id.
                    var newChannelGroup = objectCreator.CreateChannelGroup(newinstrument, instrumentTypeId, channelNode.Attributes["id"].Value);
                    newinstrument.AddChannelGroup(newChannelGroup);

                    var channel = objectCreator.CreateChannel(newinstrument, channelNode.Attributes["id"].Value, newChannelGroup);
                    newinstrument.AddChannel(channel);
                }

                var channelGroupNodes = instrumentNode.SelectNodes("./pm:ChannelGroup", mNamespaceManager);
                foreach (XmlNode channelGroupNode in channelGroupNodes)
                {
                    var newChannelGroup = objectCreator.CreateChannelGroup(newinstrument, instrumentTypeId, channelGroupNode.Attributes["id"].Value);
                    newinstrument.AddChannelGroup(newChannelGroup);

                    var innerChannelNodes = channelGroupNode.SelectNodes("./pm:Channel", mNamespaceManager);
                    foreach (XmlNode channelNode in innerChannelNodes)
                    {
                        var channel = objectCreator.CreateChannel(newinstrument, channelNode.Attributes["id"].Value, newChannelGroup);
                        newinstrument.AddChannel(channel);
                    }
                }

                configuration.AddInstrument(newinstrument);
            }
        }

        /// <summary>
        /// Expands a comma-separated PFI list of single numbers and inclusive ranges. For example,
        /// "0, 2-4," loses the trailing comma, splits into "0" and "2-4", and returns [0, 2, 3, 4].
        /// Duplicates and order are kept as written, so "1,1" gives [1, 1]. Null or empty input
        /// gives an empty list.
        /// </summary>
        internal static List<int> PFILineStringToArray(string pfiLineString)
        {
            List<int> pfiLines = new List<int>();

            if (string.IsNullOrEmpty(pfiLineString))
            {
                return new List<int>();
            }

            // Only leading and trailing commas are trimmed. An inner empty entry, as in "1,,2",
            // reaches the range branch, splits into one part and throws InvalidPFIFormat.
            var values = pfiLineString.Trim(new char[] { ',' }).Split(new char[] { ',' }).Select(x => x.Trim());
            foreach (var value in values)
            {
                if (int.TryParse(value.Trim(), out int pfiLine))
                {
                    // A lone negative such as "-1" parses as an integer, so it is rejected here
                    // instead of being read as a range.
                    if (pfiLine < 0)
                    {
                        throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.NegativePFINumbersNotAllowed, value));
                    }

                    pfiLines.Add(pfiLine);
                }
                else
                {
                    // assume this is a range from <number>-<number>
                    var limits = value.Split(new char[] { '-' }).Select(x => x.Trim()).ToArray();
                    // Exactly two parts are required: "1-2-3" gives three, and "-1-3" also gives
                    // three with an empty first part, so both throw InvalidPFIFormat.
                    if (limits.Count() != 2)
                    {
                        throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidPFIFormat, value));
                    }

                    // Each limit must parse on its own; "a-3" fails on "a" and reports that text.
                    if (!int.TryParse(limits[0], out int pfiLineStart))
                    {
                        throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidPFIRangeLimit, limits[0]));
                    }

                    if (!int.TryParse(limits[1], out int pfiLineEnd))
                    {
                        throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidPFIRangeLimit, limits[1]));
                    }

                    // A range must ascend or be a single value: "4-4" gives [4], while "4-2"
                    // throws.
                    if (pfiLineStart > pfiLineEnd)
                    {
                        throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidPFIRangeOrder, value));
                    }

                    for (int pfiLineInRange = pfiLineStart; pfiLineInRange <= pfiLineEnd; pfiLineInRange++)
                    {
                        pfiLines.Add(pfiLineInRange);
                    }
                }
            }

            return pfiLines;
        }

        /// <summary>
        /// Reads the sites and fills in a ChannelMap instance.
        /// </summary>
        /// <param name="channelMap">The instance the ChannelMap instance that will be filled in.</param>
        /// <param name="objectCreator">Creator of Pin Map objects.</param>
        /// <param name="siteFilter">Filter to apply to sites, used for site-selection.</param>
        /// <returns>
        /// A boolean indicating whether any allowed sites in the pin map file
        /// were skipped because the given site filter indicated they were invalid.
        /// </returns>
        /// <remarks>
        /// The <paramref name="channelMap"/>'s CreateSite method must be called for every site with
        /// a corresponsing site filter that allows that site.
        /// </remarks>
        public virtual bool ReadSites(ChannelMap channelMap, IPinMapObjectCreator objectCreator, ISiteFilter siteFilter)
        {
            // Set when siteFilter rejects any site. Sites it accepts are created in file order,
            // and a file without a Sites section returns false.
            bool sitesSkipped = false;

            var sitesNode = mDocument.SelectSingleNode("./pm:PinMap/pm:Sites", mNamespaceManager);

            if (sitesNode != null)
            {
                var siteNodes = sitesNode.SelectNodes("./pm:Site", mNamespaceManager);
                foreach (XmlNode siteNode in siteNodes)
                {
                    // Unlike SitesInPinmap, a non-integer site number here throws from
                    // XmlConvert.ToInt32 instead of being skipped.
                    int siteNumber = XmlConvert.ToInt32(siteNode.Attributes!["siteNumber"]!.Value);

                    if (siteFilter.IsSiteValid(siteNumber))
                        channelMap.CreateSite(siteNumber, objectCreator);
                    else
                        sitesSkipped = true;
                }
            }

            return sitesSkipped;
        }

        /// <summary>
        /// Lazy iterator over the declared site numbers that skips values int.TryParse rejects.
        /// ReadConnections materialises it once with ToList.
        /// </summary>
        private IEnumerable<int> SitesInPinmap()
        {
            var sitesNode = mDocument.SelectSingleNode("./pm:PinMap/pm:Sites", mNamespaceManager);

            if (sitesNode != null)
            {
                var siteNodes = sitesNode.SelectNodes("./pm:Site", mNamespaceManager);
                foreach (XmlNode siteNode in siteNodes)
                {
                    if (int.TryParse(siteNode!.Attributes!["siteNumber"]!.Value, out int siteNumber))
                    {
                        yield return siteNumber;
                    }
                }
            }
        }

        /// <summary>
        /// Lets callers query the loaded document with the same namespace manager, so their XPath
        /// can use the "pm" prefix; it returns null when nothing matches.
        /// </summary>
        public System.Xml.XmlNode SelectSingleNode(string xpath)
        {
            return mDocument.SelectSingleNode(xpath, mNamespaceManager);
        }

        /// <summary>
        /// Reads the pin connections and fills in a ChannelMap instance.
        /// </summary>
        /// <param name="channelMap">The instance the ChannelMap instance that will be filled in.</param>
        /// <param name="objectCreator">Creator of Pin Map objects.</param>
        /// <param name="siteFilter">Filter to apply to sites, used for site-selection.</param>
        /// <remarks>
        /// The <paramref name="channelMap"/>'s AddConnection and AddSystemConnection methods
        /// must be called for every pin connection and every system pin connection.
        /// </remarks>
        public virtual void ReadConnections(ChannelMap channelMap, IPinMapObjectCreator objectCreator, ISiteFilter siteFilter)
        {
            // Built from every site declared in the file, independent of siteFilter. The
            // connection readers use it to turn each site string into a number and to reject sites
            // the file never declared, before siteFilter decides whether the connection is
            // applied.
            SiteFilter pinmapSitesFilter = new SiteFilter(SitesInPinmap().ToList());
            var connectionsNode = mDocument.SelectSingleNode("./pm:PinMap/pm:Connections", mNamespaceManager);
            if (connectionsNode != null)
            {
                // Plain and multiplexed pin connections are read before switch executive ones,
                // whatever their order in the file. The switch executive reader relies on this to
                // detect a pin already wired by another connection type.
                ReadDutPinConnections(channelMap, siteFilter, pinmapSitesFilter, connectionsNode);
                ReadMultiplexedPinConnections(channelMap, objectCreator, siteFilter, pinmapSitesFilter, connectionsNode);
                ReadSwitchExecutivePinConnections(channelMap, objectCreator, siteFilter, pinmapSitesFilter, connectionsNode);
                ReadSystemPinConnections(channelMap, connectionsNode);
                ReadSiteRelayConnections(channelMap, siteFilter, pinmapSitesFilter, connectionsNode);
                ReadSystemRelayConnections(channelMap, connectionsNode);
            }
        }

        /// <summary>
        /// Wires one channel to a DUT pin on each listed site. The channel and deembedding data are
        /// resolved once per element, before any site, so a bad instrument or channel fails even
        /// when siteFilter would skip every site.
        /// </summary>
        private void ReadDutPinConnections(ChannelMap channelMap, ISiteFilter siteFilter, ISiteFilter pinmapSitesFilter, XmlNode connections)
        {
            var connectionNodes = connections.SelectNodes("./pm:Connection", mNamespaceManager);
            foreach (XmlNode connectionNode in connectionNodes)
            {
                var channel = ReadPinConnectionChannel(channelMap, connectionNode);
                var deembeddingFile = ReadConnectionDeembeddingFile(connectionNode);

                if (!channel.Instrument.SupportsPinConnections)
                    throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InstrumentDoesNotSupportPinConnections, channel.Instrument.Name));

                // One siteNumber attribute can name several sites, and each is handled separately.
                foreach (var siteStringRep in ChannelMap.GetIndividualSiteNumbersFromConcatenatedSiteNumberString(connectionNode.Attributes!["siteNumber"]!.Value))
                {
                    if (!pinmapSitesFilter.TryGetSite(siteStringRep, out int siteNumber))
                        throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidSiteInConnection, siteStringRep, connectionNode.Attributes["pin"].Value));

                    if (siteFilter.IsSiteValid(siteNumber))
                    {
                        // Takes the first DUT pin with this name on the site; a second connection
                        // for the same pin and site throws because that pin already has a channel.
                        DUTPin dutPin = channelMap.GetSite(siteNumber).GetDUTPins(connectionNode.Attributes["pin"].Value).First();

                        if (dutPin.Channel != null)
                            throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.MultipleConnectionsForSite, connectionNode.Attributes["pin"].Value, siteStringRep));

                        channelMap.AddConnection(dutPin, channel, deembeddingFile);
                    }
                }
            }
        }

        /// <summary>
        /// Each MultiplexedConnection fixes one instrument channel and lists routes that reach DUT
        /// pins on various sites through named multiplexers. The channel and its pin-connection
        /// support are checked once per element, before any route.
        /// </summary>
        private void ReadMultiplexedPinConnections(ChannelMap channelMap, IPinMapObjectCreator objectCreator, ISiteFilter siteFilter, ISiteFilter pinmapSitesFilter, XmlNode connections)
        {
            var multiplexedConnectionNodes = connections.SelectNodes("./pm:MultiplexedConnection", mNamespaceManager);
            foreach (XmlNode multiplexedConnectionNode in multiplexedConnectionNodes)
            {
                var channel = channelMap.TesterConfiguration.GetInstrument(multiplexedConnectionNode.Attributes["instrument"].Value).GetChannel(multiplexedConnectionNode.Attributes["channel"].Value);

                if (channel == null)
                    throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidChannelInInstrumentErrorMessage, multiplexedConnectionNode.Attributes["channel"].Value, multiplexedConnectionNode.Attributes["instrument"].Value));

                if (!channel.Instrument.SupportsPinConnections)
                    throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InstrumentDoesNotSupportPinConnections, channel.Instrument.Name));

                var multiplexedDutPinRouteNodes = multiplexedConnectionNode.SelectNodes("./pm:MultiplexedDUTPinRoute", mNamespaceManager);
                foreach (XmlNode multiplexedDutPinRouteNode in multiplexedDutPinRouteNodes)
                {
                    foreach (var siteStringRep in ChannelMap.GetIndividualSiteNumbersFromConcatenatedSiteNumberString(multiplexedDutPinRouteNode.Attributes!["siteNumber"]!.Value))
                    {
                        if (!pinmapSitesFilter.TryGetSite(siteStringRep, out int siteNumber))
                            throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidSiteInConnection, siteStringRep, multiplexedDutPinRouteNode.Attributes["pin"].Value));

                        if (siteFilter.IsSiteValid(siteNumber))
                        {
                            DUTPin dutPin = channelMap.GetSite(siteNumber).GetDUTPins(multiplexedDutPinRouteNode.Attributes["pin"].Value).First();

                            if (dutPin.Channel != null)
                                throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.MultipleConnectionsForSite, multiplexedDutPinRouteNode.Attributes["pin"].Value, siteStringRep));

                            // A route object is created and added to the multiplexer for each
                            // accepted site, so one route element covering two sites adds two
                            // routes.
                            var multiplexer = channelMap.TesterConfiguration.GetMultiplexer(multiplexedDutPinRouteNode.Attributes["multiplexer"].Value);
                            var multiplexerRoute = objectCreator.CreateMultiplexerRoute(multiplexer, multiplexedDutPinRouteNode.Attributes["routeName"].Value);
                            multiplexer.AddRoute(multiplexerRoute);

                            // Deembedding data comes from the route element, not from the
                            // enclosing connection.
                            var deembeddingFile = ReadConnectionDeembeddingFile(multiplexedDutPinRouteNode);
                            channelMap.AddConnectionWithMultiplexer(dutPin, channel, deembeddingFile, multiplexerRoute);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switch executive connections may attach one pin on a site to several channels through
        /// virtual devices. A dictionary keyed by every site in the channel map records which DUT
        /// pins got such connections. ValidateSwitchExecutiveConnections then requires every site
        /// to match the lowest-numbered one.
        /// </summary>
        private void ReadSwitchExecutivePinConnections(ChannelMap channelMap, IPinMapObjectCreator objectCreator, ISiteFilter siteFilter, ISiteFilter pinmapSitesFilter, XmlNode connections)
        {
            var switchExecutiveConnectionNodes = connections.SelectNodes("./pm:SwitchExecutiveConnection", mNamespaceManager);
            // Keys come from the sites already in the channel map, so a site with no switch
            // executive connection still has an empty list that takes part in the comparison.
            var validSiteNumbers = channelMap.Sites.Select(site => site.SiteNumber).ToArray();
            var switchExecutiveConnectionsBySite = new Dictionary<int, List<DUTPin>>();
            foreach (var validSiteNumber in validSiteNumbers)
            {
                switchExecutiveConnectionsBySite[validSiteNumber] = new List<DUTPin>();
            }

            foreach (XmlNode switchExecutiveConnectionNode in switchExecutiveConnectionNodes)
            {
                var channel = channelMap.TesterConfiguration.GetInstrument(switchExecutiveConnectionNode.Attributes["instrument"].Value).GetChannel(switchExecutiveConnectionNode.Attributes["channel"].Value);

                if (channel == null)
                    throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidChannelInInstrumentErrorMessage, switchExecutiveConnectionNode.Attributes["channel"].Value, switchExecutiveConnectionNode.Attributes["instrument"].Value));

                if (!channel.Instrument.SupportsPinConnections)
                    throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InstrumentDoesNotSupportPinConnections, channel.Instrument.Name));

                foreach (var siteNumberString in ChannelMap.GetIndividualSiteNumbersFromConcatenatedSiteNumberString(switchExecutiveConnectionNode.Attributes["siteNumber"].Value))
                {
                    if (!pinmapSitesFilter.TryGetSite(siteNumberString, out int siteNumber))
                        throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidSiteInConnection, siteNumberString, switchExecutiveConnectionNode.Attributes["pin"].Value));

                    if (siteFilter.IsSiteValid(siteNumber))
                    {
                        var site = channelMap.GetSite(siteNumber);
                        var pinName = switchExecutiveConnectionNode.Attributes["pin"].Value;

                        // When there is only one unique instrument for a given name and no switch executive given, then the connection may be at user interpretable pin.
                        // Only error if there are at least 2 unique instruments for a given name.
                        ReportErrorIfAnyDUTPinIsConnectedWithoutSwitchExecutiveDevice(channelMap, pinName);
                        var deembeddingFile = ReadConnectionDeembeddingFile(switchExecutiveConnectionNode);

                        var switchExecutiveVirtualDevice = channelMap.TesterConfiguration.GetSwitchExecutiveVirtualDevice(switchExecutiveConnectionNode.Attributes["switchExecutiveVirtualDevice"].Value);
                        var connectedPins = site.GetDUTPins(pinName);

                        // Rejects a second connection through the same virtual device to the same
                        // channel, or to a channel whose group shares any supported type id with
                        // this one.
                        if (connectedPins.Any(pin => pin.Channel != null && pin.SwitchExecutiveVirtualDevice == switchExecutiveVirtualDevice
                            && (pin.Channel == channel || pin.Channel.ChannelGroup.SupportedTypeIds.Intersect(channel.ChannelGroup.SupportedTypeIds).Any())))
                        {
                            // Duplicate connections in PinMap, throw a verbose error message.
                            throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.MultipleConnectionsForSiteToInstrument,
                                switchExecutiveConnectionNode.Attributes["pin"].Value, siteNumberString, channel.Instrument.Description, switchExecutiveVirtualDevice.Name));
                        }

                        // Reuses the first unconnected DUT pin with this name. If all are
                        // connected, a new DUTPin from the same definition is added to the site,
                        // so one pin name can carry several switch executive connections.
                        var pin = connectedPins.FirstOrDefault(pin => pin.Channel == null);
                        if (pin == null)
                        {
                            // Create user interpretable pin connection if none exist.
                            pin = objectCreator.CreateDUTPin(connectedPins.First().PinDefinition, site);
                            site.AddDUTPin(pin);
                        }

                        // The pin is recorded per site for the consistency check that runs after
                        // all elements are read.
                        switchExecutiveConnectionsBySite[site.SiteNumber].Add(pin);
                        ChannelMap.AddConnectionWithSwitchExecutiveVirtualDevice(pin, channel, deembeddingFile, switchExecutiveVirtualDevice);
                    }
                }
            }

            ValidateSwitchExecutiveConnections(switchExecutiveConnectionsBySite);
        }

        /// <summary>
        /// Looks across all sites, not just the current one. If any DUT pin with this name has a
        /// channel but no virtual device, it was wired by another connection type, and mixing the
        /// two is rejected.
        /// </summary>
        private static void ReportErrorIfAnyDUTPinIsConnectedWithoutSwitchExecutiveDevice(ChannelMap channelMap, string pinName)
        {
            if (channelMap.Sites.SelectMany(site => site.DUTPins).Where(dutPin => dutPin.PinDefinition.Name == pinName).Any(DUTPinIsConnectedWithoutSwitchExecutiveDevice))
            {
                throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.PinConnectedWithDifferentConnectionTypes, pinName));
            }
        }

        private static bool DUTPinIsConnectedWithoutSwitchExecutiveDevice(DUTPin dutPin)
        {
            return dutPin.Channel != null && dutPin.SwitchExecutiveVirtualDevice == null;
        }

        /// <summary>
        /// System pins are not per site, so siteFilter does not apply; the channel is resolved
        /// before the pin, and the support check follows both lookups.
        /// </summary>
        private void ReadSystemPinConnections(ChannelMap channelMap, XmlNode connections)
        {
            var systemPinConnectionNodes = connections.SelectNodes("./pm:SystemConnection", mNamespaceManager);
            foreach (XmlNode systemPinConnectionNode in systemPinConnectionNodes)
            {
                var channel = ReadPinConnectionChannel(channelMap, systemPinConnectionNode);

                var systemPin = channelMap.GetSystemPin(systemPinConnectionNode.Attributes["pin"].Value);

                if (!channel.Instrument.SupportsPinConnections)
                    throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InstrumentDoesNotSupportPinConnections, channel.Instrument.Name));

                var deembeddingFile = ReadConnectionDeembeddingFile(systemPinConnectionNode);
                ChannelMap.AddSystemConnection(systemPin, channel, deembeddingFile);
            }
        }

        /// <summary>
        /// Follows the DUT pin pattern: declared-site check, then siteFilter, then one connection
        /// per relay and site. The channel comes from a relay driver's control line.
        /// </summary>
        private void ReadSiteRelayConnections(ChannelMap channelMap, ISiteFilter siteFilter, ISiteFilter pinmapSitesFilter, XmlNode connections)
        {
            var dutRelayConnectionNodes = connections.SelectNodes("./pm:RelayConnection", mNamespaceManager);
            foreach (XmlNode dutRelayConnectionNode in dutRelayConnectionNodes)
            {
                var channel = ReadRelayConnectionChannel(channelMap, dutRelayConnectionNode);

                if (!channel.Instrument.SupportsRelayConnections)
                    throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InstrumentDoesNotSupportRelayConnections, channel.Instrument.Name));

                foreach (var siteStringRep in ChannelMap.GetIndividualSiteNumbersFromConcatenatedSiteNumberString(dutRelayConnectionNode.Attributes["siteNumber"].Value))
                {
                    if (!pinmapSitesFilter.TryGetSite(siteStringRep, out int siteNumber))
                        throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidSiteInRelayConnection, siteStringRep, dutRelayConnectionNode.Attributes["relay"].Value));

                    if (siteFilter.IsSiteValid(siteNumber))
                    {
                        var siteRelay = channelMap.GetSite(siteNumber).GetSiteRelay(dutRelayConnectionNode.Attributes["relay"].Value);

                        if (siteRelay.Channel != null)
                            throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.MultipleRelayConnectionsForSite, dutRelayConnectionNode.Attributes["relay"].Value, siteStringRep));

                        ChannelMap.AddRelayConnection(siteRelay, channel);
                    }
                }
            }
        }

        /// <summary>
        /// System relays are global, so no site checks apply; each relay is looked up by name as it
        /// is connected.
        /// </summary>
        private void ReadSystemRelayConnections(ChannelMap channelMap, XmlNode connections)
        {
            var systemRelayConnectionNodes = connections.SelectNodes("./pm:SystemRelayConnection", mNamespaceManager);
            foreach (XmlNode systemRelayConnectionNode in systemRelayConnectionNodes)
            {
                var channel = ReadRelayConnectionChannel(channelMap, systemRelayConnectionNode);

                if (!channel.Instrument.SupportsRelayConnections)
                    throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InstrumentDoesNotSupportRelayConnections, channel.Instrument.Name));

                ChannelMap.AddSystemRelayConnection(channelMap.GetSystemRelay(systemRelayConnectionNode.Attributes["relay"].Value), channel);
            }
        }

        /// <summary>
        /// Compares each site with the lowest-numbered one. The sorted distinct pin names must be
        /// equal, and for every pin the sorted instrument descriptions must be equal, duplicates
        /// included. For example, site 0 with pins A and B against site 1 with only A throws the
        /// inconsistent-pins message.
        /// </summary>
        private static void ValidateSwitchExecutiveConnections(
            Dictionary<int, List<DUTPin>> switchExecutiveConnectionsBySite)
        {
            string[] GetPinNamesOnSite(int siteNumber)
            {
                return switchExecutiveConnectionsBySite[siteNumber].Select(pin => pin.Name)
                                                                   .Distinct()
                                                                   .OrderBy(name => name)
                                                                   .ToArray();
            }

            string[] GetInstrumentTypesForPinOnSite(int siteNumber, string pinName)
            {
                return switchExecutiveConnectionsBySite[siteNumber].Where(pin => pin.Name == pinName)
                                                                   .Select(pin => pin.Channel.Instrument.Description)
                                                                   .OrderBy(id => id)
                                                                   .ToArray();
            }

            Dictionary<int, List<DUTPin>>.KeyCollection connectionCollectionSites = switchExecutiveConnectionsBySite.Keys;
            // An empty channel map has no sites to compare.
            if (!connectionCollectionSites.Any())
            {
                return;
            }

            int minimumSiteNumber = connectionCollectionSites.Min();
            string[] pinNamesOnMinimumSite = GetPinNamesOnSite(minimumSiteNumber);
            // Comparing every site with the minimum site is enough, because equality then holds
            // between any two sites.
            foreach (int siteNumber in switchExecutiveConnectionsBySite.Keys.Except(new[] { minimumSiteNumber }))
            {
                string[] pinNamesOnSite = GetPinNamesOnSite(siteNumber);
                if (!pinNamesOnMinimumSite.SequenceEqual(pinNamesOnSite))
                {
                    throw new PinMapException(FormatInconsistentPinsMessage(minimumSiteNumber, siteNumber,
                        pinNamesOnMinimumSite,
                        pinNamesOnSite));
                }

                // The pin names were just found equal, so iterating the minimum site's names
                // covers both sites.
                foreach (var commonPinName in pinNamesOnMinimumSite)
                {
                    var instrumentTypesOnMinimumSite = GetInstrumentTypesForPinOnSite(minimumSiteNumber, commonPinName);
                    var instrumentTypesOnSite = GetInstrumentTypesForPinOnSite(siteNumber, commonPinName);
                    if (!instrumentTypesOnMinimumSite.SequenceEqual(instrumentTypesOnSite))
                    {
                        throw new PinMapException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InconsistentInstrumentTypesConnectedOnSitesThroughSwitchExecutive,
                            commonPinName,
                            minimumSiteNumber, string.Join(", ", instrumentTypesOnMinimumSite),
                            siteNumber, string.Join(", ", instrumentTypesOnSite)));
                    }
                }
            }
        }

        /// <summary>
        /// Picks a message variant so an empty site is reported as having no pins instead of as an
        /// empty list. Both lists empty cannot reach here, because equal lists never throw.
        /// </summary>
        private static string FormatInconsistentPinsMessage(int site1, int site2, string[] pinNamesOnSite1, string[] pinNamesOnSite2)
        {
            string message;
            if (pinNamesOnSite1.Length == 0)
            {
                message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.InconsistentPinsConnectedOnSitesThroughSwitchExecutiveFirstSiteEmpty,
                    site1, site2, string.Join(", ", pinNamesOnSite2));
            }
            else if (pinNamesOnSite2.Length == 0)
            {
                message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.InconsistentPinsConnectedOnSitesThroughSwitchExecutiveSecondSiteEmpty,
                    site1, string.Join(", ", pinNamesOnSite1), site2);
            }
            else
            {
                message = string.Format(CultureInfo.CurrentCulture, ErrorMessages.InconsistentPinsConnectedOnSitesThroughSwitchExecutive,
                    site1, string.Join(", ", pinNamesOnSite1), site2, string.Join(", ", pinNamesOnSite2));
            }

            return message;
        }

        /// <summary>
        /// Relay connections take their instrument from relayDriverModule and their channel from
        /// controlLine, with relay-specific messages.
        /// </summary>
        private static Channel ReadRelayConnectionChannel(ChannelMap channelMap, XmlNode connectionNode)
        {
            var siteConnectionInformation = new SiteConnectionInformation
            {
                ChannelAttribute = "controlLine",
                InstrumentAttribute = "relayDriverModule",
                PinOrRelayAttribute = "relay",
                EmptyChannelErrorMessage = ErrorMessages.BlankControlLineInRelayDriverModuleErrorMessage,
                InvalidChannelErrorMessage = ErrorMessages.InvalidControlLineInRelayDriverModuleErrorMessage
            };
            return ReadPinOrRelayConnectionChannel(channelMap, connectionNode, siteConnectionInformation);
        }

        /// <summary>
        /// Pin connections use the instrument, channel and pin attributes with the
        /// instrument-channel messages.
        /// </summary>
        private static Channel ReadPinConnectionChannel(ChannelMap channelMap, XmlNode connectionNode)
        {
            var siteConnectionInformation = new SiteConnectionInformation
            {
                ChannelAttribute = "channel",
                InstrumentAttribute = "instrument",
                PinOrRelayAttribute = "pin",
                EmptyChannelErrorMessage = ErrorMessages.BlankChannelInInstrumentErrorMessage,
                InvalidChannelErrorMessage = ErrorMessages.InvalidChannelInInstrumentErrorMessage
            };
            return ReadPinOrRelayConnectionChannel(channelMap, connectionNode, siteConnectionInformation);
        }

        /// <summary>
        /// Shared lookup for both connection kinds. The instrument is resolved first. An empty
        /// channel attribute throws the blank-channel message naming the pin or relay, and a
        /// channel the instrument lacks throws the invalid-channel message. Only a non-null channel
        /// is returned.
        /// </summary>
        private static Channel ReadPinOrRelayConnectionChannel(ChannelMap channelMap, XmlNode connectionNode, SiteConnectionInformation connectionInformation)
        {
            string instrumentName = connectionNode.Attributes[connectionInformation.InstrumentAttribute].Value;
            var instrument = channelMap.TesterConfiguration.GetInstrument(instrumentName);
            string channelName = connectionNode.Attributes[connectionInformation.ChannelAttribute].Value;
            if (string.IsNullOrEmpty(channelName))
            {
                string pinName = connectionNode.Attributes[connectionInformation.PinOrRelayAttribute].Value;
                throw new PinMapException(string.Format(CultureInfo.CurrentCulture, connectionInformation.EmptyChannelErrorMessage, pinName, instrumentName));
            }

            var channel = instrument.GetChannel(channelName);
            if (channel == null)
            {
                throw new PinMapException(string.Format(CultureInfo.CurrentCulture, connectionInformation.InvalidChannelErrorMessage, channelName, instrumentName));
            }

            return channel;
        }

        /// <summary>
        /// The path is optional and may be null, while the orientation always has a value.
        /// </summary>
        private static ConnectionDeembeddingFile ReadConnectionDeembeddingFile(XmlNode node)
        {
            string? deembeddingFilePath = node.Attributes["deembeddingFilePath"]?.Value;
            DeembeddingOrientation orientation = ReadNodeDeembeddingOrientation(node);
            return new ConnectionDeembeddingFile(deembeddingFilePath, orientation);
        }

        private static DeembeddingOrientation ReadNodeDeembeddingOrientation(XmlNode node)
        {
            DeembeddingOrientation orientation;

            // Default orientation
            string? orientationString = node.Attributes["deembeddingOrientation"]?.Value;
            if (orientationString != null)
            {
                // Parsing is case-sensitive; text that names no member leaves orientation at the
                // enum's zero value.
                Enum.TryParse(orientationString, out orientation);
            }
            else
            {
                orientation = DeembeddingOrientation.Port1TowardDUT;
            }

            return orientation;
        }

        /// <summary>
        /// Parses the string representation of a RelayState.
        /// </summary>
        /// <param name="positionString">The string to parse.</param>
        /// <returns>The <see cref="RelayState"/> that corresponds to the given string.</returns>
        public static RelayState ReadRelayPosition(string positionString)
        {
            RelayState position;

            // Matching is case-sensitive against the RelayState names; any other input, null
            // included, falls back to Open.
            if (!Enum.TryParse(positionString, out position))
            {
                // default
                position = RelayState.Open;
            }

            return position;
        }

        /// <summary>
        /// Leaves mDocument and mNamespaceManager null, so any method that queries the document
        /// fails on an instance built this way.
        /// </summary>
        [ExcludeFromCodeCoverage]
        internal PinMapXmlFileReader()
        {
        }

        /// <summary>
        /// Receives problems found while reading the embedded schema; the empty body ignores them
        /// and XmlSchema.Read carries on.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private static void SchemaValidationEventHandler(object sender, ValidationEventArgs args)
        {
        }

        /// <summary>
        /// Normalises a concatenated site string by splitting it with ChannelMap's parser and
        /// rejoining the parts with bare commas.
        /// </summary>
        internal static string StripWhiteSpaceFromConcatenatedSiteNumberString(string concatenatedSiteNumbers)
        {
            return string.Join(",", ChannelMap.GetIndividualSiteNumbersFromConcatenatedSiteNumberString(concatenatedSiteNumbers));
        }

        /// <summary>
        /// Bundles the attribute names and message formats that differ between pin and relay
        /// connections, so one lookup routine serves both.
        /// </summary>
        private class SiteConnectionInformation
        {
            public string InstrumentAttribute { get; set; }
            public string ChannelAttribute { get; set; }
            public string PinOrRelayAttribute { get; set; }
            public string InvalidChannelErrorMessage { get; set; }
            public string EmptyChannelErrorMessage { get; set; }
        }

        /// <summary>
        /// Supplies the pin map settings to the shared version verifier: the PinMap element,
        /// PinMapCurrentSchemaVersion and the pin map messages.
        /// </summary>
        private class PinmapSchemaVersionVerifier : XmlSchemaVersionVerifier
        {
            protected override Version CurrentSchemaVersion { get; } = PinMapCurrentSchemaVersion;

            protected override string VersionedElement => "PinMap";

            protected override string XmlValidationErrorMessage => ErrorMessages.XmlValidationErrorMessage;

            protected override string XmlValidationWarningMessage => ErrorMessages.XmlValidationWarningMessage;

            protected override string InvalidXmlSchemaVersionErrorMessage => ErrorMessages.InvalidPinMapXmlSchemaVersionErrorMessage;

            protected override string InvalidXmlSchemaVersionWarningMessage => ErrorMessages.InvalidPinMapXmlSchemaVersionWarningMessage;

            protected override string MissingXmlSchemaVersionErrorMessage => ErrorMessages.MissingXmlSchemaVersionErrorMessage;

            protected override bool IsSupportedSchemaVersion(string schemaVersion)
            {
                // Any version with the same major number counts as supported: "1.0" and "1.9"
                // pass, while "2.0" and non-numeric text fail.
                return Version.TryParse(schemaVersion, out var asVersion) && asVersion.Major == CurrentSchemaVersion.Major;
            }

            protected override bool IsFutureSupportedSchemaVersion(string schemaVersion)
            {
                // A future version has the same major number and a higher minor one: "1.8"
                // qualifies, "1.7" and "1.2" do not.
                return Version.TryParse(schemaVersion, out var asVersion) && asVersion.Major == CurrentSchemaVersion.Major && asVersion.Minor > CurrentSchemaVersion.Minor;
            }
        }
    }
}
