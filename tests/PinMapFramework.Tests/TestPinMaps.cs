using System.IO;

namespace NationalInstruments.PinMapFramework.Tests
{
    /// <summary>Creates contexts from the pin maps beside the tests, or from edited copies of them.</summary>
    internal static class TestPinMaps
    {
        public static string TwoSitesPath => Path.Combine(AppContext.BaseDirectory, "PinMaps", "TwoSites.pinmap");

        /// <summary>Writes a copy of the two-site pin map with one piece of text replaced, and returns its path.</summary>
        public static string WriteEditedTwoSites(string oldText, string newText)
        {
            string text = File.ReadAllText(TwoSitesPath);
            Xunit.Assert.Contains(oldText, text);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pinmap");
            File.WriteAllText(path, text.Replace(oldText, newText));
            return path;
        }

        public static IPinMapContext Create(string path = null, MeasurementPublisherBase publisher = null, SpecsAccessorBase specs = null, params int[] siteNumbers)
        {
            return PinMapContext.CreatePinMapContext(new PinMapContextCreationArguments
            {
                SiteNumbers = siteNumbers.Length == 0 ? new[] { 0, 1 } : siteNumbers,
                DigitalPatternProjectFiles = new DigitalPatternProjectFilesWithFullPathsProvided(path ?? TwoSitesPath),
                MeasurementPublisher = publisher,
                Specs = specs,
            });
        }
    }
}
