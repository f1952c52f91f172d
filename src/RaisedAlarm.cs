/*
 * Holds one alarm raised on one pin at one site as read-only values set at construction; the
 * second constructor copies the pin name and site number from a pin-site pair.
 */
namespace NationalInstruments.PinMapFramework
{
    public class RaisedAlarm : IRaisedAlarm
    {
        public RaisedAlarm(string alarmName, string pinName, int siteNumber)
        {
            AlarmName = alarmName;
            PinName = pinName;
            SiteNumber = siteNumber;
        }

        public RaisedAlarm(string alarmName, IPinSitePair pinSitePair)
            : this(alarmName, pinSitePair.PinName, pinSitePair.SiteNumber)
        {
        }

        public string AlarmName { get; }
        public string PinName { get; }
        public int SiteNumber { get; }
    }
}
