using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
namespace NationalInstruments.PinMapFramework
{
	/// <summary>
	/// A DUT pin on the tester associated with a given site.
	/// </summary>
	public class DUTPin : Pin
	{
		/// <summary>
		/// Binds the pin to exactly one site for its whole lifetime; the setter is private.
		/// </summary>
		internal DUTPin(PinDefinition definition, Site site)
			: base(definition)
		{
			Site = site;
		}

		/// <summary>
		/// Gets the sites associated with this pin.
		/// </summary>
		public override ICollection<Site> Sites
		{
			get
			{
				// Returns a new one-element array on each call, so changes made to the result
				// never affect the pin.
				return new[] { Site };
			}
		}

		/// <summary>
		/// Gets the site associated with this pin.
		/// </summary>
		public virtual Site Site { get; private set; }
		
		[ExcludeFromCodeCoverage]
		internal DUTPin()
		{

		}
	}
}
