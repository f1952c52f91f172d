/*
 * Maps an instrument type id to the function that builds the error text used when a pin's
 * instrument has no session or task set. A caller looks up a formatter by type id through
 * GetFormatNoSessionErrorMessage and then applies it to a pin. Each formatter reads the pin's
 * channel and instrument, and in some cases the channel group, and fills in a resource string.
 * Type ids missing from the table fall back to a generic channel-group message, while two listed
 * ids map to null.
 */
using NationalInstruments.PinMapFramework.Properties;
using System;
using System.Collections.Generic;

namespace NationalInstruments.PinMapFramework
{
    internal class InstrumentData
    {
        /// <summary>
        /// Keys are matched with the default string comparer, so lookup is exact and
        /// case-sensitive: "niDCPower" is found, but "nidcpower" falls through to the custom
        /// formatter. The three RF ids share one formatter, and "niRFPM" and "ni5530RFPortModule"
        /// store null.
        /// </summary>
        private static readonly Dictionary<string, InstrumentData> InstrumentDataDictionary = new Dictionary<string, InstrumentData>
        {
            {
                "niHSDIO", new InstrumentData
                {
                    FormatNoSessionErrorMessage = FormatNIHSDIONoSessionErrorMessage
                }
            },
            {
                "niDCPower", new InstrumentData
                {
                    FormatNoSessionErrorMessage = FormatNIDCPowerNoSessionErrorMessage
                }
            },
            {
                "niDigitalPattern", new InstrumentData
                {
                    FormatNoSessionErrorMessage = FormatNIDigitalPatternNoSessionErrorMessage
                }
            },
            {
                "niRFmx", new InstrumentData
                {
                    FormatNoSessionErrorMessage = FormatNIRFNoSessionErrorMessage
                }
            },
            {
                "niRFPM", new InstrumentData
                {
                    FormatNoSessionErrorMessage = null
                }
            },
            {
                "niRFSA", new InstrumentData
                {
                    FormatNoSessionErrorMessage = FormatNIRFNoSessionErrorMessage
                }
            },
            {
                "niRFSG", new InstrumentData
                {
                    FormatNoSessionErrorMessage = FormatNIRFNoSessionErrorMessage
                }
            },
            {
                "niDMM", new InstrumentData
                {
                    FormatNoSessionErrorMessage = FormatNIDmmNoSessionErrorMessage
                }
            },
            {
                "niScope", new InstrumentData
                {
                    FormatNoSessionErrorMessage = FormatNIScopeNoSessionErrorMessage
                }
            },
            {
                "niFGen", new InstrumentData
                {
                    FormatNoSessionErrorMessage = FormatNIFGenNoSessionErrorMessage
                }
            },
            {
                "niDAQmx", new InstrumentData
                {
                    FormatNoSessionErrorMessage = FormatNIDAQmxNoTaskErrorMessage
                }
            },
            {
                "ni5530RFPortModule", new InstrumentData
                {
                    FormatNoSessionErrorMessage = null
                }
            },
            {
                "niRelayDriver", new InstrumentData
                {
                    FormatNoSessionErrorMessage = FormatNIRelayDriverNoSessionErrorMessage
                }
            }
        };

        /// <summary>
        /// Takes the pin whose instrument lacks a session and returns the finished message; null
        /// for entries that have no message.
        /// </summary>
        public Func<Pin, string> FormatNoSessionErrorMessage { get; set; }

        /// <summary>
        /// Returns the table's formatter for a known id, which may be null, and the channel-group
        /// formatter for any unknown id. A null instrumentTypeId makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        internal static Func<Pin, string> GetFormatNoSessionErrorMessage(string instrumentTypeId)
        {
            if (InstrumentDataDictionary.ContainsKey(instrumentTypeId))
            {
                return InstrumentDataDictionary[instrumentTypeId].FormatNoSessionErrorMessage;
            }

            // An unknown id never yields null, unlike the two null entries in the table.
            return FormatCustomNoSessionErrorMessage;
        }

        /// <summary>
        /// Like most formatters here, this one names only the instrument, so every pin on the same
        /// instrument gets the same text.
        /// </summary>
        private static string FormatNIDigitalPatternNoSessionErrorMessage(Pin pin)
        {
            return string.Format(ErrorMessages.NoSessionSetNIDigitalPatternInstrumentErrorMessage, pin.Channel.Instrument.Name);
        }

        /// <summary>
        /// The only formatter that also reads pin.Channel.ChannelGroup, so the channel must have a
        /// group set or the Id access throws.
        /// </summary>
        private static string FormatCustomNoSessionErrorMessage(Pin pin)
        {
            return string.Format(ErrorMessages.NoSessionSetChannelGroupErrorMessage, pin.Channel.Instrument.Name, pin.Channel.ChannelGroup.Id);
        }

        private static string FormatNIHSDIONoSessionErrorMessage(Pin pin)
        {
            return string.Format(ErrorMessages.NoSessionSetNIHSDIOInstrumentErrorMessage, pin.Channel.Instrument.Name);
        }

        /// <summary>
        /// Shared by the "niRFmx", "niRFSA" and "niRFSG" entries, so their messages differ only by
        /// instrument name.
        /// </summary>
        private static string FormatNIRFNoSessionErrorMessage(Pin pin)
        {
            return string.Format(ErrorMessages.NoSessionSetNIRFInstrumentErrorMessage, pin.Channel.Instrument.Name);
        }

        /// <summary>
        /// Chosen only for the "niDCPower" key; the cast below throws InvalidCastException if the
        /// pin's instrument is any other type.
        /// </summary>
        private static string FormatNIDCPowerNoSessionErrorMessage(Pin pin)
        {
            NIDCPowerInstrument dcPowerInstrument = (NIDCPowerInstrument)pin.Channel.Instrument;
            // A legacy definition is reported per channel, by instrument name and channel id;
            // otherwise the message names the group by OriginalGroupName and then the instrument
            // name.
            if (dcPowerInstrument.LegacyInstrumentDefinition)
            {
                return string.Format(ErrorMessages.NoSessionSetDCPowerChannelErrorMessage,
                    pin.Channel.Instrument.Name, pin.Channel.Id);
            }
            else
            {
                return string.Format(ErrorMessages.NoSessionSetDCPowerChannelGroupErrorMessage, dcPowerInstrument.OriginalGroupName, dcPowerInstrument.Name);
            }
        }

        private static string FormatNIDmmNoSessionErrorMessage(Pin pin)
        {
            return string.Format(ErrorMessages.NoSessionSetNIDmmInstrumentErrorMessage, pin.Channel.Instrument.Name);
        }

        private static string FormatNIScopeNoSessionErrorMessage(Pin pin)
        {
            return string.Format(ErrorMessages.NoSessionSetNIScopeInstrumentErrorMessage, pin.Channel.Instrument.Name);
        }

        private static string FormatNIFGenNoSessionErrorMessage(Pin pin)
        {
            return string.Format(ErrorMessages.NoSessionSetNIFGenInstrumentErrorMessage, pin.Channel.Instrument.Name);
        }

        /// <summary>
        /// The DAQmx entry uses a task message rather than a session message, filled with the
        /// task's instrument name.
        /// </summary>
        private static string FormatNIDAQmxNoTaskErrorMessage(Pin pin)
        {
            return string.Format(ErrorMessages.NoTaskSetNIDAQmxTaskErrorMessage, pin.Channel.Instrument.Name);
        }

        /// <summary>
        /// Fills the relay driver module message with the instrument name only.
        /// </summary>
        private static string FormatNIRelayDriverNoSessionErrorMessage(Pin pin)
        {
            return string.Format(ErrorMessages.NoSessionSetNIRelayDriverModuleErrorMessage,
                pin.Channel.Instrument.Name);
        }
    }
}
