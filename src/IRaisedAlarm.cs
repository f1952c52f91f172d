namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// An alarm raised for one pin on one site.
    /// </summary>
    public interface IRaisedAlarm
    {
        /// <summary>Gets the name of the alarm.</summary>
        string AlarmName { get; }

        /// <summary>Gets the name of the pin.</summary>
        string PinName { get; }

        /// <summary>Gets the site number.</summary>
        int SiteNumber { get; }
    }
}
