/*
 * Holds the details of one alarm session: its handle, alarm names, channel list, pin-site pairs
 * and whether LabVIEW opened it, all set once by the constructor and read-only afterwards.
 */
using System.Collections.Generic;

namespace NationalInstruments.PinMapFramework;

internal class AlarmSessionInformation : IAlarmSessionInformation
{
    public AlarmSessionInformation(string[] alarmNames, ulong alarmSession, string channelList, IPinSitePairsByChannel pinSitePairs, bool sessionOpenedInLabVIEW)
    {
        // The array reference is kept as given, so later changes the caller makes to its elements
        // show through AlarmNames.
        AlarmNames = alarmNames;
        AlarmSession = alarmSession;
        ChannelList = channelList;
        PinSitePairs = pinSitePairs;
        SessionOpenedInLabView = sessionOpenedInLabVIEW;
    }

    public ulong AlarmSession { get; }

    public IList<string> AlarmNames { get; }

    public string ChannelList { get; }

    public IPinSitePairsByChannel PinSitePairs { get; }

    public bool SessionOpenedInLabView { get; }
}
