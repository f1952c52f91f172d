using System.Collections.Generic;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// A filter of site numbers. Useful for filtering out disabled sites.
    /// </summary>
    public class SiteFilter : ISiteFilter
    {
        /// <summary>
        /// The collection is held by reference, not copied, so later changes by the caller change
        /// which sites are valid.
        /// </summary>
        private readonly ICollection<int> mValidSites;

        /// <summary>
        /// Creates an instance of SiteFilter given a list of valid site numbers.
        /// </summary>
        /// <param name="validSites">The valid site numbers.</param>
        public SiteFilter(ICollection<int> validSites)
        {
            // A null collection is not rejected here; it would fail on the first validity check.
            mValidSites = validSites;
        }

        /// <summary>
        /// Checks if a given site number is valid.
        /// </summary>
        /// <param name="siteNumber">The site number being checked.</param>
        /// <returns>True if site is valid. Otherwise, false.</returns>
        public bool IsSiteValid(int siteNumber)
        {
            return mValidSites.Contains(siteNumber);
        }

        /// <summary>
        /// Attempts to convert a site number string to an int value.
        /// </summary>
        /// <param name="siteString">The site number being converted.</param>
        /// <param name="siteNumber">When this method returns, contains the converted int.</param>
        /// <returns>True if site number string is valid. Otherwise, false.</returns>
        public bool TryGetSite(string siteString, out int siteNumber)
        {
            // Parsing uses int.TryParse with the current culture, so surrounding whitespace and a
            // leading sign are accepted.
            if (int.TryParse(siteString, out siteNumber))
            {
                if (IsSiteValid(siteNumber))
                {
                    return true;
                }

                // A parsable but filtered-out site is reset to 0 so callers never see a rejected
                // number alongside a false result.
                siteNumber = 0;
            }

            return false;
        }
    }
}
