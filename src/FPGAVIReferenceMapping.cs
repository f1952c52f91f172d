/*
 * Carries an FPGA VI reference for a named instrument and applies it to a channel map.
 * ApplyToChannelMap looks up the instrument by name and writes the reference through whichever of
 * the two supported instrument types it matches. The two checks are independent, and an instrument
 * of neither type is left unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NationalInstruments.PinMapFramework.Properties;
namespace NationalInstruments.PinMapFramework
{
    [Serializable]
    internal class FPGAVIReferenceMapping : IInstrumentSessionMapping
    {
        public string InstrumentName { get; private set; }
        public ulong FpgaVIReference { get; private set; }
        public AlarmInfo RegisteredAlarmInfo { get; private set; }
        public FPGAVIReferenceMapping(string instrumentName, ulong fpgaVIReference, AlarmInfo alarmInfo)
        {
            InstrumentName = instrumentName;
            FpgaVIReference = fpgaVIReference;
            RegisteredAlarmInfo = alarmInfo;
        }
        public void ApplyToChannelMap(ChannelMap channelMap)
        {
            Instrument instrument = channelMap.TesterConfiguration.GetInstrument(InstrumentName);
            var fpgaInstrument = instrument as FPGAInstrument;
            if (fpgaInstrument != null)
            {
                fpgaInstrument.FPGAVIReference = FpgaVIReference;
            }
            var modelBasedInstrument = instrument as NIModelBasedInstrument;
            if (modelBasedInstrument != null)
            {
                modelBasedInstrument.SetFPGAVIReference(FpgaVIReference);
            }
        }
    }
}
