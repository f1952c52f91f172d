namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Class containing relay information
    /// Object for each relay present under 'Relays' section of endpoint specification in Pin Map file
    /// </summary>
    public class RelayAndStateData
    {
        /// <summary>
        /// Relay Name
        /// </summary>
        public string Relay { get; set; }
        /// <summary>
        /// RelayStates requirement
        /// </summary>
        public RelayState State { get; set; }
        /// <summary>
        /// Constructor for the object
        /// </summary>
        /// <param name="relay">Relay name present under 'Name' tag</param>
        /// <param name="position">Relay state present under 'Position' tag</param>
        public RelayAndStateData(string relay, RelayState position)
        {
            // Both values are stored as given, and the relay name is not validated here.
            Relay = relay;
            State = position;
        }
    }
}
