using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace NationalInstruments.PinMapFramework;

/// <summary>
/// The SystemPin class represents a system pin.
/// </summary>
public class SystemPin : Pin
{
    /// <summary>
    /// Returns the sites to which the pin is associated in the pin map.
    /// </summary>
    public override ICollection<Site> Sites
    {
        get { return mSites.AsReadOnly(); }
    }

    private List<Site> mSites = new();

    /// <summary>
    /// Registers itself with each site; a site that already has a system pin of this name throws.
    /// </summary>
    internal SystemPin(PinDefinition definition, IEnumerable<Site> sites) : base(definition)
    {
        mSites = sites.ToList();
        foreach (Site site in mSites)
        {
            site.AddSystemPin(this);
        }
    }

    [ExcludeFromCodeCoverage]
    internal SystemPin()
    {
        // This empty constructor is required for unit testing
    }
}
