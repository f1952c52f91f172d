/*
 * Loads the Kinds pin map and checks that each instrument family (DCPower per channel, scope,
 * HSDIO, FGen, RFSA, FPGA VI reference and RF port module) returns its session together with the
 * channels wired to its pins. Every session is set first with a distinct number, so each assertion
 * shows which setter its value came from.
 */
using System.IO;
using Xunit;

namespace NationalInstruments.PinMapFramework.Tests
{
    public class InstrumentKindsTests
    {
        private static readonly string KindsPath = Path.Combine(AppContext.BaseDirectory, "PinMaps", "Kinds.pinmap");

        [Fact]
        public void Sessions_ScopeHSDIOFGenRFAndLegacyDCPower_ComeBackWithTheirChannelLists()
        {
            IPinMapContext context = TestPinMaps.Create(KindsPath);
            // Per-channel DCPower sessions: SMU1 channels 0 and 1 get sessions 1 and 2, returned
            // in that order.
            context.SetNIDCPowerSession("SMU1", "0", 1);
            context.SetNIDCPowerSession("SMU1", "1", 2);
            context.SetNIScopeSession("Scope1,Scope2", 3);
            context.SetNIHSDIOSessions("HSDIO1", 4, 5);
            context.SetNIFGenSession("FGen1", 6);
            context.SetNIRFSASession("VST1", 7);
            context.SetFPGAVIReference("VST1", 8);
            context.SetNI5530RFPortModuleSession("PortModule1", 9, 10);

            context.GetNIDCPowerSessions("Supply", out ulong[] dcPowerSessions, out string[] dcPowerChannels);
            Assert.Equal(new ulong[] { 1, 2 }, dcPowerSessions);
            Assert.Equal(new[] { "0", "1" }, dcPowerChannels);
            // Scopes of one group that share connected pins become one instrument with one session.
            Assert.Equal(new[] { "Scope1,Scope2" }, context.GetNIScopeInstrumentNames());
            context.GetNIScopeSessions("Probe", out ulong[] scopeSessions, out string[] scopeChannels);
            Assert.Equal(new ulong[] { 3 }, scopeSessions);
            Assert.Equal(new[] { "Scope1/0,Scope2/1" }, scopeChannels);
            context.GetNIHSDIOSessions("Data", out ulong[] acquisitionSessions, out ulong[] generationSessions, out string[] hsdioChannels);
            Assert.Equal((4UL, 5UL, "0,3"), (acquisitionSessions[0], generationSessions[0], hsdioChannels[0]));
            // Each mask sets bit 1 << channel, so channel 0 gives 1 and channel 3 gives 8.
            context.GetNIHSDIOChannelMasks(new[] { "Data" }, out uint[] masks);
            Assert.Equal(new uint[] { 1, 8 }, masks);
            context.GetNIFGenSessions("Wave", out ulong[] fgenSessions, out string[] fgenChannels);
            Assert.Equal((6UL, "0,1"), (fgenSessions[0], fgenChannels[0]));
            Assert.Equal(new ulong[] { 7 }, context.GetNIRFSASessions("RF", out string[] ports));
            Assert.Equal(new[] { "In" }, ports);
            Assert.Equal(new ulong[] { 8 }, context.GetFPGAVIReferences());
            // Port module sessions come one per RF connection, each pairing a first channel with a
            // second one: RF0 with RF1 and RF2 with RF3.
            context.GetNI5530RFPortModuleSessions("RF", out _, out ulong[] portModuleSessions, out _, out string[] firstChannels, out string[] secondChannels);
            Assert.Equal(new ulong[] { 9, 9 }, portModuleSessions);
            Assert.Equal(new[] { "RF0", "RF2" }, firstChannels);
            Assert.Equal(new[] { "RF1", "RF3" }, secondChannels);
        }
    }
}
