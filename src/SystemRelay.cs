using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace NationalInstruments.PinMapFramework;

/// <summary>
/// The SystemRelay class represents a relay that is system specific.
/// </summary>
public class SystemRelay : Relay
{
    /// <summary>
    /// Returns the sites to which the relay is associated in the pin map.
    /// </summary>
    public override ICollection<Site> Sites
    {
        get { return mSites.AsReadOnly(); }
    }

    private List<Site> mSites = new();

    /// <summary>
    /// Registers itself with each site; a site that already has a system relay of this name throws,
    /// so the site list must not repeat a site.
    /// </summary>
    internal SystemRelay(RelayDefinition definition, IEnumerable<Site> sites) : base(definition)
    {
        mSites = sites.ToList();
        foreach (Site site in mSites)
        {
            site.AddSystemRelay(this);
        }
    }

    [ExcludeFromCodeCoverage]
    internal SystemRelay()
    {
        // This empty constructor is required for unit testing
    }
}
