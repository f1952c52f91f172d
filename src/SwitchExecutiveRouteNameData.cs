using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PinMapFramework;

/// <summary>
/// Gives each switchable pin a site-independent index, so that route names do not depend on actual
/// site numbers.
/// </summary>
internal class SwitchExecutiveRouteNameData
{
    public static SwitchExecutiveRouteNameData CreateCachedDataForSwitchExecutiveRouteNames(ChannelMap allSitesChannelMap)
    {
        SwitchExecutiveRouteNameData data = new();

        // In order to be Site agnostic, the index of the original site in the linked site number list
        // is determined and stored to be used later as part of route names
        // We need to iterate over all switchable pins and their original sites
        foreach (Site site in allSitesChannelMap.Sites)
        {
            foreach (string pinName in allSitesChannelMap.PinNames)
            {
                // Only switchable pins need to be considered
                if (site.GetPins(pinName).Any(pin => pin.SwitchExecutiveVirtualDevice != null))
                {
                    IList<int> linkedSiteNumbers = site.GetLinkedSiteNumbers(new[] { pinName });
                    // The index is the site's position in its ascending linked list; for example,
                    // sites 2 and 5 tied through a pin give indices 0 and 1.
                    data.mIndexInOriginalSubsystemByPinAndSite[new Tuple<int, string>(site.SiteNumber, pinName)] = linkedSiteNumbers.IndexOf(site.SiteNumber);
                }
            }
        }
        return data;
    }

    public string GetRouteName(string pinName, int siteNumber, string instrumentTypeId)
    {
        // Example: pin "A", index 1 and type "niDigital" give "A_1-niDigital". A pin and site pair
        // not cached above throws KeyNotFoundException.
        return $"{pinName}_{mIndexInOriginalSubsystemByPinAndSite[new Tuple<int, string>(siteNumber, pinName)]}-{instrumentTypeId}";
    }

    private Dictionary<Tuple<int, string>, int> mIndexInOriginalSubsystemByPinAndSite = new();
}
