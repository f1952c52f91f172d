using System.Collections.Generic;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>Specifies the information about a relay configuration.</summary>
    public class RelayConfiguration
    {
        /// <summary>
        /// Gets or sets the collection relay positions that belong to the relay configuration
        /// </summary>
        public IEnumerable<RelayAndStateData> RelayPositions { get; set; }

        /// <summary>
        /// Gets or sets the name of relay configuration.
        /// </summary>
        public string Name { get; set; }
    }
}
