namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// A filter which treats any valid site number as a valid site. Useful for testing.
    /// </summary>
    public class AllSitesAreValidSiteFilter : ISiteFilter
    {
        /// <summary>
        /// Checks if a given site number is valid.
        /// </summary>
        /// <param name="siteNumber">The site number being checked.</param>
        /// <returns>True.</returns>
        public bool IsSiteValid(int siteNumber)
        {
            // Every int, including negative numbers and zero, counts as a valid site here.
            return true;
        }

        /// <summary>
        /// Attempts to convert a site number string to an int value.
        /// </summary>
        /// <param name="siteString">The site number being converted.</param>
        /// <param name="siteNumber">When this method returns, contains the converted int.</param>
        /// <returns>True if site number string is valid. Otherwise, false.</returns>
        public bool TryGetSite(string siteString, out int siteNumber)
        {
            // Any string int.TryParse accepts is a site; on failure siteNumber is 0, which matches
            // SiteFilter's reset behavior.
            return int.TryParse(siteString, out siteNumber);
        }
    }
}
