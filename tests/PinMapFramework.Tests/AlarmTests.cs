/*
 * Checks how a pin map context ties DCPower driver sessions to alarm sessions and reports driver
 * alarms by pin and site. Each test builds a context from Alarms.pinmap through
 * CreateWithDCPowerSessions. It raises alarms on the in-memory accessor, which it reaches by
 * casting to PinMapContext. It reads them back through Query, which turns the context's
 * per-session alarm infos into the parallel arrays QueryAlarms takes. The tests cover
 * re-registering a session, filtering by pin and alarm name, sessions without alarm sessions,
 * masking, and per-site contexts.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace NationalInstruments.PinMapFramework.Tests
{
    public class AlarmTests
    {
        /// <summary>
        /// Kept in the order GetSupportedAlarmNames returns for a DCPower group, because the
        /// assertions compare sequences; comma-joined it reads
        /// "OverTemperature,OverVoltage,OverCurrent".
        /// </summary>
        private static readonly string[] SupportedAlarmNames = { "OverTemperature", "OverVoltage", "OverCurrent" };

        /// <summary>
        /// Resolved against the test output folder, so Alarms.pinmap must be copied there beside
        /// the test assembly.
        /// </summary>
        private static string AlarmsPath => Path.Combine(AppContext.BaseDirectory, "PinMaps", "Alarms.pinmap");

        /// <summary>
        /// Creates a context on Alarms.pinmap (DCPower groups "SMU1/0,SMU1/1" and "SMU1/2,SMU1/3") and sets
        /// driver sessions 100 and 101 on them, each with its own alarm session unless withAlarms is false.
        /// </summary>
        private static IPinMapContext CreateWithDCPowerSessions(bool withAlarms = true)
        {
            IPinMapContext context = TestPinMaps.Create(AlarmsPath);
            string[] resourceStrings = context.GetNIDCPowerResourceStrings();
            // Driver sessions follow the order of the resource strings: index 0 gives 100 and
            // index 1 gives 101, the numbers the tests later look up.
            for (int index = 0; index < resourceStrings.Length; index++)
            {
                ulong session = 100 + (ulong)index;
                // Zero is passed when withAlarms is false, and
                // DCPowerSessionsWithoutAlarmSession_GiveNoAlarms shows such sessions are left out
                // of every alarm listing.
                ulong alarmSession = withAlarms ? context.AlarmsInterface.GetAlarmSession(session, "niDCPower") : 0;
                context.SetNIDCPowerSession(resourceStrings[index], session, context.GetSupportedAlarmNames(resourceStrings[index]), alarmSession);
            }
            return context;
        }

        /// <summary>
        /// Lets a test raise alarms as the driver would; the cast throws for any IPinMapContext
        /// that is not a PinMapContext.
        /// </summary>
        private static InMemoryLowLevelAlarmsAccessor Accessor(IPinMapContext context)
        {
            return ((PinMapContext)context).State.ChannelMap.AlarmsAccessor;
        }

        /// <summary>
        /// Builds one QueryAlarms row per alarm info at the same index in every array: its alarm
        /// session, its alarm names joined with commas, its channel list and its pin/site pairs.
        /// </summary>
        private static IList<IRaisedAlarm> Query(IPinMapContext context, out IList<ulong> invalidAlarmSessions)
        {
            var infos = context.GetNIDCPowerAlarms();
            return context.AlarmsInterface.QueryAlarms(
                infos.Select(info => info.AlarmSession).ToArray(),
                infos.Select(info => string.Join(",", info.AlarmNames)).ToArray(),
                infos.Select(info => info.ChannelList).ToArray(),
                infos.Select(info => info.PinSitePairs).ToArray(),
                out invalidAlarmSessions);
        }

        [Fact]
        public void DCPowerAlarms_RaisedOnTheDriver_AreReportedPerPinAndSiteUntilCleared()
        {
            IPinMapContext context = CreateWithDCPowerSessions();
            // Session 100 sits on group SMU1/0,SMU1/1 and 101 on SMU1/2,SMU1/3, so these are the
            // two groups' alarm sessions.
            ulong supplyAlarmSession = context.GetNIDCPowerAlarmSession(100);
            ulong senseAlarmSession = context.GetNIDCPowerAlarmSession(101);

            Assert.Equal(SupportedAlarmNames, context.GetSupportedAlarmNames("SMU1/0,SMU1/1"));
            var infos = context.GetNIDCPowerAlarms();
            Assert.Equal(new[] { supplyAlarmSession, senseAlarmSession }, infos.Select(info => info.AlarmSession));
            Assert.Equal(new[] { "SMU1/0,SMU1/1", "SMU1/2,SMU1/3" }, infos.Select(info => info.ChannelList));
            Assert.Equal(SupportedAlarmNames, infos[1].AlarmNames);
            // An empty alarm-name filter keeps every supported name, and each output array has one
            // entry per group, in the same order as GetNIDCPowerAlarms.
            context.GetAlarmSessions(new[] { "VDD", "VSense" }, string.Empty, out ulong[] alarmSessions, out string[] channelLists, out string[] alarmNameLists);
            Assert.Equal(new[] { supplyAlarmSession, senseAlarmSession }, alarmSessions);
            Assert.Equal(new[] { "SMU1/0,SMU1/1", "SMU1/2,SMU1/3" }, channelLists);
            Assert.Equal(new[] { "OverTemperature,OverVoltage,OverCurrent", "OverTemperature,OverVoltage,OverCurrent" }, alarmNameLists);

            // Only one channel of one group is raised, so exactly one alarm must come back, mapped
            // to VSense on site 1.
            Accessor(context).RaiseAlarm(senseAlarmSession, "SMU1/3", "OverVoltage");
            var raised = Query(context, out var invalidAlarmSessions);

            var alarm = Assert.Single(raised);
            Assert.Equal(("OverVoltage", "VSense", 1), (alarm.AlarmName, alarm.PinName, alarm.SiteNumber));
            Assert.Empty(invalidAlarmSessions);

            // Clearing with the lists GetAlarmSessions returned covers every supported alarm on
            // both groups, so the next query finds nothing.
            context.AlarmsInterface.ClearAlarms(alarmSessions, alarmNameLists, channelLists, out invalidAlarmSessions);
            Assert.Empty(invalidAlarmSessions);
            Assert.Empty(Query(context, out _));
        }

        [Fact]
        public void SetNIDCPowerSession_AgainWithANewAlarmSession_ReportsTheOldOneStaleAndInvalidOnceUnregistered()
        {
            IPinMapContext context = CreateWithDCPowerSessions();
            ulong oldAlarmSession = context.GetNIDCPowerAlarmSession(100);
            // A second alarm session for the same driver session 100, registered over the first
            // below.
            ulong newAlarmSession = context.AlarmsInterface.GetAlarmSession(100, "niDCPower");

            // The driver may hand out the same session value again after a close and reopen.
            context.SetNIDCPowerSession("SMU1/0,SMU1/1", 100, SupportedAlarmNames, newAlarmSession);

            Assert.Equal(newAlarmSession, context.GetNIDCPowerAlarmSession(100));
            Assert.Equal(newAlarmSession, context.GetNIDCPowerAlarms()[0].AlarmSession);
            // Replacing the alarm session moves the previous one to the stale list instead of
            // dropping it, so the caller can unregister it.
            Assert.Equal(new[] { oldAlarmSession }, context.GetNIDCPowerStaleAlarmSessions());
            context.AlarmsInterface.UnregisterAlarms(context.GetNIDCPowerStaleAlarmSessions());
            // Both rows ask for the same channel and alarm and differ only in session, so the
            // invalid lists can only reflect the unregistered old session.
            ulong[] sessions = { oldAlarmSession, newAlarmSession };
            string[] alarmNameLists = { "OverVoltage", "OverVoltage" };
            string[] channelLists = { "SMU1/0", "SMU1/0" };
            var pinSitePairs = Enumerable.Repeat(context.GetNIDCPowerAlarms()[0].PinSitePairs, 2).ToArray();
            context.AlarmsInterface.QueryAlarms(sessions, alarmNameLists, channelLists, pinSitePairs, out var invalidQueried);
            context.AlarmsInterface.ClearAlarms(sessions, alarmNameLists, channelLists, out var invalidCleared);
            Assert.Equal(new[] { oldAlarmSession }, invalidQueried);
            Assert.Equal(new[] { oldAlarmSession }, invalidCleared);
        }

        [Fact]
        public void GetAlarmSessions_KeepsOnlyDCPowerPinsAndTheSupportedAlarmsOfTheRequestedList()
        {
            IPinMapContext context = CreateWithDCPowerSessions();

            // IO0 is not a DCPower pin and NoSuchAlarm is not supported, so only VDD's group is
            // kept, with the single name OverVoltage.
            context.GetAlarmSessions(new[] { "VDD", "IO0" }, "OverVoltage,NoSuchAlarm", out ulong[] alarmSessions, out string[] channelLists, out string[] alarmNameLists);
            Assert.Equal(new[] { context.GetNIDCPowerAlarmSession(100) }, alarmSessions);
            Assert.Equal(new[] { "SMU1/0,SMU1/1" }, channelLists);
            Assert.Equal(new[] { "OverVoltage" }, alarmNameLists);

            // When none of the requested names is supported, the group is dropped entirely rather
            // than returned with an empty name list.
            context.GetAlarmSessions(new[] { "VDD" }, "NoSuchAlarm", out alarmSessions, out channelLists, out alarmNameLists);
            Assert.Empty(alarmSessions);
            Assert.Empty(channelLists);
        }

        [Fact]
        public void DCPowerSessionsWithoutAlarmSession_GiveNoAlarms()
        {
            IPinMapContext context = CreateWithDCPowerSessions(withAlarms: false);

            Assert.Equal(0UL, context.GetNIDCPowerAlarmSession(100));
            Assert.Empty(context.GetNIDCPowerAlarms());
            context.GetAlarmSessions(new[] { "VDD", "VSense" }, string.Empty, out ulong[] alarmSessions, out _, out _);
            Assert.Empty(alarmSessions);
        }

        [Fact]
        public void QueryAlarms_SkipsMaskedAlarmsUntilUnmasked()
        {
            IPinMapContext context = CreateWithDCPowerSessions();
            ulong alarmSession = context.GetNIDCPowerAlarmSession(100);
            // Raised before masking, so the empty query shows a masked alarm is hidden, not
            // unrecorded.
            Accessor(context).RaiseAlarm(alarmSession, "SMU1/0", "OverCurrent");

            context.AlarmsInterface.DisableAlarms(new[] { alarmSession }, new[] { "SMU1/0" }, new[] { "OverCurrent" });
            Assert.Empty(Query(context, out _));

            // Unmasking brings back the stored alarm without raising it again; SMU1/0 reports as
            // VDD on site 0.
            context.AlarmsInterface.EnableAlarms(new[] { alarmSession }, new[] { "SMU1/0" }, new[] { "OverCurrent" });
            var alarm = Assert.Single(Query(context, out _));
            Assert.Equal(("OverCurrent", "VDD", 0), (alarm.AlarmName, alarm.PinName, alarm.SiteNumber));
        }

        [Fact]
        public void SiteContext_ReportsOnlyTheAlarmsOfItsOwnChannels()
        {
            IPinMapContext context = CreateWithDCPowerSessions();
            ulong alarmSession = context.GetNIDCPowerAlarmSession(100);
            Accessor(context).RaiseAlarm(alarmSession, "SMU1/0", "OverVoltage");
            Accessor(context).RaiseAlarm(alarmSession, "SMU1/1", "OverVoltage");
            // The site 1 context keeps the full context's alarm session but narrows the channel
            // list to its own site's channel.
            IPinMapContext site1 = context.GetSitePinMapContexts()[1];

            var info = site1.GetNIDCPowerAlarms()[0];
            Assert.Equal("SMU1/1", info.ChannelList);
            // One channel and one alarm name: the query answers from its first pass.
            var raised = site1.AlarmsInterface.QueryAlarms(new[] { alarmSession }, new[] { "OverVoltage" }, new[] { info.ChannelList }, new[] { info.PinSitePairs }, out _);

            var alarm = Assert.Single(raised);
            // Both channels carry OverVoltage, yet only SMU1/1, the channel of site 1, is
            // reported.
            Assert.Equal(("VDD", 1), (alarm.PinName, alarm.SiteNumber));
        }
    }
}
