using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// A relay that may exist one or more times per site.
    /// </summary>
    public class SiteRelay : Relay
    {
        internal SiteRelay(RelayDefinition definition, Site site)
            : base(definition)
        {
            Site = site;
        }

        /// <summary>
        /// Gets the sites associated with this relay.
        /// </summary>
        public override ICollection<Site> Sites
        {
            get
            {
                // Returns a new one-element array on each call, so callers cannot alter the
                // relay's site through it.
                return new[] { Site };
            }
        }

        /// <summary>
        /// Gets the site associated with this relay.
        /// </summary>
        public virtual Site Site { get; private set; }

        [ExcludeFromCodeCoverage]
        internal SiteRelay()
        {
        }
    }
}
