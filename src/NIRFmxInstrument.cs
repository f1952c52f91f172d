namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Names the niRFmx instrument type, whose sessions the RF signal analyzer channel groups
    /// (RFSA, VST and RFPM) also accept.
    /// </summary>
    public static class NIRFmxInstrument
    {
        /// <summary>
        /// The id of this instrument's type.
        /// </summary>
        public const string TypeIdName = "niRFmx";
    }
}
