/*
 * Checks what CreatePinMapContext does with a pin map file: the two-site map loads with its sites,
 * pins, relays, instruments and path, and each broken copy throws a PinMapException whose message
 * names the problem. Broken copies are made by WriteEditedTwoSites, which swaps one text snippet
 * in the two-site file for another and returns the new path.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace NationalInstruments.PinMapFramework.Tests
{
    public class LoadTests
    {
        [Fact]
        public void CreatePinMapContext_TwoSitePinMap_HoldsItsPinsSitesRelaysAndInstruments()
        {
            // Names come back in the order the map declares them, with DUT and system pins kept
            // apart.
            IPinMapContext context = TestPinMaps.Create();

            Assert.Equal(new[] { 0, 1 }, context.SiteNumbers);
            context.GetPinNames(string.Empty, string.Empty, out string[] dutPinNames, out string[] systemPinNames);
            Assert.Equal(new[] { "VDD", "VCC", "IO0", "IO1", "AIn", "MuxPin", "SwPin" }, dutPinNames);
            Assert.Equal(new[] { "SysRef" }, systemPinNames);
            context.GetRelayNames(out string[] siteRelayNames, out string[] systemRelayNames);
            Assert.Equal(new[] { "SiteRelay1" }, siteRelayNames);
            Assert.Equal(new[] { "SysRelay1" }, systemRelayNames);
            Assert.Equal(new[] { "DCPower1/0,DCPower1/1,DCPower1/2,DCPower1/3" }, context.GetNIDCPowerResourceStrings());
            Assert.Equal(new[] { "Digital1" }, context.GetNIDigitalPatternInstrumentNames());
            Assert.Equal(new[] { "DMM1" }, context.GetNIDmmInstrumentNames());
            Assert.Equal(new[] { "RelayDriver1" }, context.GetNIRelayDriverModuleNames());
            Assert.Equal(new[] { "SwitchExec1" }, context.GetSwitchExecutiveVirtualDeviceNames());
            Assert.Equal(TestPinMaps.TwoSitesPath, context.PinMapPath);
        }

        [Fact]
        public void CreatePinMapContext_DCPowerWithZeroChannels_TakesItsListedAndUnlistedChannelGroups()
        {
            // Inserts two DCPower instruments declared with zero channels; loading must succeed,
            // and only DCPower1 still forms a resource string.
            string path = TestPinMaps.WriteEditedTwoSites("<NIDigitalPatternInstrument ",
                "<NIDCPowerInstrument name=\"DCPower2\" numberOfChannels=\"0\"><ChannelGroup name=\"Listed\" channels=\"0:1\" /></NIDCPowerInstrument>" +
                "<NIDCPowerInstrument name=\"DCPower3\" numberOfChannels=\"0\"><ChannelGroup name=\"A\" /><ChannelGroup name=\"B\" /></NIDCPowerInstrument><NIDigitalPatternInstrument ");

            IPinMapContext context = TestPinMaps.Create(path);

            Assert.Equal(new[] { "DCPower1/0,DCPower1/1,DCPower1/2,DCPower1/3" }, context.GetNIDCPowerResourceStrings());
        }

        [Fact]
        public void CreatePinMapContext_MissingFile_ThrowsPinMapExceptionNamingThePath()
        {
            // A path that does not exist in the temp folder.
            string path = Path.Combine(Path.GetTempPath(), "NoSuchPinMap.pinmap");

            var exception = Assert.Throws<PinMapException>(() => TestPinMaps.Create(path));

            Assert.Contains(path, exception.Message);
        }

        [Fact]
        public void CreatePinMapContext_SchemaViolation_ThrowsPinMapExceptionWithItsLine()
        {
            string path = TestPinMaps.WriteEditedTwoSites("<DUTPin name=\"VCC\" />", "<DUTPin nom=\"VCC\" />");

            var exception = Assert.Throws<PinMapException>(() => TestPinMaps.Create(path));

            Assert.Equal(20, exception.LineNumber);
            Assert.Contains("20", exception.Message);
        }

        [Fact]
        public void CreatePinMapContext_DuplicatePinName_ThrowsPinMapException()
        {
            // Renaming VCC to VDD leaves two pins with the same name.
            string path = TestPinMaps.WriteEditedTwoSites("<DUTPin name=\"VCC\" />", "<DUTPin name=\"VDD\" />");

            Assert.Throws<PinMapException>(() => TestPinMaps.Create(path));
        }

        [Fact]
        public void CreatePinMapContext_UnsupportedSchemaVersion_ThrowsPinMapExceptionNamingTheVersion()
        {
            string path = TestPinMaps.WriteEditedTwoSites("schemaVersion=\"1.7\"", "schemaVersion=\"2.0\"");

            var exception = Assert.Throws<PinMapException>(() => TestPinMaps.Create(path));

            Assert.Contains("2.0", exception.Message);
        }

        [Fact]
        public void CreatePinMapContext_MissingSchemaVersion_ThrowsPinMapException()
        {
            // Removes the version attribute entirely instead of changing it.
            string path = TestPinMaps.WriteEditedTwoSites("schemaVersion=\"1.7\"", string.Empty);

            Assert.Throws<PinMapException>(() => TestPinMaps.Create(path));
        }

        [Fact]
        public void CreatePinMapContext_ConnectionToUnknownSite_ThrowsPinMapExceptionNamingTheSite()
        {
            // Moves a connection to site 7, which the map does not define.
            string path = TestPinMaps.WriteEditedTwoSites(
                "<Connection pin=\"VCC\" siteNumber=\"1\"",
                "<Connection pin=\"VCC\" siteNumber=\"7\"");

            var exception = Assert.Throws<PinMapException>(() => TestPinMaps.Create(path));

            Assert.Contains("7", exception.Message);
        }
    }
}
