using System;
using System.Diagnostics.CodeAnalysis;
namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Provides an empty measurement publisher.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EmptyMeasurementPublisher : MeasurementPublisherBase
    {
        /// <summary>
        /// Always throws <see cref="NotSupportedException"/>.
        /// </summary>
        public override double GetInputDataDouble(int siteNumberParam, string pinName, string inputDataId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws <see cref="NotSupportedException"/>.
        /// </summary>
        public override bool GetInputDataBoolean(int siteNumberParam, string pinName, string inputDataId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws <see cref="NotSupportedException"/>.
        /// </summary>
        public override string GetInputDataString(int siteNumberParam, string pinName, string inputDataId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws <see cref="NotSupportedException"/>.
        /// </summary>
        public override double GetPublishedDataAsDouble(int siteNumber, string pinName, string publishedDataId)
        {
            throw new NotSupportedException();
        }
    }
}
