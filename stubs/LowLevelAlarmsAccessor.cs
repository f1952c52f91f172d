// Stand-in for the instrument alarm driver (outside code, not on this machine): it keeps alarm
// sessions, masks and raised alarms in memory. Nothing raises an alarm by itself; a test raises one
// with RaiseAlarm.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// An in-memory alarm driver: registers driver sessions, hands out alarm sessions, and keeps the
    /// masked and raised alarms of each alarm session per channel and alarm name.
    /// </summary>
    public class InMemoryLowLevelAlarmsAccessor : ILowLevelAlarmsAccessor
    {
        /// <summary>The alarm names that every instrument of this stand-in supports.</summary>
        public const string SupportedAlarmsList = "OverTemperature,OverVoltage,OverCurrent";

        // AlarmsInterface calls in parallel, so every access goes under this lock.
        private readonly object mLock = new object();
        private readonly Dictionary<ulong, AlarmSessionState> mAlarmSessions = new Dictionary<ulong, AlarmSessionState>();
        // 0 means no alarm session to the callers, so handles start at 1.
        private ulong mLastAlarmSession;

        /// <inheritdoc/>
        public void RegisterDriverSession(ulong driverSession, string driverPrefix, out ulong alarmSession)
        {
            lock (mLock)
            {
                alarmSession = ++mLastAlarmSession;
                mAlarmSessions.Add(alarmSession, new AlarmSessionState());
            }
        }

        /// <inheritdoc/>
        public void UnregisterDriverSession(ulong alarmSession)
        {
            lock (mLock)
            {
                mAlarmSessions.Remove(alarmSession);
            }
        }

        /// <inheritdoc/>
        public void GetSupportedAlarms(string instrumentName, out string supportedAlarmsList)
        {
            supportedAlarmsList = SupportedAlarmsList;
        }

        /// <inheritdoc/>
        public void MaskAlarms(ulong alarmSession, string channelList, string alarmNameList)
        {
            lock (mLock)
            {
                if (mAlarmSessions.TryGetValue(alarmSession, out var state))
                {
                    state.Masked.UnionWith(GetChannelAlarmPairs(channelList, alarmNameList));
                }
            }
        }

        /// <inheritdoc/>
        public void UnmaskAlarms(ulong alarmSession, string channelList, string alarmNameList)
        {
            lock (mLock)
            {
                if (mAlarmSessions.TryGetValue(alarmSession, out var state))
                {
                    state.Masked.ExceptWith(GetChannelAlarmPairs(channelList, alarmNameList));
                }
            }
        }

        /// <inheritdoc/>
        public void GetAlarmRaised(ulong alarmSession, string channelList, string alarmNameList, out bool isAlarmRaised, out bool isInvalidSession)
        {
            lock (mLock)
            {
                isInvalidSession = !mAlarmSessions.TryGetValue(alarmSession, out var state);
                isAlarmRaised = !isInvalidSession
                    && GetChannelAlarmPairs(channelList, alarmNameList).Any(pair => state.Raised.Contains(pair) && !state.Masked.Contains(pair));
            }
        }

        /// <inheritdoc/>
        public void ClearAlarms(ulong alarmSession, string channelList, string alarmNameList, out bool isInvalidSession)
        {
            lock (mLock)
            {
                isInvalidSession = !mAlarmSessions.TryGetValue(alarmSession, out var state);
                if (!isInvalidSession)
                {
                    state.Raised.ExceptWith(GetChannelAlarmPairs(channelList, alarmNameList));
                }
            }
        }

        /// <summary>
        /// Raises an alarm on a channel of a registered alarm session, as the instrument would.
        /// </summary>
        /// <param name="alarmSession">The alarm session that RegisterDriverSession handed out.</param>
        /// <param name="channel">The channel, as it appears in the channel lists.</param>
        /// <param name="alarmName">The alarm name.</param>
        public void RaiseAlarm(ulong alarmSession, string channel, string alarmName)
        {
            lock (mLock)
            {
                if (!mAlarmSessions.TryGetValue(alarmSession, out var state))
                {
                    throw new ArgumentException($"Alarm session {alarmSession} is not registered.", nameof(alarmSession));
                }
                state.Raised.Add((channel.Trim(), alarmName.Trim()));
            }
        }

        private static IEnumerable<(string Channel, string AlarmName)> GetChannelAlarmPairs(string channelList, string alarmNameList)
        {
            var alarmNames = SplitList(alarmNameList);
            return SplitList(channelList).SelectMany(channel => alarmNames.Select(alarmName => (channel, alarmName)));
        }

        // Splits as AlarmsInterface does, so an empty list is one empty channel or name.
        private static string[] SplitList(string list)
        {
            return list.Split(',').Select(item => item.Trim()).ToArray();
        }

        private class AlarmSessionState
        {
            public HashSet<(string Channel, string AlarmName)> Raised { get; } = new HashSet<(string Channel, string AlarmName)>();

            public HashSet<(string Channel, string AlarmName)> Masked { get; } = new HashSet<(string Channel, string AlarmName)>();
        }
    }
}
