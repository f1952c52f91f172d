/*
 * Checks that runtime state taken from one context and applied to a fresh context built from the
 * same pin map brings across its DCPower and DMM sessions, per-site data and global data.
 */
using Xunit;

namespace NationalInstruments.PinMapFramework.Tests
{
    public class RuntimeStateTests
    {
        [Fact]
        public void ApplyRuntimeState_OnContextOfSamePinMap_CarriesSessionsAndData()
        {
            IPinMapContext first = TestPinMaps.Create();
            // Taking the resource string from the context keeps the test tied to whatever the pin
            // map declares.
            string dcPowerResource = first.GetNIDCPowerResourceStrings()[0];
            first.SetNIDCPowerSession(dcPowerResource, 11, new string[0], 0);
            first.SetNIDmmSession("DMM1", 22);
            first.SetSiteData("Trim", new object[] { 1.5, 2.5 });
            first.SetGlobalData("Lot", "A42");

            IPinMapContext second = TestPinMaps.Create();
            second.ApplyRuntimeState(first.GetRuntimeState());

            Assert.Equal(new ulong[] { 11 }, second.GetNIDCPowerSessions());
            Assert.Equal(new ulong[] { 22 }, second.GetNIDmmSessions());
            // The object array set per site reads back typed, one value per site.
            Assert.Equal(new[] { 1.5, 2.5 }, second.GetSiteData<double>("Trim"));
            Assert.Equal("A42", second.GetGlobalData<string>("Lot"));
        }
    }
}
