/*
 * Exercises the pin map context's per-site and global data store and the reshaping of measurements
 * and waveforms between per-instrument and per-site layouts. It also covers DAQmx analog-output
 * buffers, spec lookups, RF de-embedding data, digital pattern project paths and the Report* error
 * helpers. Most tests start from the TwoSites pin map through TestPinMaps.Create. Tests needing
 * other wiring either edit its text with WriteEditedTwoSites or write a small pin map to the temp
 * folder. Argument errors are checked by the ParameterName of the PinMapArgumentException thrown,
 * not just the type.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace NationalInstruments.PinMapFramework.Tests
{
    public class ContextDataAndRFTests
    {
        /// <summary>
        /// Answers two spec symbols from a fixed table and throws KeyNotFoundException for any
        /// other, so a test sees exactly which symbols the context passes on.
        /// </summary>
        private sealed class TableSpecs : SpecsAccessorBase
        {
            public override double GetSpecsValue(string namespacedSymbol) => namespacedSymbol switch
            {
                "Site.Vdd" => 1.8,
                "System.Temperature" => 25.0,
                _ => throw new KeyNotFoundException(namespacedSymbol),
            };
        }

        /// <summary>
        /// Applies the replacements to the TwoSites.pinmap text in the order given and writes the
        /// result to a new randomly named temp file. Each old text must occur, checked with
        /// Assert.Contains, so a change to TwoSites.pinmap fails here instead of leaving the map
        /// silently unedited. Replace swaps every occurrence, not only the first, so each old text
        /// should be unique in the file.
        /// </summary>
        private static string WriteEditedTwoSites(params (string OldText, string NewText)[] edits)
        {
            string text = File.ReadAllText(TestPinMaps.TwoSitesPath);
            foreach (var (oldText, newText) in edits)
            {
                Assert.Contains(oldText, text);
                text = text.Replace(oldText, newText);
            }

            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pinmap");
            File.WriteAllText(path, text);
            return path;
        }

        // Job 6: site and global data.

        [Fact]
        public void SiteAndGlobalData_SetOnTwoSiteContext_ReadBackHereAndPerSite()
        {
            IPinMapContext context = TestPinMaps.Create();

            // One value per site in site order: site 0 gets 1.5 and site 1 gets 2.5.
            context.SetSiteData("Gain", new[] { 1.5, 2.5 });
            context.SetGlobalData("Lot", "L42");

            Assert.True(context.SiteDataExists("Gain"));
            Assert.Equal(new[] { 1.5, 2.5 }, context.GetSiteData<double>("Gain"));
            Assert.True(context.GlobalDataExists("Lot"));
            Assert.Equal("L42", context.GetGlobalData<string>("Lot"));
            IPinMapContext[] siteContexts = context.GetSitePinMapContexts();
            // A site context sees only its own element of site data but the same global value.
            Assert.Equal(new[] { 2.5 }, siteContexts[1].GetSiteData<double>("Gain"));
            // The untyped overload returns the stored object, which equals the string set above.
            Assert.Equal("L42", siteContexts[1].GetGlobalData("Lot"));
        }

        [Fact]
        public void SiteData_WrittenThroughPerSiteContexts_IsSeenByTheTwoSiteContextOnlyWhenEverySiteHasIt()
        {
            IPinMapContext context = TestPinMaps.Create();
            IPinMapContext[] siteContexts = context.GetSitePinMapContexts();

            // Written through site 1 alone, so the two-site context cannot assemble a full array
            // and both the read and the existence check throw rather than return false.
            siteContexts[1].SetSiteData("Code", new[] { 7 });

            Assert.Throws<PinMapArgumentException>(() => context.GetSiteData<int>("Code"));
            Assert.Throws<PinMapArgumentException>(() => context.SiteDataExists("Code"));
            siteContexts[0].SetSiteData("Code", new[] { 3 });
            // Once site 0 has a value too, the two-site read gathers them in site order: 3, then
            // 7.
            Assert.Equal(new[] { 3, 7 }, context.GetSiteData<int>("Code"));
        }

        [Fact]
        public void SiteAndGlobalData_UnknownIdWrongSizeOrType_ThrowPinMapArgumentException()
        {
            IPinMapContext context = TestPinMaps.Create();
            // Site and global data share the id Count without clashing; each typed read below
            // fails only because int is stored and double is asked for.
            context.SetSiteData("Count", new[] { 1, 2 });
            context.SetGlobalData("Count", 5);

            // A missing id gives false from the Exists calls but throws from the Get calls, naming
            // dataId.
            Assert.False(context.SiteDataExists("Missing"));
            Assert.False(context.GlobalDataExists("Missing"));
            Assert.Equal("dataId", Assert.Throws<PinMapArgumentException>(() => context.GetSiteData("Missing")).ParameterName);
            Assert.Equal("dataId", Assert.Throws<PinMapArgumentException>(() => context.GetGlobalData("Missing")).ParameterName);
            // Three values for two sites are rejected, naming the data argument.
            Assert.Equal("data", Assert.Throws<PinMapArgumentException>(() => context.SetSiteData("Count", new[] { 1, 2, 3 })).ParameterName);
            Assert.Equal("T", Assert.Throws<PinMapArgumentException>(() => context.GetSiteData<double>("Count")).ParameterName);
            Assert.Equal("T", Assert.Throws<PinMapArgumentException>(() => context.GetGlobalData<double>("Count")).ParameterName);
        }

        [Fact]
        public void SiteAndGlobalData_SetToNullOrEmpty_IsRemoved()
        {
            IPinMapContext context = TestPinMaps.Create();
            context.SetSiteData("Gain", new[] { 1.0, 2.0 });
            context.SetGlobalData("Lot", "L42");

            // An empty array and null both remove the entry instead of storing an empty value.
            context.SetSiteData("Gain", new double[0]);
            context.SetGlobalData("Lot", null);

            Assert.False(context.SiteDataExists("Gain"));
            Assert.False(context.GlobalDataExists("Lot"));
        }

        // Job 8: reshape data.

        [Fact]
        public void PerInstrumentToPerSiteData_DigitalPins_GivesOneRowPerSite()
        {
            IPinMapContext context = TestPinMaps.Create();
            context.SetNIDigitalPatternSession("Digital1", 5);
            string[] pins = { "IO0", "IO1" };

            // The input holds the instrument's values as its pins and sites are mapped; with this
            // map 10 and 11 land on site 0 and 12 and 13 on site 1, giving rows per site and
            // columns per pin.
            double[,] perSite2D = context.PerInstrumentToPerSiteData2D("niDigitalPattern", new[] { 10.0, 11.0, 12.0, 13.0 }, pins);
            double[][] perSiteJagged = context.PerInstrumentToPerSiteData("niDigitalPattern", new[] { new[] { 10.0, 11.0, 12.0, 13.0 } }, pins);
            // Takes a single pin's column: IO1 gives 11 for site 0 and 13 for site 1.
            double[] io1 = context.ExtractPinData("niDigitalPattern", new[] { 10.0, 11.0, 12.0, 13.0 }, pins, "IO1");

            Assert.Equal(new[,] { { 10.0, 11.0 }, { 12.0, 13.0 } }, perSite2D);
            Assert.Equal(new[] { new[] { 10.0, 11.0 }, new[] { 12.0, 13.0 } }, perSiteJagged);
            Assert.Equal(new[] { 11.0, 13.0 }, io1);
        }

        [Fact]
        public void PerInstrumentToPerSiteData_OneDimensionalDataOverTwoInstruments_ReadsEachInstrumentsPart()
        {
            // Moves IO0 and IO1 of site 1 onto a second two-channel instrument, Digital2, so the
            // four values split two per instrument.
            string path = WriteEditedTwoSites(
                ("<NIDigitalPatternInstrument name=\"Digital1\" numberOfChannels=\"8\" />",
                 "<NIDigitalPatternInstrument name=\"Digital1\" numberOfChannels=\"8\" /><NIDigitalPatternInstrument name=\"Digital2\" numberOfChannels=\"2\" />"),
                ("pin=\"IO0\" siteNumber=\"1\" instrument=\"Digital1\" channel=\"2\"", "pin=\"IO0\" siteNumber=\"1\" instrument=\"Digital2\" channel=\"0\""),
                ("pin=\"IO1\" siteNumber=\"1\" instrument=\"Digital1\" channel=\"3\"", "pin=\"IO1\" siteNumber=\"1\" instrument=\"Digital2\" channel=\"1\""));
            IPinMapContext context = TestPinMaps.Create(path);
            context.SetNIDigitalPatternSession("Digital1", 5);
            context.SetNIDigitalPatternSession("Digital2", 6);

            // The flat input is split across the two instruments, yet it yields the same per-site
            // table as the single-instrument case.
            double[,] perSite = context.PerInstrumentToPerSiteData2D("niDigitalPattern", new[] { 10.0, 11.0, 12.0, 13.0 }, new[] { "IO0", "IO1" });

            Assert.Equal(new[,] { { 10.0, 11.0 }, { 12.0, 13.0 } }, perSite);
        }

        [Fact]
        public void Waveforms_PerSiteToPerInstrumentAndBack_KeepEachSitesWaveform()
        {
            IPinMapContext context = TestPinMaps.Create();
            context.SetNIDigitalPatternSession("Digital1", 1);
            var pins = new[] { "IO0", "IO1" };
            // Each row is one site's three-sample waveform; the per-instrument result puts site
            // 1's row at [0, 1, *] of the only instrument.
            var perSite = new uint[,] { { 1, 2, 3 }, { 4, 5, 6 } };

            uint[,,] perInstrument = context.PerSiteToPerInstrumentWaveforms(pins, perSite);
            uint[][][] perInstrumentJagged = context.PerSiteToPerInstrumentWaveforms(pins, new[] { new uint[] { 1, 2, 3 }, new uint[] { 4, 5, 6 } });

            Assert.Equal(new uint[] { 4, 5, 6 }, new[] { perInstrument[0, 1, 0], perInstrument[0, 1, 1], perInstrument[0, 1, 2] });
            // Converting back restores the per-site array exactly, and the jagged forms round-trip
            // the same way.
            Assert.Equal(perSite, context.PerInstrumentToPerSiteWaveforms(pins, perInstrument));
            Assert.Equal(new[] { new uint[] { 1, 2, 3 }, new uint[] { 4, 5, 6 } }, context.PerInstrumentToPerSiteWaveforms(pins, perInstrumentJagged));

            // This time only IO0 of site 1 moves to Digital2, so site 1's waveform is spread over
            // both instruments.
            string path = WriteEditedTwoSites(
                ("<NIDigitalPatternInstrument name=\"Digital1\" numberOfChannels=\"8\" />",
                 "<NIDigitalPatternInstrument name=\"Digital1\" numberOfChannels=\"8\" /><NIDigitalPatternInstrument name=\"Digital2\" numberOfChannels=\"2\" />"),
                ("pin=\"IO0\" siteNumber=\"1\" instrument=\"Digital1\" channel=\"2\"", "pin=\"IO0\" siteNumber=\"1\" instrument=\"Digital2\" channel=\"0\""));
            IPinMapContext splitContext = TestPinMaps.Create(path);
            splitContext.SetNIDigitalPatternSession("Digital1", 5);
            splitContext.SetNIDigitalPatternSession("Digital2", 6);
            // Site 1's part is 4 from Digital1 and 8 from Digital2, with zeros in the samples the
            // other instrument provides; the result for site 1 is 4, 8.
            var splitSiteWaveforms = new[] { new[] { new uint[] { 1, 2 }, new uint[] { 4, 0 } }, new[] { new uint[] { 0, 8 } } };

            Assert.Equal(new[] { new uint[] { 1, 2 }, new uint[] { 4, 8 } }, splitContext.PerInstrumentToPerSiteWaveforms(pins, splitSiteWaveforms));
            // The per-instrument input is left unchanged after the conversion.
            Assert.Equal(new uint[] { 4, 0 }, splitSiteWaveforms[0][1]);
        }

        [Fact]
        public void PerInstrumentToPerSiteData_WrongSizeOrPinOutsideTheList_ThrowsPinMapArgumentException()
        {
            IPinMapContext context = TestPinMaps.Create();
            context.SetNIDigitalPatternSession("Digital1", 5);
            string[] pins = { "IO0", "IO1" };

            // Three values cannot be divided among two pins on two sites, so the flat, 2D and
            // jagged inputs are all rejected, naming measurements.
            Assert.Equal("measurements", Assert.Throws<PinMapArgumentException>(() => context.PerInstrumentToPerSiteData2D("niDigitalPattern", new[] { 1.0, 2.0, 3.0 }, pins)).ParameterName);
            Assert.Equal("measurements", Assert.Throws<PinMapArgumentException>(() => context.PerInstrumentToPerSiteData("niDigitalPattern", new[,] { { 1.0, 2.0, 3.0 } }, pins)).ParameterName);
            Assert.Equal("measurements", Assert.Throws<PinMapArgumentException>(() => context.PerInstrumentToPerSiteData("niDigitalPattern", new[] { new[] { 1.0, 2.0, 3.0 } }, pins)).ParameterName);
            // Asking for a pin that is not in the pin list names the pin argument.
            Assert.Equal("pin", Assert.Throws<PinMapArgumentException>(() => context.ExtractPinData("niDigitalPattern", new[] { 1.0, 2.0 }, new[] { "IO0" }, "IO1")).ParameterName);
        }

        [Fact]
        public void CreateMultisiteDataForDAQmxAnalogOutput_PinOnBothSites_FillsEachChannelOfTheTask()
        {
            IPinMapContext context = TestPinMaps.Create();
            // Any object is accepted here as the task for DAQTask1.
            context.SetNIDAQmxTask("DAQTask1", new object());

            // AIn is on both sites of one task, so each of its two channels gets the full sample
            // array; the last argument is the value left in channels no pin fills, as the two-task
            // test below shows with its zeros.
            double[,] singleTask = context.CreateMultisiteDataForDAQmxAnalogOutputSingleTask(new[] { 0.5, 1.5 }, "AIn", 0.0);
            double[][,] multipleTask = context.CreateMultisiteDataForDAQmxAnalogOutputMultipleTask(new[] { 0.5, 1.5 }, "AIn", 0.0);
#pragma warning disable CS0618
            double[][] analogOutput = context.CreateMultisiteDataForAnalogOutputSingleTask(new[] { new[] { 0.5, 1.5 } }, new[] { "AIn" }, 0.0);
            // The legacy form flattens channel by channel, giving 0.5, 1.5 twice, and reports the
            // channel count of 2 through the out parameter.
            object[] legacy = context.CreateMultisiteDataForAnalogOutput(new object[] { 0.5, 1.5 }, "AIn", 0.0, out int numberOfChannelsInTask);
#pragma warning restore CS0618

            Assert.Equal(new[,] { { 0.5, 1.5 }, { 0.5, 1.5 } }, singleTask);
            Assert.Equal(singleTask, Assert.Single(multipleTask));
            Assert.Equal(new[] { new[] { 0.5, 1.5 }, new[] { 0.5, 1.5 } }, analogOutput);
            Assert.Equal(2, numberOfChannelsInTask);
            Assert.Equal(new object[] { 0.5, 1.5, 0.5, 1.5 }, legacy);
        }

        [Fact]
        public void CreateMultisiteDataForDAQmxAnalogOutput_SizesThatDisagree_Throw()
        {
            IPinMapContext context = TestPinMaps.Create();
            context.SetNIDAQmxTask("DAQTask1", new object());

            // Two pins but samples for only one.
            Assert.Equal("samplesPerPin", Assert.Throws<PinMapArgumentException>(() => context.CreateMultisiteDataForDAQmxAnalogOutputSingleTask(new[] { new[] { 0.5 } }, new[] { "AIn", "VDD" }, 0.0)).ParameterName);
            // One site's samples given where two sites are needed.
            Assert.Equal("samplesPerSitePerPin", Assert.Throws<PinMapArgumentException>(() => context.CreatePerSiteMultisiteDataForDAQmxAnalogOutputSingleTask(new[] { new[] { 0.5 } }, "AIn", 0.0)).ParameterName);
#pragma warning disable CS0618
            // The older call throws the base PinMapException for two sample rows against one pin.
            Assert.Throws<PinMapException>(() => context.CreateMultisiteDataForAnalogOutputSingleTask(new[] { new[] { 0.5 }, new[] { 1.5 } }, new[] { "AIn" }, 0.0));
#pragma warning restore CS0618
        }

        [Fact]
        public void CreatePerSiteMultisiteDataForDAQmxAnalogOutput_TwoSitesTwoPins_EachChannelGetsItsSiteAndPinRow()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pinmap");
            // Sites 1 and 3, pins AOP and AOQ, two tasks: TaskA's ao0, ao1 and ao2 carry AOP on
            // site 1, AOQ on site 3 and AOQ on site 1, while TaskB's ao1 carries AOP on site 3 and
            // its ao0 has no pin.
            File.WriteAllText(path, """
                <?xml version="1.0" encoding="utf-8"?>
                <PinMap schemaVersion="1.7" xmlns="http://www.ni.com/TestStand/SemiconductorModule/PinMap.xsd">
                  <Instruments>
                    <NIDAQmxTask name="TaskA" taskType="AO" channelList="Dev1/ao0:2" />
                    <NIDAQmxTask name="TaskB" taskType="AO" channelList="Dev2/ao0:1" />
                  </Instruments>
                  <Pins><DUTPin name="AOP" /><DUTPin name="AOQ" /></Pins>
                  <Sites><Site siteNumber="1" /><Site siteNumber="3" /></Sites>
                  <Connections>
                    <Connection pin="AOP" siteNumber="1" instrument="TaskA" channel="Dev1/ao0" />
                    <Connection pin="AOQ" siteNumber="3" instrument="TaskA" channel="Dev1/ao1" />
                    <Connection pin="AOQ" siteNumber="1" instrument="TaskA" channel="Dev1/ao2" />
                    <Connection pin="AOP" siteNumber="3" instrument="TaskB" channel="Dev2/ao1" />
                  </Connections>
                </PinMap>
                """);
            IPinMapContext context = TestPinMaps.Create(path, siteNumbers: new[] { 1, 3 });
            context.SetNIDAQmxTask("TaskA", new object());
            context.SetNIDAQmxTask("TaskB", new object());

            // Input is indexed by site, then pin, then sample: site 1 gives AOP 11 and AOQ 12,
            // site 3 gives AOP 31 and AOQ 32. Each task gets one row per channel in channel order,
            // so TaskA reads 11, 32, 12 and TaskB reads the 0.0 fill, then 31.
            double[][,] perPin = context.CreatePerSiteMultisiteDataForDAQmxAnalogOutputMultipleTask(
                new[] { new[] { new[] { 11.0 }, new[] { 12.0 } }, new[] { new[] { 31.0 }, new[] { 32.0 } } }, new[] { "AOP", "AOQ" }, 0.0);
            // With one pin the input is indexed by site, then sample: 21 goes to TaskA ao0, 23 to
            // TaskB ao1, and every other channel gets the 0.0 fill.
            double[][,] onePin = context.CreatePerSiteMultisiteDataForDAQmxAnalogOutputMultipleTask(new[] { new[] { 21.0 }, new[] { 23.0 } }, "AOP", 0.0);

            Assert.Equal(new[] { new[,] { { 11.0 }, { 32.0 }, { 12.0 } }, new[,] { { 0.0 }, { 31.0 } } }, perPin);
            Assert.Equal(new[] { new[,] { { 21.0 }, { 0.0 }, { 0.0 } }, new[,] { { 0.0 }, { 23.0 } } }, onePin);
        }

        // Job 9: specs.

        [Fact]
        public void GetSpecValues_ThroughTheCallersSpecsAccessor_ReturnsItsValuesInOrder()
        {
            IPinMapContext context = TestPinMaps.Create(specs: new TableSpecs());

            Assert.Equal(1.8, context.GetSpecValue("Site.Vdd"));
            Assert.Equal(new[] { 25.0, 1.8 }, context.GetSpecValues("System.Temperature", "Site.Vdd"));
            // A site context answers through the same specs accessor as the two-site context.
            Assert.Equal(1.8, context.GetSitePinMapContexts()[1].GetSpecValue("Site.Vdd"));
        }

        [Fact]
        public void GetSpecValue_NoSpecsAccessorGiven_ThrowsNotSupported()
        {
            IPinMapContext context = TestPinMaps.Create();

            // Without a specs accessor in the creation arguments, lookups fail with
            // NotSupportedException rather than a pin map exception.
            Assert.Throws<NotSupportedException>(() => context.GetSpecValue("Site.Vdd"));
        }

        // Job 11: RF de-embedding data.

        /// <summary>Copies RF.pinmap into a folder of its own beside a de-embedding file rx0.s2p.</summary>
        private static IPinMapContext CreateRFContext(out string folder)
        {
            // Each call gets a folder of its own, so the relative rx0.s2p sits beside the copied
            // pin map.
            folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string path = Path.Combine(folder, "RF.pinmap");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "PinMaps", "RF.pinmap"), path);
            // Only the file's existence matters here; its content is never read by the test.
            File.WriteAllText(Path.Combine(folder, "rx0.s2p"), string.Empty);
            return TestPinMaps.Create(path);
        }

        [Fact]
        public void DeembeddingData_RFSARFSGAndRFmxPins_ComeFromTheConnectionsInTheDriversOrientation()
        {
            IPinMapContext context = CreateRFContext(out string folder);

            context.GetNIRFSADeembeddingData("RxIn", out string[] rfsaPaths, out int[] rfsaOrientations);
            context.GetNIRFmxDeembeddingData("RxIn", out string[] _, out int[] rfmxOrientations);
            context.GetNIRFSGDeembeddingData("TxOut", out string[] rfsgPaths, out int[] rfsgOrientations);
            context.GetSitePinMapContexts()[1].GetNIRFSGDeembeddingData("TxOut", out string site1Path, out int site1Orientation);

            // rx0.s2p exists and comes back as a full path in the pin map's folder, while rx1.s2p,
            // which is not created, comes back as written.
            Assert.Equal(new[] { Path.Combine(folder, "rx0.s2p"), "rx1.s2p" }, rfsaPaths);
            Assert.Equal(new[] { 3800, 3801 }, rfsaOrientations);
            // The RFmx call reports the same two connections of RxIn, but with orientations 0 and
            // 1 instead of the RFSA values.
            Assert.Equal(new[] { 0, 1 }, rfmxOrientations);
            Assert.Equal(new[] { "tx0.s2p", "tx1.s2p" }, rfsgPaths);
            Assert.Equal(new[] { 24000, 24001 }, rfsgOrientations);
            // The single-value overload works on the site 1 context because it covers one site.
            Assert.Equal(("tx1.s2p", 24001), (site1Path, site1Orientation));
        }

        [Fact]
        public void DeembeddingData_SingleValueOverloadOnTwoSites_ThrowsPinMapException()
        {
            IPinMapContext context = CreateRFContext(out _);

            // On two sites there are two values, so the single-value overload throws.
            Assert.Throws<PinMapException>(() => context.GetNIRFSADeembeddingData("RxIn", out string _, out int _));
        }

        [Fact]
        public void RFPMDeembeddingData_DutAndSystemPins_GiveSessionPortFileAndOrientation()
        {
            IPinMapContext context = CreateRFContext(out _);
            // One session, 9, set on RFPM1, appears for every pin that instrument serves.
            context.SetNIRFPMSession("RFPM1", 9);

            // DUT pin arrays are indexed by site, then pin; the system-pin call gives one entry
            // per system pin, here only RefPort.
            context.GetNIRFPMDeembeddingDataForDutPins(out ulong[,] sessions, out string[,] ports, out string[,] paths, out int[,] orientations);
            context.GetNIRFPMDeembeddingDataForSystemPins(out ulong[] systemSessions, out string[] systemPorts, out string[] systemPaths, out int[] systemOrientations);
            context.GetNIRFPMSession("RefPort", out ulong refSession, out string refPort, out string refPath, out int refOrientation);
            context.GetNIRFPMSessions("Ant", out IPinMapContext[] antContexts, out ulong[] antSessions, out string[] antPorts, out string[] antPaths, out int[] antOrientations);

            Assert.Equal(new ulong[,] { { 9 }, { 9 } }, sessions);
            Assert.Equal(new[,] { { "port1" }, { "port2" } }, ports);
            Assert.Equal(new[,] { { "ant0.s2p" }, { "ant1.s2p" } }, paths);
            Assert.Equal(new[,] { { 2 }, { 1 } }, orientations);
            Assert.Equal(new object[] { 9ul, "port3", "ref.s2p", 2 }, new object[] { systemSessions.Single(), systemPorts.Single(), systemPaths.Single(), systemOrientations.Single() });
            Assert.Equal((9ul, "port3", "ref.s2p", 2), (refSession, refPort, refPath, refOrientation));
            // One single-site context per site, each beside that site's port, file and
            // orientation.
            Assert.Equal(new[] { new[] { 0 }, new[] { 1 } }, antContexts.Select(siteContext => siteContext.SiteNumbers));
            Assert.Equal(new[] { "port1", "port2" }, antPorts);
            Assert.Equal(new[] { "ant0.s2p", "ant1.s2p" }, antPaths);
            Assert.Equal(new[] { 2, 1 }, antOrientations);
            Assert.Equal(9ul, antSessions.Distinct().Single());
        }

        [Fact]
        public void RFPMDeembeddingData_NoSessionSet_ThrowsPinMapExceptionNamingTheInstrument()
        {
            IPinMapContext context = CreateRFContext(out _);

            // Without a session on RFPM1, both the jagged DUT-pin overload and the system-pin call
            // throw with the instrument's name in the message.
            Assert.Contains("RFPM1", Assert.Throws<PinMapException>(() => context.GetNIRFPMDeembeddingDataForDutPins(out ulong[][] _, out string[][] _, out string[][] _, out int[][] _)).Message);
            Assert.Contains("RFPM1", Assert.Throws<PinMapException>(() => context.GetNIRFPMDeembeddingDataForSystemPins(out ulong[] _, out string[] _, out string[] _, out int[] _)).Message);
        }

        // Job 13: digital pattern project file paths.

        [Fact]
        public void DigitalPatternProjectFilePaths_FromTheCreationArguments_AreListedByKind()
        {
            string folder = Path.GetDirectoryName(TestPinMaps.TwoSitesPath);
            string specifications = Path.Combine(folder, "a.specs");
            string levels = Path.Combine(folder, "a.digilevels");
            string timing = Path.Combine(folder, "a.digitiming");
            string pattern = Path.Combine(folder, "a.digipat");
            string waveform = Path.Combine(folder, "a.tdms");
            // Full paths are passed as given; no source waveform paths are passed, and that list
            // comes back empty.
            IPinMapContext context = PinMapContext.CreatePinMapContext(new PinMapContextCreationArguments
            {
                SiteNumbers = new[] { 0, 1 },
                DigitalPatternProjectFiles = new DigitalPatternProjectFilesWithFullPathsProvided(
                    TestPinMaps.TwoSitesPath, new[] { specifications }, new[] { levels }, new[] { timing }, new[] { pattern }, captureWaveformFilePaths: new[] { waveform }),
            });

            Assert.Equal(new[] { specifications }, context.GetDigitalPatternProjectSpecificationsFilePaths());
            Assert.Equal(new[] { levels }, context.GetDigitalPatternProjectLevelsFilePaths());
            Assert.Equal(new[] { timing }, context.GetDigitalPatternProjectTimingFilePaths());
            Assert.Equal(new[] { pattern }, context.GetDigitalPatternProjectPatternFilePaths());
            Assert.Empty(context.GetDigitalPatternProjectSourceWaveformFilePaths());
            Assert.Equal(new[] { waveform }, context.GetDigitalPatternProjectCaptureWaveformFilePaths());
            // Site contexts carry the same pattern paths through a property.
            Assert.Equal(new[] { pattern }, context.GetSitePinMapContexts()[0].DigitalPatternProjectPatternFilePaths);

            string workingFolder = Directory.GetCurrentDirectory();
            // A bare pin map file name is resolved against the current directory, so the test
            // switches to the pin map's folder and restores the previous one in finally, even when
            // an assertion fails.
            Directory.SetCurrentDirectory(folder);
            try
            {
                IPinMapContext bareName = TestPinMaps.Create("TwoSites.pinmap");
                bareName.GetPinNames("", "", out string[] dutPinNames, out _);
                Assert.Contains("VDD", dutPinNames);
            }
            finally
            {
                Directory.SetCurrentDirectory(workingFolder);
            }
        }

        // Job 14: the Report* calls.

        [Fact]
        public void ReportCalls_EachThrowsItsPinMapExceptionWithItsMessage()
        {
            IPinMapContext context = TestPinMaps.Create();

            // Each Report* call throws instead of returning; the checks cover exception type,
            // ParameterName and message text.
            var general = Assert.Throws<PinMapException>(() => context.ReportError(PinMapErrorCode.GeneralError, "Disk full"));
            Assert.Contains("Disk full", general.Message);
            var historyRam = Assert.Throws<PinMapException>(() => context.ReportError(PinMapErrorCode.HistoryRamPinNamesArrayInconsistent));
            // With no message given, the error code's resource text is the whole message.
            Assert.Equal(Properties.ErrorMessages.HistoryRamPinNamesArrayInconsistent, historyRam.Message);
            var invalidArray = Assert.Throws<PinMapArgumentException>(() => context.ReportInvalidArray("levels", "double"));
            Assert.Equal(("levels", true, true), (invalidArray.ParameterName, invalidArray.Message.Contains("levels"), invalidArray.Message.Contains("double")));
            var lengths = Assert.Throws<PinMapArgumentException>(() => context.ReportIncompatibleArrayLengths("pins", "values"));
            Assert.Equal(("pins", true), (lengths.ParameterName, lengths.Message.Contains("values")));
            Assert.Equal("timeout", Assert.Throws<PinMapArgumentException>(() => context.ReportInvalidTimeToWait("timeout")).ParameterName);
            Assert.Contains("niFoo", Assert.Throws<PinMapException>(() => context.ReportMissingDriver("niFoo")).Message);
            var capability = Assert.Throws<PinMapArgumentException>(() => context.ReportUnsupportedCapability("PPMU"));
            Assert.Equal(("capability", true), (capability.ParameterName, capability.Message.Contains("PPMU")));
        }
    }
}
