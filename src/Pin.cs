using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Represents a pin on the PinMap tester.
    /// </summary>
    public abstract class Pin
    {
        /// <summary>
        /// Gets the collection of sites on which this pin operates.
        /// </summary>
        public abstract ICollection<Site> Sites { get; }

        /// <summary>
        /// Gets the name of this pin.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return PinDefinition.Name;
            }
        }

        /// <summary>
        /// Gets the definition of this pin.
        /// </summary>
        public virtual PinDefinition PinDefinition { get; private set; }

        /// <summary>
        /// Gets the channel to which this pin is connected.
        /// </summary>
        public virtual Channel Channel { get; internal set; }

        /// <summary>
        /// Gets the multiplexer route betwen the FPGA and the PXI internal connection point.
        /// </summary>
        public virtual MultiplexerRoute MultiplexerRoute { get; internal set; }
        /// <summary>
        /// Gets the switch executive virtual device for this connection.
        /// </summary>
        public virtual SwitchExecutiveVirtualDevice SwitchExecutiveVirtualDevice { get; internal set; }

        /// <summary>
        /// Gets the connection deembedding file for the connection between the PXI internal connection point and the PinMap connector.
        /// </summary>
        public virtual ConnectionDeembeddingFile ConnectionDeembeddingFile { get; internal set; }

        [ExcludeFromCodeCoverage]
        internal Pin()
        {
        }

        [ExcludeFromCodeCoverage]
        internal Pin(PinDefinition definition)
        {
            PinDefinition = definition;
        }
    }
}
