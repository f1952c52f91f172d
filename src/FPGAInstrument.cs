using NationalInstruments.PinMapFramework.Properties;
using System;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// FPGA for NI-RIO instrument class
    /// </summary>
    public class FPGAInstrument : Instrument
    {
        /// <summary>
        /// Gets the description of the instrument.
        /// </summary>
        public override string Description
        {
            get { return ErrorMessages.InstrumentDescriptionFPGA; }
        }

        /// <summary>
        /// Gets the vi file path of the FPGA.
        /// </summary>
        public virtual string FPGAFilePath { get; private set; }

        /// <summary>
        /// Gets and sets the VI reference of the opened FPGA.
        /// </summary>
        public virtual ulong? FPGAVIReference { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FPGAInstrument"/> class.
        /// </summary>
        /// <param name="instrumentName">Name of the instrument.</param>
        /// <param name="fpgaFilePath">The FPGA vi file name.</param>
        /// <exception cref="ArgumentNullException">
        /// The instrumentName is <see langword="null"/>
        /// or
        /// The fpgaFilePath is <see langword="null"/>
        /// </exception>
        /// <exception cref="PinMapException">
        /// instrumentName is <see langword="null" />, an empty string, or contains only spaces
        /// or
        /// The instrument name cannot contain the '/' character: ' + instrumentName + '
        /// </exception>
        internal FPGAInstrument(string instrumentName, string fpgaFilePath) : base(instrumentName)
        {
            // The path is stored as given; no null check is made here.
            FPGAFilePath = fpgaFilePath;
        }

        /// <summary>
        /// Clears all the session that were being held by this Instrument.
        /// </summary>
        internal override void ClearSessionData()
        {
            base.ClearSessionData();
            // The base clears its sessions first, then the FPGA reference is dropped so a stale
            // handle is not reused.
            FPGAVIReference = null;
        }

        // Required for serialization
        public FPGAInstrument()
        {
        }

        /// <summary>
        /// Rebuilds the instrument from saved state; FPGAFilePath is not set by this constructor.
        /// </summary>
        internal FPGAInstrument(InstrumentState state) : base(state)
        {
        }
    }
}
