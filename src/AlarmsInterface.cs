/*
 * Wraps a low-level alarms accessor so that alarm sessions can be registered, cleared, queried,
 * masked and unmasked in batches. The batch methods take parallel arrays indexed by session
 * position: the alarm session, a comma-separated alarm name list and a comma-separated channel
 * list, plus pin-site mappings for queries. Per-session accessor calls run under Parallel.For, and
 * sessions the accessor reports as invalid are gathered into a concurrent set. QueryAlarms first
 * checks each session coarsely in parallel, then re-queries sessions that raised an alarm one
 * channel and alarm at a time to attribute them to pins and sites.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NationalInstruments.PinMapFramework
{
    public class AlarmsInterface : IAlarmsInterface
    {
        readonly ILowLevelAlarmsAccessor mAlarmsLowLevelAccessor;

        public AlarmsInterface(ILowLevelAlarmsAccessor alarmsAccessor)
        {
            mAlarmsLowLevelAccessor = alarmsAccessor;
        }

        /// <summary>
        /// Returns the accessor's comma-separated alarm list as trimmed names, or an empty array
        /// when the native library cannot be loaded.
        /// </summary>
        public string[] GetSupportedAlarmNames(string instrumentName)
        {
            try 
            {
                mAlarmsLowLevelAccessor.GetSupportedAlarms(instrumentName, out string c_supportedAlarmsList);
                // Empty entries are removed before trimming, so "A, ,B" yields "A", "" and "B",
                // while "A,,B" yields "A" and "B".
                return c_supportedAlarmsList.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                       .Select(alarmName => alarmName.Trim()).ToArray();
            }
            catch (DllNotFoundException)
            {
                // The low level driver does not exist for some instruments
                return new string[0];
            }
        }

        /// <summary>
        /// The returned handle is the alarm session that the other methods of this class take in
        /// their session arrays.
        /// </summary>
        public ulong GetAlarmSession(ulong instrumentSession, string driverPrefix)
        {
            mAlarmsLowLevelAccessor.RegisterDriverSession(instrumentSession, driverPrefix, out ulong alarmSession);
            return alarmSession;
        }

        /// <summary>
        /// Sessions are released one after another in array order, and an exception from the
        /// accessor stops the loop.
        /// </summary>
        public void UnregisterAlarms(ulong[] alarmSessions)
        {
            foreach (var alarmSession in alarmSessions)
            {
                mAlarmsLowLevelAccessor.UnregisterDriverSession(alarmSession);
            }
        }

        /// <summary>
        /// All three arrays are read at the same index, so they must be at least as long as
        /// alarmSessions.
        /// </summary>
        public void ClearAlarms(ulong[] alarmSessions, string[] alarmNameLists, string[] channelLists, out IList<ulong> invalidAlarmSessions)
        {
            // Used as a thread-safe set where the byte value is ignored, so a session reported
            // invalid more than once, or listed twice, appears only once.
            var invalidSessionDictionary = new ConcurrentDictionary<ulong, byte>();
            
            Parallel.For(0, alarmSessions.Length, sessionIndex =>
            {
                // The accessor takes the channel list before the alarm names, the reverse of this
                // method's parameter order.
                mAlarmsLowLevelAccessor.ClearAlarms(alarmSessions[sessionIndex], channelLists[sessionIndex], alarmNameLists[sessionIndex],
                                       out bool c_isInvalidSession);
                if (c_isInvalidSession)
                {
                    invalidSessionDictionary[alarmSessions[sessionIndex]] = 0;
                }
            });
            // The list order comes from the dictionary and does not follow session order.
            invalidAlarmSessions = invalidSessionDictionary.Keys.ToList();
        }

        public IList<IRaisedAlarm> QueryAlarms(ulong[] alarmSessions, 
                                               string[] alarmNameLists,
                                               string[] channelLists, 
                                               IPinSitePairsByChannel[] pinSitePairs, 
                                               out IList<ulong> invalidAlarmSessions)
        {
            var invalidSessionDictionary = new ConcurrentDictionary<ulong, byte>();

            // Each parallel iteration writes only its own slot, so no locking is needed.
            var anyAlarmsRaisedPerSession = new bool[alarmSessions.Length];

            var raisedAlarms = new List<IRaisedAlarm>();
            // Iterations only ever set this flag to true, so concurrent writes agree, and the
            // per-channel pass is skipped when it stays false.
            bool anySessionRaisedAnAlarm = false;
            
            Parallel.For(0, alarmSessions.Length, sessionIndex =>
            {
                mAlarmsLowLevelAccessor.GetAlarmRaised(alarmSessions[sessionIndex], channelLists[sessionIndex], 
                                                       alarmNameLists[sessionIndex],
                                                       out bool c_isAlarmRaised, 
                                                       out bool c_isInvalidSession);
                if (c_isAlarmRaised)
                {
                    anySessionRaisedAnAlarm = true;
                    anyAlarmsRaisedPerSession[sessionIndex] = true;
                }
                if (c_isInvalidSession)
                {
                    invalidSessionDictionary[alarmSessions[sessionIndex]] = 0;
                }
            });

            // Parallel.For has returned, so every flag written by the iterations is visible here.
            if (anySessionRaisedAnAlarm)
            {
                for (int sessionIndex = 0; sessionIndex < alarmSessions.Length; sessionIndex++)
                {
                    if (anyAlarmsRaisedPerSession[sessionIndex])
                    {
                        // Splitting keeps spaces and empty entries, so each name and channel is
                        // passed back to the accessor as written.
                        var alarmNameList = alarmNameLists[sessionIndex].Split(',');
                        var channelList = channelLists[sessionIndex].Split(',');
                        var numberOfChannels = channelList.Length;
                        // With one alarm and one channel the coarse result is already exact, so no
                        // second query is made and every pin-site pair on channel 0 gets the
                        // alarm.
                        if (alarmNameList.Length == 1 && numberOfChannels == 1)
                        {
                            // Handle instruments that don't have alarms defined per channel
                            foreach (var pinSitePair in pinSitePairs[sessionIndex].GetPinSitePairsForChannel(0))
                            {
                                raisedAlarms.Add(new RaisedAlarm(alarmNameList[0], pinSitePair));
                            }
                        }
                        else
                        {
                            // Otherwise every channel and alarm pair is queried separately, for
                            // example 2 channels and 3 alarms give 6 calls. The channel's position
                            // in the comma list selects its pin-site pairs.
                            for (int channelIndex = 0; channelIndex < numberOfChannels; channelIndex++)
                            {
                                foreach (var alarmName in alarmNameList)
                                {
                                    mAlarmsLowLevelAccessor.GetAlarmRaised(alarmSessions[sessionIndex], channelList[channelIndex], alarmName,
                                                                           out bool c_isAlarmRaised, out bool c_isInvalidSession);
                                    if (c_isAlarmRaised)
                                    {
                                        foreach (var pinSitePair in pinSitePairs[sessionIndex].GetPinSitePairsForChannel(channelIndex))
                                        {
                                            raisedAlarms.Add(new RaisedAlarm(alarmName, pinSitePair));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Raised alarms are ordered by session, then channel, then alarm name.
            invalidAlarmSessions = invalidSessionDictionary.Keys.ToList();
            return raisedAlarms;
        }

        /// <summary>
        /// Masks the given alarms on the given channels of each session in parallel; EnableAlarms
        /// below unmasks them the same way.
        /// </summary>
        public void DisableAlarms(ulong[] alarmSessions, string[] channelLists, string[] alarmNameLists)
        {
            Parallel.For(0, alarmSessions.Length, sessionIndex =>
            {
                mAlarmsLowLevelAccessor.MaskAlarms(alarmSessions[sessionIndex], channelLists[sessionIndex], alarmNameLists[sessionIndex]);
            });
        }

        public void EnableAlarms(ulong[] alarmSessions, string[] channelLists, string[] alarmNameLists)
        {
            Parallel.For(0, alarmSessions.Length, sessionIndex =>
            {
                mAlarmsLowLevelAccessor.UnmaskAlarms(alarmSessions[sessionIndex], channelLists[sessionIndex], alarmNameLists[sessionIndex]);
            });
        }
    }
}
