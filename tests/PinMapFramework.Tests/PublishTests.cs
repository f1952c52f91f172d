/*
 * Checks that publishing through a pin map context reaches either the default publisher, which
 * prints lines to standard output, or a publisher passed in by the caller. The default-publisher
 * tests capture Console.Out through PrintedLines and compare the printed lines with expected text.
 * The caller's-publisher tests record each call in RecordingPublisher and check the order of
 * calls, the mapping of array entries to sites and pins, and reads of published and input data.
 * They also check that arrays of the wrong size throw before anything is published. Every context
 * comes from TestPinMaps.Create, which uses sites 0 and 1 of the two-site pin map unless other
 * sites are given.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace NationalInstruments.PinMapFramework.Tests
{
    /// <summary>The default publisher prints to standard output, so these tests swap Console.Out and run alone.</summary>
    [CollectionDefinition("Console", DisableParallelization = true)]
    public class ConsoleCollection
    {
    }

    /// <summary>
    /// Joining the "Console" collection, whose definition disables parallelization, keeps other
    /// tests from writing to the swapped Console.Out at the same time.
    /// </summary>
    [Collection("Console")]
    public class DefaultPublisherTests
    {
        /// <summary>
        /// Used both as the pins being published and as the history RAM pin names.
        /// </summary>
        private static readonly string[] DigitalPins = { "IO0", "IO1" };

        /// <summary>Runs the calls with Console.Out captured and returns the lines they printed.</summary>
        private static string[] PrintedLines(Action calls)
        {
            // Restoring the saved writer in finally means a call that throws cannot leave later
            // tests writing into this StringWriter.
            TextWriter original = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                calls();
            }
            finally
            {
                Console.SetOut(original);
            }
            // RemoveEmptyEntries drops the empty entry after the final newline, so "a\nb\n" on a
            // platform using "\n" gives ["a", "b"], and no output gives an empty array.
            return writer.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }

        private static IPinMapContext CreateWithDigitalSession()
        {
            IPinMapContext context = TestPinMaps.Create();
            // The pattern-result and history RAM tests run with this session handle set for the
            // Digital1 resource.
            context.SetNIDigitalPatternSession("Digital1", 1);
            return context;
        }

        [Fact]
        public void Publish_PerPinValuesOnTwoSites_PrintsOneLinePerSiteAndPin()
        {
            IPinMapContext context = TestPinMaps.Create();

            // With the default publisher the flat array is read site by site: entry = site * 2 +
            // pin, so 30 is site 1, pin 0 (VDD).
            string[] lines = PrintedLines(() => context.Publish(new[] { "VDD", "VCC" }, "Current", new double[] { 10, 20, 30, 40 }));

            Assert.Equal(
                new[]
                {
                    "Site 0, Pin VDD, Id Current: 10",
                    "Site 0, Pin VCC, Id Current: 20",
                    "Site 1, Pin VDD, Id Current: 30",
                    "Site 1, Pin VCC, Id Current: 40",
                },
                lines);
        }

        [Fact]
        public void PublishPerSite_ArrayOnTwoSitesAndValueOnOneSite_PrintsOneLinePerSite()
        {
            IPinMapContext context = TestPinMaps.Create();

            string[] lines = PrintedLines(() =>
            {
                context.PublishPerSite("VDD", "Voltage", new double[] { 1, 2 });
                // A publish with only an id and no pin prints an empty name between "Pin" and ",
                // Id".
                context.Publish("Bin", new[] { "pass", "fail" });
                // Narrowing the context to site 1 lets a single value stand for that site's only
                // entry, so one line prints for site 1 alone.
                context.GetPinMapContextWithSites(new[] { 1 }).PublishPerSite("VCC", "Flag", true);
            });

            Assert.Equal(
                new[]
                {
                    "Site 0, Pin VDD, Id Voltage: 1",
                    "Site 1, Pin VDD, Id Voltage: 2",
                    "Site 0, Pin , Id Bin: pass",
                    "Site 1, Pin , Id Bin: fail",
                    "Site 1, Pin VCC, Id Flag: True",
                },
                lines);
        }

        [Fact]
        public void PublishToTestStandVariablePerSite_ArrayOnTwoSitesAndValueOnOneSite_PrintsOneLinePerSite()
        {
            IPinMapContext context = TestPinMaps.Create();

            string[] lines = PrintedLines(() =>
            {
                context.PublishToTestStandVariablePerSite("Locals.Limit", new double[] { 5, 6 });
                // Site 0 alone receives the single string, giving one line for site 0.
                context.GetPinMapContextWithSites(new[] { 0 }).PublishToTestStandVariablePerSite("Locals.Name", "dut");
            });

            Assert.Equal(
                new[]
                {
                    "Site 0, Variable Locals.Limit: 5",
                    "Site 1, Variable Locals.Limit: 6",
                    "Site 0, Variable Locals.Name: dut",
                },
                lines);
        }

        [Fact]
        public void PublishPatternResults_OnTheDigitalPins_PrintsOneResultPerSite()
        {
            IPinMapContext context = CreateWithDigitalSession();

            // There are two pins but one result per site, and each result prints with an empty pin
            // name.
            string[] lines = PrintedLines(() => context.PublishPatternResults(DigitalPins, "Burst", new[] { true, false }));

            Assert.Equal(new[] { "Site 0, Pin , Id Burst: True", "Site 1, Pin , Id Burst: False" }, lines);
        }

        [Fact]
        public void PublishHistoryRamCycleInformation_AfterItsPinNames_PrintsTheNamesPerSiteAndTheCycleOnItsSite()
        {
            IPinMapContext context = CreateWithDigitalSession();

            string[] lines = PrintedLines(() =>
            {
                // The pin names are published once per site, while the cycle below uses session
                // index 0 and site index 1 and so prints only for site 1.
                context.PublishPinNamesForHistoryRamCycleInformation(DigitalPins, "HRAM", DigitalPins);
                // Each 2D array has one row and one column per pin name.
                context.PublishHistoryRamCycleInformation(
                    DigitalPins, "HRAM", 0, 1, "Pattern1", "TimeSet1", 12, 34,
                    new[,] { { NIDigitalPinState.H, NIDigitalPinState.L } },
                    new[,] { { NIDigitalPinState.H, NIDigitalPinState.H } },
                    new[,] { { true, false } });
            });

            // Pin states print by enum name and pass/fail values as True/False, in pin order.
            Assert.Equal(
                new[]
                {
                    "Site 0, Id HRAM: HistoryRamPinNames [IO0, IO1]",
                    "Site 1, Id HRAM: HistoryRamPinNames [IO0, IO1]",
                    "Site 1, Id HRAM: Pattern Pattern1, TimeSet TimeSet1, Vector 12, Cycle 34, ExpectedPinStates [H, L], ActualPinStates [H, H], PerPinPassFail [True, False]",
                },
                lines);
        }
    }

    /// <summary>
    /// These tests read what RecordingPublisher stored instead of console output.
    /// </summary>
    public class CallersPublisherTests
    {
        /// <summary>A caller's publisher: keeps what is published and answers input data made from its arguments.</summary>
        private sealed class RecordingPublisher : MeasurementPublisherBase
        {
            /// <summary>
            /// Calls are kept in arrival order because the tests compare whole sequences.
            /// </summary>
            public List<string> Published { get; } = new List<string>();

            /// <summary>
            /// Only doubles are stored, keyed by site, pin and id, and a later publish under the
            /// same key overwrites the earlier one. Reading a key never published as a double
            /// throws KeyNotFoundException from the dictionary indexer.
            /// </summary>
            private readonly Dictionary<MeasurementIdentifier, double> mValues = new Dictionary<MeasurementIdentifier, double>();

            public override void PublishDouble(int siteNumber, string pinName, string publishedDataId, double measurement)
            {
                // An empty pin name leaves two spaces, as in "0  Burst True".
                Published.Add($"{siteNumber} {pinName} {publishedDataId} {measurement}");
                mValues[new MeasurementIdentifier(siteNumber, pinName, publishedDataId)] = measurement;
            }

            public override void PublishBool(int siteNumber, string pinName, string publishedDataId, bool measurement)
            {
                Published.Add($"{siteNumber} {pinName} {publishedDataId} {measurement}");
            }

            public override double GetPublishedDataAsDouble(int siteNumber, string pinName, string publishedDataId)
            {
                return mValues[new MeasurementIdentifier(siteNumber, pinName, publishedDataId)];
            }

            /// <summary>
            /// Input data is made from the site so the tests can tell sites apart: site 0 gives 0.5
            /// and site 1 gives 1.5.
            /// </summary>
            public override double GetInputDataDouble(int siteNumberParam, string pinName, string inputDataId) => siteNumberParam + 0.5;

            /// <summary>
            /// Only site 1 answers true.
            /// </summary>
            public override bool GetInputDataBoolean(int siteNumberParam, string pinName, string inputDataId) => siteNumberParam == 1;

            /// <summary>
            /// The string echoes its arguments, for example "0 VCC Name".
            /// </summary>
            public override string GetInputDataString(int siteNumberParam, string pinName, string inputDataId) => $"{siteNumberParam} {pinName} {inputDataId}";
        }

        private static readonly string[] PowerAndDigitalPins = { "VDD", "IO0" };

        /// <summary>VDD and IO0 lie in two channel groups (DCPower1, Digital1); each group holds the pin of sites 0 and 1.</summary>
        public static TheoryData<string, Action<IPinMapContext>> PerPinShapes => new TheoryData<string, Action<IPinMapContext>>
        {
            { "flat", context => context.Publish(PowerAndDigitalPins, "Current", new double[] { 10, 20, 30, 40 }) },
            { "2D", context => context.Publish(PowerAndDigitalPins, "Current", new double[,] { { 10, 20 }, { 30, 40 } }) },
            { "jagged", context => context.Publish(PowerAndDigitalPins, "Current", new[] { new double[] { 10, 20 }, new double[] { 30, 40 } }) },
        };

        /// <summary>
        /// All three layouts must produce the same calls. Entries go channel group by channel
        /// group, and each group lists its sites in order. Flat {10,20,30,40} gives 10 for site 0
        /// VDD, 20 for site 1 VDD and 30 for site 0 IO0. In 2D, a row is a group and a column is a
        /// site, and in jagged, the outer index is the group.
        /// </summary>
        [Theory]
        [MemberData(nameof(PerPinShapes))]
        public void Publish_PerChannelGroupValues_ReachTheCallersPublisherPerSiteAndPin(string shape, Action<IPinMapContext> publish)
        {
            var publisher = new RecordingPublisher();
            IPinMapContext context = TestPinMaps.Create(publisher: publisher);

            publish(context);

            // The message carries the layout name and the recorded calls, so a failing theory row
            // shows which shape failed and what arrived.
            Assert.True(
                new[] { "0 VDD Current 10", "1 VDD Current 20", "0 IO0 Current 30", "1 IO0 Current 40" }.SequenceEqual(publisher.Published),
                shape + ": " + string.Join("; ", publisher.Published));
        }

        [Fact]
        public void PublishPatternResults_AfterPublishWithTheDigitalTypeOnTheSamePins_ReachesThePublisher()
        {
            var publisher = new RecordingPublisher();
            IPinMapContext context = TestPinMaps.Create(publisher: publisher);
            context.SetNIDigitalPatternSession("Digital1", 1);

            // The per-pin publish on IO1 comes first. The pattern results published after it on
            // the same pin must still arrive, one per site with an empty pin name.
            context.Publish("niDigitalPattern", new[] { "IO1" }, "Level", new double[] { 5, 6 });
            context.PublishPatternResults(new[] { "IO1" }, "Burst", new[] { true, false });

            Assert.Equal(new[] { "0 IO1 Level 5", "1 IO1 Level 6", "0  Burst True", "1  Burst False" }, publisher.Published);
        }

        [Fact]
        public void GetPublishedDataAndInputData_ReadThroughTheCallersPublisherPerSite()
        {
            var publisher = new RecordingPublisher();
            IPinMapContext context = TestPinMaps.Create(publisher: publisher);
            context.PublishPerSite("VDD", "Voltage", new double[] { 1.25, 2.75 });

            Assert.Same(publisher, context.MeasurementPublisher);
            // Each site's value is read back through the publisher's GetPublishedDataAsDouble,
            // giving the 1.25 and 2.75 just stored.
            Assert.Equal(new[] { 1.25, 2.75 }, context.GetPublishedDataAsDoubles("Voltage", "VDD"));
            Assert.Equal(new[] { 0.5, 1.5 }, context.GetInputDataDouble("VCC", "Gain"));
            Assert.Equal(new[] { false, true }, context.GetInputDataBoolean("VCC", "Enabled"));
            Assert.Equal(new[] { "0 VCC Name", "1 VCC Name" }, context.GetInputDataString("VCC", "Name"));
        }

        /// <summary>
        /// Each row is sized wrong for two sites and two channel groups or pins. For example, the
        /// flat row has 3 of 4 values, the "jagged pins" row has one inner array short by one, and
        /// the "per site" row has 3 values for 2 sites.
        /// </summary>
        public static TheoryData<string, Action<IPinMapContext>> ArraysTooSmall => new TheoryData<string, Action<IPinMapContext>>
        {
            { "flat", context => context.Publish(PowerAndDigitalPins, "Current", new double[] { 10, 20, 30 }) },
            { "2D", context => context.Publish(PowerAndDigitalPins, "Current", new double[,] { { 10, 20 } }) },
            { "jagged groups", context => context.Publish(PowerAndDigitalPins, "Current", new[] { new double[] { 10, 20 } }) },
            { "jagged pins", context => context.Publish(PowerAndDigitalPins, "Current", new[] { new double[] { 10, 20 }, new double[] { 30 } }) },
            { "per site", context => context.PublishPerSite("VDD", "Voltage", new double[] { 1, 2, 3 }) },
            { "variable", context => context.PublishToTestStandVariablePerSite("Locals.Limit", new[] { true }) },
            { "pattern flat", context => context.PublishPatternResults(new[] { "IO0", "IO1" }, "Burst", new[] { true }) },
            { "pattern 2D", context => context.PublishPatternResults(new[] { "IO0", "IO1" }, "Burst", new bool[1, 1]) },
            { "pattern jagged", context => context.PublishPatternResults(new[] { "IO0", "IO1" }, "Burst", new[] { new[] { true } }) },
        };

        [Theory]
        [MemberData(nameof(ArraysTooSmall))]
        public void Publish_ArrayNotSizedToThePinsOrSites_ThrowsPinMapArgumentExceptionAndPublishesNothing(string shape, Action<IPinMapContext> publish)
        {
            var publisher = new RecordingPublisher();
            IPinMapContext context = TestPinMaps.Create(publisher: publisher);
            // The digital session is set for every row so that only the array size can cause the
            // pattern rows to fail.
            context.SetNIDigitalPatternSession("Digital1", 1);

            Assert.Throws<PinMapArgumentException>(() => publish(context));
            // An empty record shows the size check runs before any value reaches the publisher,
            // even when the leading entries of a flat array would fit.
            Assert.True(publisher.Published.Count == 0, shape);
        }

        [Fact]
        public void PublishSingleValue_OnTwoSites_ThrowsPinMapException()
        {
            IPinMapContext context = TestPinMaps.Create(publisher: new RecordingPublisher());

            // Without narrowing to one site, a single value cannot cover two sites and throws
            // PinMapException rather than PinMapArgumentException.
            Assert.Throws<PinMapException>(() => context.PublishPerSite("VDD", "Voltage", 1.0));
            Assert.Throws<PinMapException>(() => context.PublishToTestStandVariablePerSite("Locals.Limit", 1.0));
        }

        [Fact]
        public void PublishHistoryRamCycleInformation_ArraysNotSizedToThePinNamesOrIndexesOutOfRange_ThrowsPinMapArgumentException()
        {
            IPinMapContext context = TestPinMaps.Create(publisher: new RecordingPublisher());
            context.SetNIDigitalPatternSession("Digital1", 1);
            string[] pins = { "IO0", "IO1" };
            context.PublishPinNamesForHistoryRamCycleInformation(pins, "HRAM", pins);
            // One row and two columns match the two pin names. This array also serves as the
            // actual pin states in every call.
            var twoPins = new NIDigitalPinState[1, 2];
            var passFail = new bool[1, 2];

            void Publish(int sessionIndex, int siteIndex, NIDigitalPinState[,] expected, bool[,] perPinPassFail) =>
                context.PublishHistoryRamCycleInformation(pins, "HRAM", sessionIndex, siteIndex, "P", "T", 0, 0, expected, twoPins, perPinPassFail);

            // Three columns against two pin names.
            Assert.Equal("expectedPinStates", Assert.Throws<PinMapArgumentException>(() => Publish(0, 0, new NIDigitalPinState[1, 3], passFail)).ParameterName);
            // The pass/fail array has 2 rows against the state arrays' 1 row, and the mismatch is
            // still reported under expectedPinStates.
            Assert.Equal("expectedPinStates", Assert.Throws<PinMapArgumentException>(() => Publish(0, 0, twoPins, new bool[2, 2])).ParameterName);
            // Only one digital session was set, so session index 1 is out of range.
            Assert.Equal("sessionIndex", Assert.Throws<PinMapArgumentException>(() => Publish(1, 0, twoPins, passFail)).ParameterName);
            // The context has two sites, so site index 2 is out of range.
            Assert.Equal("siteIndex", Assert.Throws<PinMapArgumentException>(() => Publish(0, 2, twoPins, passFail)).ParameterName);
        }
    }
}
