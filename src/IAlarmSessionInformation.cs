using System.Collections.Generic;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// One alarm session: its alarm names, its channel list and the pins and sites on each channel.
    /// </summary>
    public interface IAlarmSessionInformation
    {
        /// <summary>Gets the alarm session.</summary>
        ulong AlarmSession { get; }

        /// <summary>Gets the alarm names.</summary>
        IList<string> AlarmNames { get; }

        /// <summary>Gets the comma-separated channel list.</summary>
        string ChannelList { get; }

        /// <summary>Gets the pins and sites connected to each channel of the channel list.</summary>
        IPinSitePairsByChannel PinSitePairs { get; }

        /// <summary>Gets whether the session was opened in LabVIEW.</summary>
        bool SessionOpenedInLabView { get; }
    }
}
