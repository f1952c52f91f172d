using System;
namespace NationalInstruments.PinMapFramework
{
	/// <summary>
	/// Combines the site number, pin name, and measurement Id into a single tuple.
	/// </summary>
	public class MeasurementIdentifier : Tuple<int, string, string>
	{
		/// <summary>
		/// Creates a new measurement identifier.
		/// </summary>
		public MeasurementIdentifier(int siteNumber, string pinName, string measurementId)
		 : base(siteNumber, pinName, measurementId)
		{
		}
	}
}
