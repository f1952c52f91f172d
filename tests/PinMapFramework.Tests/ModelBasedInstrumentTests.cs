/*
 * Loads a pin map holding one model-based instrument and checks its resources, properties, pins
 * and custom session data, its category filtering, the reconfiguration of an instrument already in
 * a library, and the errors raised for bad properties, models or categories. Before any test runs,
 * a module initializer points PINMAP_MODEL_LIBRARY_PATH at the Models folder beside the test
 * binaries. WriteEditedModelBased makes each broken variant of the map.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

namespace NationalInstruments.PinMapFramework.Tests
{
    public class ModelBasedInstrumentTests
    {
        private static string ModelBasedPath => Path.Combine(AppContext.BaseDirectory, "PinMaps", "ModelBased.pinmap");

        /// <summary>Points the model library at the stand-in model copied beside the tests, once, before any test runs.</summary>
        [ModuleInitializer]
        internal static void SetModelLibraryPath()
        {
            Environment.SetEnvironmentVariable("PINMAP_MODEL_LIBRARY_PATH", Path.Combine(AppContext.BaseDirectory, "Models"));
        }

        /// <summary>
        /// Asserts that oldText is present so the edit cannot silently do nothing, then writes the
        /// edited copy under a random temp name so tests do not clash.
        /// </summary>
        private static string WriteEditedModelBased(string oldText, string newText)
        {
            string text = File.ReadAllText(ModelBasedPath);
            Assert.Contains(oldText, text);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pinmap");
            File.WriteAllText(path, text.Replace(oldText, newText));
            return path;
        }

        [Fact]
        public void CreatePinMapContext_ModelBasedInstrument_ListsItsResourcesPropertiesAndPins()
        {
            IPinMapContext context = TestPinMaps.Create(ModelBasedPath);

            var instrument = Assert.Single(context.GetModelBasedInstrumentNames(string.Empty, string.Empty));
            Assert.Equal(("Load1", "StubProgrammableLoad"), (instrument.InstrumentName, instrument.InstrumentModel));
            Assert.Equal(new[] { "Load" }, context.GetModelBasedInstrumentResourceNames("Load1"));
            var resource = Assert.Single(context.GetModelBasedInstrumentResourceProperties("Load1"));
            Assert.Equal("Load", resource.InstrumentResource);
            // Property values come back as strings in declared order, including an empty one.
            Assert.Equal(
                new[] { ("Current Limit", "2.5"), ("Serial Number", "AB1234"), ("Calibration File", ""), ("Sense Ports", "CH0,CH1") },
                resource.Properties.Select(p => (p.PropertyName, p.PropertyValue)));
            var modelProperties = context.GetModelBasedInstrumentProperties("Load1");
            Assert.Equal("StubProgrammableLoad", modelProperties.InstrumentModel);
            Assert.Equal(new[] { ("NI.SupportsCustomInstruments", "true") }, modelProperties.Properties.Select(p => (p.PropertyName, p.PropertyValue)));
            // Repeated calls return equal results.
            Assert.Equal(resource, context.GetModelBasedInstrumentResourceProperties("Load1").Single());
            Assert.Equal(modelProperties, context.GetModelBasedInstrumentProperties("Load1"));
            // Filtering by the model-based type id keeps only the pin wired to Load1, and its
            // channels come from the Sense Ports property value.
            Assert.Equal(new[] { "LoadPin" }, context.FilterPinsByInstrumentType(new[] { "VDD", "LoadPin" }, "niModelBasedInstrument", string.Empty));
            context.GetInstrumentNamesAndChannelsForPins("niModelBasedInstrument", new[] { "LoadPin" }, out string[] instrumentNames, out string[] channels, out _);
            Assert.Equal(new[] { "Load1" }, instrumentNames);
            Assert.Equal(new[] { "CH0,CH1" }, channels);
        }

        [Fact]
        public void SetSessionData_CustomTypeOnModelSupportingCustomInstruments_IsFoundForItsPins()
        {
            IPinMapContext context = TestPinMaps.Create(ModelBasedPath);
            var session = new object();

            // Per the test name, the model allows custom instruments, so a custom type id can
            // attach data to Load1 with an empty channel group id.
            context.SetSessionData("MyLoad", "Load1", string.Empty, session);

            context.GetSessionData("MyLoad", new[] { "LoadPin" }, out object sessionData, out _, out string channelList);
            Assert.Same(session, sessionData);
            Assert.Equal("CH0,CH1", channelList);
            // DCPower1 is not an instrument this custom type can be attached to, so the call is
            // rejected.
            Assert.Throws<PinMapArgumentException>(() => context.SetSessionData("MyLoad", "DCPower1", "CommonDCPowerChannelGroup", session));
        }

        [Fact]
        public void GetModelBasedInstrumentNames_ListsOnlyInstrumentsOfTheCategorySubcategoryAndSites()
        {
            IPinMapContext context = TestPinMaps.Create(ModelBasedPath);

            // Category and subcategory match regardless of case, and an empty subcategory matches
            // any.
            Assert.Single(context.GetModelBasedInstrumentNames("load", "electronic load"));
            Assert.Single(context.GetModelBasedInstrumentNames("Load", string.Empty));
            Assert.Empty(context.GetModelBasedInstrumentNames("Load", "Other"));
            Assert.Empty(context.GetModelBasedInstrumentNames("Scope", string.Empty));
            // With site 1's connection removed, a context for site 1 alone lists no model-based
            // instruments.
            string siteZeroOnly = WriteEditedModelBased("<Connection pin=\"LoadPin\" siteNumber=\"1\" instrument=\"Load1\" channel=\"CH1\" />", string.Empty);
            Assert.Empty(TestPinMaps.Create(siteZeroOnly, siteNumbers: 1).GetModelBasedInstrumentNames(string.Empty, string.Empty));
        }

        [Fact]
        public void UpdateModelBasedInstrumentsFromPinMap_InstrumentAlreadyInLibrary_IsReconfigured()
        {
            var models = new ModelBasedLibrariesProvider();
            var library = models.CreateNewInstrumentLibraryAccessor();
            // Load1 is created in the library first, so the pin map update must reconfigure it
            // rather than add it.
            library.CreateInstrument("StubProgrammableLoad", "Load1");

            new PinMapXmlFileReader(ModelBasedPath).UpdateModelBasedInstrumentsFromPinMap(library);

            // The first property now holds the pin map's value, 2.5.
            Assert.Equal("2.5", library.GetModelBasedResourceProperties("Load1").Single().Properties[0].PropertyValue);
            Assert.Equal(new[] { "StubProgrammableLoad" }, models.ModelLibrary.GetModelList());
            Assert.True(NIModelBasedInstrument.SupportsPins(models.ModelLibrary, "StubProgrammableLoad"));
            Assert.False(NIModelBasedInstrument.SupportsRelays(models.ModelLibrary, "StubProgrammableLoad"));
        }

        [Fact]
        public void CreatePinMapContext_TwoBadPropertyValues_ThrowsOneValidationExceptionNamingBoth()
        {
            // Two edits, each breaking a different property.
            string path = WriteEditedModelBased("propertyValue=\"2.5\"", "propertyValue=\"9\"");
            File.WriteAllText(path, File.ReadAllText(path).Replace("propertyValue=\"AB1234\"", "propertyValue=\"bad\""));

            var exception = Assert.Throws<PinMapModelBasedInstrumentPropertyValidationException>(() => TestPinMaps.Create(path));

            // Both failures are gathered into one exception, in declared order, each tagged with
            // Load1 and its resource Load.
            Assert.Equal(new[] { "Current Limit", "Serial Number" }, exception.ValidationErrors.Select(error => error.Property));
            Assert.All(exception.ValidationErrors, error => Assert.Equal(("Load1", "Load"), (error.Instrument, error.Resource)));
            // The message carries each rule's text: the allowed range and the required format.
            Assert.Contains("[0, 5]", exception.Message);
            Assert.Contains("Two capital letters followed by four digits.", exception.Message);
        }

        [Theory]
        [InlineData("propertyValue=\"CH0,CH1\"", "propertyValue=\"CH0,CH7\"", "CH7")]
        [InlineData("propertyName=\"Current Limit\"", "propertyName=\"No Such Property\"", "No Such Property")]
        [InlineData("<Resource owner=\"Load\">", "<Resource owner=\"NoSuchResource\">", "NoSuchResource")]
        public void CreatePinMapContext_OtherBadProperty_ThrowsValidationExceptionNamingIt(string oldText, string newText, string expectedInMessage)
        {
            string path = WriteEditedModelBased(oldText, newText);

            var exception = Assert.Throws<PinMapModelBasedInstrumentPropertyValidationException>(() => TestPinMaps.Create(path));

            Assert.Contains(expectedInMessage, exception.Message);
        }

        [Theory]
        [InlineData("instrumentModel=\"StubProgrammableLoad\"", "instrumentModel=\"NoSuchModel\"", "NoSuchModel")]
        [InlineData("category=\"Load\"", "category=\"Scope\"", "Scope")]
        [InlineData("subcategory=\"Electronic Load\"", "subcategory=\"Other\"", "Other")]
        [InlineData("instrumentModel=\"StubProgrammableLoad\"", "instrumentModel=\"\"", "Load1")]
        public void CreatePinMapContext_UnknownModelOrWrongCategory_ThrowsPinMapException(string oldText, string newText, string expectedInMessage)
        {
            string path = WriteEditedModelBased(oldText, newText);

            var exception = Assert.Throws<PinMapException>(() => TestPinMaps.Create(path));

            Assert.Contains(expectedInMessage, exception.Message);
        }
    }
}
