/*
 * Checks that a context loaded from the two-site pin map answers pin, relay and instrument
 * queries, hands back sessions after they are set, and rejects bad pins or instruments with
 * exceptions that name them. Most tests start from a fresh context built by TestPinMaps.Create, so
 * sessions set in one test never leak into another. A context holds session state: a SetXxx call
 * must come before the matching GetXxx call, or the getter throws a message naming the instrument
 * that has no session. Per-site contexts come from GetSitePinMapContexts and see the same sessions
 * as their parent.
 */
using System.Linq;
using Xunit;

namespace NationalInstruments.PinMapFramework.Tests
{
    /// <summary>Queries, sessions, custom session data and relays, through a context created from the two-site pin map.</summary>
    public class ContextQueryAndSessionTests
    {
        /// <summary>
        /// DCPower1's four channels are merged into this single resource string, which is both the
        /// instrument name and the session key in the tests below.
        /// </summary>
        private const string DCPowerResource = "DCPower1/0,DCPower1/1,DCPower1/2,DCPower1/3";

        [Fact]
        public void Queries_TwoSitePinMap_ExpandGroupsFilterByTypeAndNameInstrumentsAndChannels()
        {
            IPinMapContext context = TestPinMaps.Create();

            // An empty instrument type keeps every pin, and the group DigitalPins is expanded in
            // place into IO0 and IO1, in input order.
            Assert.Equal(new[] { "VDD", "IO0", "IO1" }, context.FilterPinsByInstrumentType(new[] { "VDD", "DigitalPins" }, string.Empty, string.Empty));
            Assert.Equal(new[] { "IO0", "IO1" }, context.FilterPinsByInstrumentType(new[] { "VDD", "DigitalPins" }, NIDigitalPatternInstrument.TypeIdName, string.Empty));
            // DUT and system pins come back in separate arrays: DCPower has only the DUT pins VDD
            // and VCC, and the custom type has only the system pin SysRef.
            context.GetPinNames(NIDCPowerInstrument.TypeIdName, string.Empty, out string[] dcPowerPins, out string[] dcPowerSystemPins);
            Assert.Equal(new[] { "VDD", "VCC" }, dcPowerPins);
            Assert.Empty(dcPowerSystemPins);
            context.GetPinNames("MyCustomInstrument", string.Empty, out string[] customPins, out string[] customSystemPins);
            Assert.Empty(customPins);
            Assert.Equal(new[] { "SysRef" }, customSystemPins);
            // Expanding AllRelays lists the site relay before the system relay.
            Assert.Equal(new[] { "SiteRelay1", "SysRelay1" }, context.GetRelaysInRelayGroups(new[] { "AllRelays" }));

            // Each output array has one entry per resource string. VDD is on DCPower1/0 for site 0
            // and on DCPower1/2 for site 1, and sitePinLists pairs those channels in the same
            // order.
            context.GetInstrumentNamesAndChannelsForPins(NIDCPowerInstrument.TypeIdName, new[] { "VDD" }, out string[] instrumentNames, out string[] channels, out string[] sitePinLists);
            Assert.Equal(new[] { DCPowerResource }, instrumentNames);
            Assert.Equal(new[] { "DCPower1/0,DCPower1/2" }, channels);
            Assert.Equal(new[] { "site0/VDD,site1/VDD" }, sitePinLists);
            // SysRef has no DCPower connection, so asking for its DCPower channels throws.
            Assert.Throws<PinMapException>(() => context.GetInstrumentNamesAndChannelsForPins(NIDCPowerInstrument.TypeIdName, new[] { "SysRef" }, out _, out _, out _));

            context.GetAllInstrumentDefinitions("MyCustomInstrument", out string[] customNames, out string[] channelGroupIds, out string[] channelLists);
            Assert.Equal(new[] { "Custom1" }, customNames);
            Assert.Equal(new[] { "0" }, channelGroupIds);
            Assert.Equal(new[] { "0" }, channelLists);
            Assert.Equal(new[] { DCPowerResource }, context.GetNIDCPowerResourceStrings());

            // With VDD and VCC on both sites in one four-channel group, VCC on site 1 is expected
            // at group 0, channel index 3.
            context.GetChannelGroupAndChannelIndex(new[] { "VDD", "VCC" }, "VCC", 1, out int channelGroupIndex, out int channelIndex);
            Assert.Equal(0, channelGroupIndex);
            Assert.Equal(3, channelIndex);
        }

        [Fact]
        public void SitePinMapContexts_OnePerSite_ResolveThatSitesChannel()
        {
            IPinMapContext context = TestPinMaps.Create();

            // One single-site context per site, in site order.
            IPinMapContext[] siteContexts = context.GetSitePinMapContexts();

            Assert.Equal(new[] { 0, 1 }, siteContexts.Select(siteContext => siteContext.SiteNumbers.Single()));
            // In site 1's context, IO1 resolves to one instrument and one channel.
            siteContexts[1].GetInstrumentNameAndChannelForPinOnSingleSite("IO1", out string instrumentName, out string channel);
            Assert.Equal("Digital1", instrumentName);
            Assert.Equal("3", channel);
            Assert.Equal(new[] { 1 }, context.GetPinMapContextWithSites(new[] { 1 }).SiteNumbers);
            Assert.Equal(TestPinMaps.TwoSitesPath, siteContexts[0].PinMapPath);
            // A single-site context cannot widen itself: asking for sites it lacks throws, naming
            // siteNumbers and the missing site 1.
            var exception = Assert.Throws<PinMapArgumentException>(() => siteContexts[0].GetPinMapContextWithSites(new[] { 0, 1 }));
            Assert.Equal("siteNumbers", exception.ParameterName);
            Assert.Contains("1", exception.Message);
        }

        [Fact]
        public void Sessions_SetPerInstrument_ComeBackWithTheirChannelLists()
        {
            IPinMapContext context = TestPinMaps.Create();
            // A plain object, so Assert.Same can show the exact task reference is returned.
            var task = new object();

            // The session is set on the whole resource string, so one session covers all four
            // channels.
            context.SetNIDCPowerSession(context.GetNIDCPowerResourceStrings().Single(), 11UL, new string[0], 0UL);
            context.SetNIDigitalPatternSession("Digital1", 21UL);
            context.SetNIDmmSession("DMM1", 31UL);
            context.SetNIDAQmxTask("DAQTask1", task);
            context.SetSwitchExecutiveSession("SwitchExec1", 51UL);

            // VDD and VCC share the one resource, so there is one session whose channel list
            // covers all four channels.
            context.GetNIDCPowerSessions(new[] { "VDD", "VCC" }, out ulong[] dcPowerSessions, out string[] dcPowerChannelLists);
            Assert.Equal(new[] { 11UL }, dcPowerSessions);
            Assert.Equal(new[] { "DCPower1/0,DCPower1/1,DCPower1/2,DCPower1/3" }, dcPowerChannelLists);
            context.GetNIDigitalPatternSession("DigitalPins", out ulong digitalSession, out string digitalChannelList, out string siteList);
            Assert.Equal(21UL, digitalSession);
            // The digital channel list is ordered by site, then by pin, and the site list is
            // joined with ", ".
            Assert.Equal("site0/IO0,site0/IO1,site1/IO0,site1/IO1", digitalChannelList);
            Assert.Equal("site0, site1", siteList);
            Assert.Equal(new[] { 31UL }, context.GetNIDmmSessions("MuxPin"));
            // The switch session is keyed by multiplexer type and name; MuxPin gets one entry per
            // site, each with the same session and its own route.
            context.SetSwitchSession("MyMultiplexer", "Mux1", "mux session");
            context.GetSwitchSessions("MyMultiplexer", "MuxPin", out _, out object[] muxSessions, out string[] muxRoutes);
            Assert.Equal(new object[] { "mux session", "mux session" }, muxSessions);
            Assert.Equal(new[] { "MuxRoute0", "MuxRoute1" }, muxRoutes);
            // Tasks are found by task type "AI" here and by pin "AIn" below, and both give the
            // same two channels.
            Assert.Equal(new[] { "DAQTask1" }, context.GetNIDAQmxTaskNames("AI", out string[] taskChannelLists));
            Assert.Equal(new[] { "PXI1Slot5/ai0,PXI1Slot5/ai1" }, taskChannelLists);
            context.GetNIDAQmxTask("AIn", out object gotTask, out string daqChannelList);
            Assert.Same(task, gotTask);
            Assert.Equal("PXI1Slot5/ai0,PXI1Slot5/ai1", daqChannelList);

            IPinMapContext siteOne = context.GetSitePinMapContexts()[1];
            // Site 1's context returns the shared session but only that site's channel,
            // DCPower1/2.
            siteOne.GetNIDCPowerSession("VDD", out ulong siteOneSession, out string siteOneChannelList);
            Assert.Equal(11UL, siteOneSession);
            Assert.Equal("DCPower1/2", siteOneChannelList);

            // Each route comes with a single-site context, and its name is built as
            // pin_site-instrumentType, for example SwPin_0-niDigitalPattern.
            context.GetSwitchExecutiveSessions("SwPin", NIDigitalPatternInstrument.TypeIdName, out IPinMapContext[] routeContexts, out ulong[] switchSessions, out string[] routeNames);
            Assert.Equal(new[] { 0, 1 }, routeContexts.Select(routeContext => routeContext.SiteNumbers.Single()));
            Assert.Equal(new[] { 51UL, 51UL }, switchSessions);
            Assert.Equal(new[] { "SwPin_0-niDigitalPattern", "SwPin_1-niDigitalPattern" }, routeNames);
        }

        [Fact]
        public void SessionData_CustomInstrumentTypeId_IsSetAndGotBackPerChannelGroup()
        {
            IPinMapContext context = TestPinMaps.Create();

            // Custom session data is keyed by type id, instrument name and channel group id "0".
            context.SetSessionData("MyCustomInstrument", "Custom1", "0", "custom session");

            // SysRef is the custom instrument's only pin, so the lookup returns the group "0" and
            // its channel list "0".
            context.GetSessionData("MyCustomInstrument", new[] { "SysRef" }, out object sessionData, out string channelGroupId, out string channelList);
            Assert.Equal("custom session", sessionData);
            Assert.Equal("0", channelGroupId);
            Assert.Equal("0", channelList);
            context.GetAllSessionData("MyCustomInstrument", out object[] allSessionData, out string[] channelGroupIds, out _);
            Assert.Equal(new object[] { "custom session" }, allSessionData);
            Assert.Equal(new[] { "0" }, channelGroupIds);
        }

        [Fact]
        public void Relays_RelayDriverSession_GivesControlLinesForRelaysAndConfigurations()
        {
            IPinMapContext context = TestPinMaps.Create();
            // Relays start with no session; this one session serves every relay below.
            context.SetNIRelayDriverSession("RelayDriver1", 41UL);

            // AllRelays maps to the control lines K0, K1 and K2 on the single driver.
            context.GetNIRelayDriverSessions(new[] { "AllRelays" }, out ulong[] sessions, out string[] relayNames);
            Assert.Equal(new[] { 41UL }, sessions);
            Assert.Equal(new[] { "K0,K1,K2" }, relayNames);

            // The relay configuration "Connect" splits the lines into those to open (K2) and those
            // to close (K0, K1), each list paired with its session.
            context.GetRelayDriverSessionsFromRelayConfiguration("Connect", out ulong[] openSessions, out string[] openRelays, out ulong[] closedSessions, out string[] closedRelays);
            Assert.Equal(new[] { 41UL }, openSessions);
            Assert.Equal(new[] { "K2" }, openRelays);
            Assert.Equal(new[] { 41UL }, closedSessions);
            Assert.Equal(new[] { "K0,K1" }, closedRelays);

            // The action array runs parallel to the relay array; an Open action on SiteRelay1 puts
            // both sites' lines on the open side and leaves the closed side empty.
            context.GetRelayDriverSessionsFromRelays(new[] { "SiteRelay1" }, new[] { (int)NISwitchRelayAction.Open }, out openSessions, out openRelays, out closedSessions, out _);
            Assert.Equal(new[] { "K0,K1" }, openRelays);
            Assert.Empty(closedSessions);

            context.GetRelayDriverNamesAndNISwitchRelayNamesForRelays(new[] { "AllRelays" }, out string[] driverNames, out relayNames, out string[] siteRelayLists);
            Assert.Equal(new[] { "RelayDriver1" }, driverNames);
            Assert.Equal(new[] { "K0,K1,K2" }, relayNames);
            // The site relay is listed per site as siteN/name, followed by the system relay
            // without a prefix.
            Assert.Equal(new[] { "site0/SiteRelay1,site1/SiteRelay1,SysRelay1" }, siteRelayLists);
            IPinMapContext siteOne = context.GetSitePinMapContexts()[1];
            // Site 1's context gets only that site's line, K1.
            siteOne.GetNIRelayDriverSession("SiteRelay1", out ulong siteOneSession, out string siteOneRelayNames);
            Assert.Equal(41UL, siteOneSession);
            Assert.Equal("K1", siteOneRelayNames);
            // An unknown relay is rejected with the parameter name "relays".
            var exception = Assert.Throws<PinMapArgumentException>(() => context.GetNIRelayDriverSessions(new[] { "NoSuchRelay" }, out _, out _));
            Assert.Equal("relays", exception.ParameterName);
        }

        [Theory]
        [InlineData("VCC", "VCC")]
        [InlineData("DigitalPins", "IO0")]
        [InlineData("NoSuchPin", "NoSuchPin")]
        [InlineData("", null)]
        public void PinArgument_NotInContextUnknownOrEmpty_ThrowsPinMapArgumentExceptionNamingTheParameter(string pin, string namedPin)
        {
            IPinMapContext context = CreateWithPins("VDD");

            var exception = Assert.Throws<PinMapArgumentException>(() => context.GetNIDCPowerSessions(pin, out _, out _));

            Assert.Equal("pin", exception.ParameterName);
            // An empty pin has no text that the message is checked for, so only the parameter name
            // is asserted.
            if (namedPin != null)
            {
                Assert.Contains(namedPin, exception.Message);
            }

            // The same bad pin inside an array is reported under the parameter name "pins".
            exception = Assert.Throws<PinMapArgumentException>(() => context.FilterPinsByInstrumentType(new[] { "VDD", pin }, NIDCPowerInstrument.TypeIdName, string.Empty));
            Assert.Equal("pins", exception.ParameterName);
        }

        [Fact]
        public void SetSession_UnknownInstrumentOrLegacyCall_Throws()
        {
            IPinMapContext context = TestPinMaps.Create();

            // An unknown instrument name is rejected and appears in the message.
            var exception = Assert.Throws<PinMapArgumentException>(() => context.SetNIDmmSession("NoSuchDmm", 1UL));
            Assert.Equal("instrumentName", exception.ParameterName);
            Assert.Contains("NoSuchDmm", exception.Message);
            // Custom1 has only the channel group "0", so group "7" is rejected.
            exception = Assert.Throws<PinMapArgumentException>(() => context.SetSessionData("MyCustomInstrument", "Custom1", "7", "session"));
            Assert.Equal("channelGroupId", exception.ParameterName);
            Assert.Throws<PinMapArgumentException>(() => context.SetSwitchExecutiveSession("NoSuchDevice", 1UL));
            // The per-channel DCPower overload is expected to throw for DCPower1 in this map,
            // while the Kinds map accepts it for SMU1.
            Assert.Throws<PinMapException>(() => context.SetNIDCPowerSession("DCPower1", "0", 1UL));
        }

        [Fact]
        public void GetSessions_BeforeAnySessionIsSet_ThrowNoSessionSetNamingTheInstrument()
        {
            IPinMapContext context = TestPinMaps.Create();

            // Every getter called before its session is set throws a PinMapException that names
            // the instrument, or DCPower's resource string.
            Assert.Contains(DCPowerResource, Assert.Throws<PinMapException>(() => context.GetNIDCPowerSessions("VDD", out _, out _)).Message);
            Assert.Contains("Digital1", Assert.Throws<PinMapException>(() => context.GetNIDigitalPatternSessions("IO0", out _, out _, out _)).Message);
            Assert.Contains("DMM1", Assert.Throws<PinMapException>(() => context.GetNIDmmSessions("MuxPin")).Message);
            Assert.Contains("DAQTask1", Assert.Throws<PinMapException>(() => context.GetNIDAQmxTasks("AIn", out _, out _)).Message);
            Assert.Contains("RelayDriver1", Assert.Throws<PinMapException>(() => context.GetNIRelayDriverSessions("SiteRelay1", out _, out _)).Message);
            Assert.Contains("SwitchExec1", Assert.Throws<PinMapException>(() => context.GetSwitchExecutiveSessions("SwPin", NIDigitalPatternInstrument.TypeIdName, out _, out _, out _)).Message);
            Assert.Contains("Custom1", Assert.Throws<PinMapException>(() => context.GetSessionData("MyCustomInstrument", new[] { "SysRef" }, out object _, out _, out _)).Message);
        }

        [Fact]
        public void GetSessions_AfterAnotherKindOfQueryOnTheSamePins_AnswerAsTheirOwnQuery()
        {
            IPinMapContext context = TestPinMaps.Create();
            // Queries of other kinds on the same pins must not change what the session getters
            // return later.
            context.GetInstrumentNamesAndChannelsForPins(NIDCPowerInstrument.TypeIdName, new[] { "VDD" }, out _, out _, out _);
            context.SetNIDigitalPatternSession("Digital1", 21UL);
            context.GetChannelGroupAndChannelIndex(NIDigitalPatternInstrument.TypeIdName, new[] { "IO0" }, out _, out _, out _);

            // VDD still has no DCPower session, so it throws even after its channels were queried
            // above.
            Assert.Contains(DCPowerResource, Assert.Throws<PinMapException>(() => context.GetNIDCPowerSessions(new[] { "VDD" }, out _, out _)).Message);
            context.GetNIDigitalPatternSessions(new[] { "IO0" }, out ulong[] sessions, out string[] channelLists, out _);
            Assert.Equal(new[] { 21UL }, sessions);
            Assert.Equal(new[] { "site0/IO0,site1/IO0" }, channelLists);
        }

        /// <summary>
        /// Builds a context for sites 0 and 1 that holds only the given pins, so pins elsewhere in
        /// the map count as outside the context.
        /// </summary>
        private static IPinMapContext CreateWithPins(params string[] pinNames)
        {
            return PinMapContext.CreatePinMapContext(new PinMapContextCreationArguments
            {
                SiteNumbers = new[] { 0, 1 },
                PinNames = pinNames,
                DigitalPatternProjectFiles = new DigitalPatternProjectFilesWithFullPathsProvided(TestPinMaps.TwoSitesPath),
            });
        }
    }
}
