using System;
using System.Linq;
using NationalInstruments;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Base class of the measurement publishers that the context sends each result through.
    /// By default, each Publish method writes one line per result to standard output; override them to publish elsewhere.
    /// </summary>
    public abstract class MeasurementPublisherBase
    {
        /// <summary>
        /// Publishes a double measurement of a pin on a site.
        /// </summary>
        public virtual void PublishDouble(int siteNumber, string pinName, string publishedDataId, double measurement)
        {
            WritePinResult(siteNumber, pinName, publishedDataId, measurement);
        }

        /// <summary>
        /// Publishes a Boolean measurement of a pin on a site.
        /// </summary>
        public virtual void PublishBool(int siteNumber, string pinName, string publishedDataId, bool measurement)
        {
            WritePinResult(siteNumber, pinName, publishedDataId, measurement);
        }

        /// <summary>
        /// Publishes a string measurement of a pin on a site.
        /// </summary>
        public virtual void PublishString(int siteNumber, string pinName, string publishedDataId, string measurement)
        {
            WritePinResult(siteNumber, pinName, publishedDataId, measurement);
        }

        /// <summary>
        /// Publishes a double measurement of a site to a TestStand variable.
        /// </summary>
        public virtual void PublishDoubleToTestStandVariable(int siteNumber, string expression, double measurement)
        {
            WriteVariableResult(siteNumber, expression, measurement);
        }

        /// <summary>
        /// Publishes a Boolean measurement of a site to a TestStand variable.
        /// </summary>
        public virtual void PublishBoolToTestStandVariable(int siteNumber, string expression, bool measurement)
        {
            WriteVariableResult(siteNumber, expression, measurement);
        }

        /// <summary>
        /// Publishes a string measurement of a site to a TestStand variable.
        /// </summary>
        public virtual void PublishStringToTestStandVariable(int siteNumber, string expression, string measurement)
        {
            WriteVariableResult(siteNumber, expression, measurement);
        }

        /// <summary>
        /// Publishes the history RAM information of one failed cycle on a site.
        /// </summary>
        public virtual void PublishHistoryRamCycleInformation(int siteNumber, string publishedDataId, IHistoryRamCycleInformation historyRamCycleInformation)
        {
            Console.WriteLine(
                "Site {0}, Id {1}: Pattern {2}, TimeSet {3}, Vector {4}, Cycle {5}, ExpectedPinStates [{6}], ActualPinStates [{7}], PerPinPassFail [{8}]",
                siteNumber,
                publishedDataId,
                historyRamCycleInformation.PatternName,
                historyRamCycleInformation.TimeSetName,
                historyRamCycleInformation.VectorNumber,
                historyRamCycleInformation.CycleNumber,
                FormatPinData(historyRamCycleInformation.ExpectedPinStates),
                FormatPinData(historyRamCycleInformation.ActualPinStates),
                FormatPinData(historyRamCycleInformation.PerPinPassFail));
        }

        /// <summary>
        /// Publishes the names of the pins that the history RAM cycle information of a site corresponds to.
        /// </summary>
        public virtual void PublishPinNamesForHistoryRamCycleInformation(int siteNumber, string publishedDataId, string[] pinNames)
        {
            Console.WriteLine("Site {0}, Id {1}: HistoryRamPinNames [{2}]", siteNumber, publishedDataId, string.Join(", ", pinNames));
        }

        /// <summary>
        /// Gets the double input data of a pin on a site.
        /// </summary>
        public abstract double GetInputDataDouble(int siteNumberParam, string pinName, string inputDataId);

        /// <summary>
        /// Gets the Boolean input data of a pin on a site.
        /// </summary>
        public abstract bool GetInputDataBoolean(int siteNumberParam, string pinName, string inputDataId);

        /// <summary>
        /// Gets the string input data of a pin on a site.
        /// </summary>
        public abstract string GetInputDataString(int siteNumberParam, string pinName, string inputDataId);

        /// <summary>
        /// Gets the data published for a pin on a site, as a double.
        /// </summary>
        public abstract double GetPublishedDataAsDouble(int siteNumber, string pinName, string publishedDataId);

        private static void WritePinResult(int siteNumber, string pinName, string publishedDataId, object measurement)
        {
            Console.WriteLine("Site {0}, Pin {1}, Id {2}: {3}", siteNumber, pinName, publishedDataId, measurement);
        }

        private static void WriteVariableResult(int siteNumber, string expression, object measurement)
        {
            Console.WriteLine("Site {0}, Variable {1}: {2}", siteNumber, expression, measurement);
        }

        // Each pin's data is joined with spaces, and the pins are separated by commas.
        private static string FormatPinData<T>(IIndexedPinData<T> pinData)
        {
            return string.Join(", ", Enumerable.Range(0, pinData.NumberOfPins).Select(pinIndex => string.Join(" ", pinData.GetPinData(pinIndex))));
        }
    }
}
