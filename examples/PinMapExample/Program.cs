using NationalInstruments.PinMapFramework;

// The caller's part: create a context from a pin map file, hand it a session per instrument, ask it
// which instrument and channels each pin has on each site, and publish one value per site and pin.
string pinMapPath = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Example.pinmap");
IPinMapContext context;
try
{
    context = PinMapContext.CreatePinMapContext(new PinMapContextCreationArguments
    {
        SiteNumbers = new[] { 0, 1, 2 },
        DigitalPatternProjectFiles = new DigitalPatternProjectFilesWithFullPathsProvided(pinMapPath),
    });
}
catch (PinMapException exception)
{
    Console.Error.WriteLine(exception.Message);
    return 1;
}

// Driver sessions are opaque handles that a test program opens; these stand for opened ones.
ulong session = 1;
foreach (string resource in context.GetNIDCPowerResourceStrings())
{
    context.SetNIDCPowerSession(resource, session++, new string[0], 0);
}

foreach (string instrument in context.GetNIDigitalPatternInstrumentNames())
{
    context.SetNIDigitalPatternSession(instrument, session++);
}

string[] pins = { "VDD", "SDA", "SCL" };
context.GetNIDCPowerSessions("VDD", out ulong[] dcPowerSessions, out string[] dcPowerChannelLists);
Console.WriteLine($"VDD: NI-DCPower sessions {string.Join(" ", dcPowerSessions)}, channels {string.Join(" ", dcPowerChannelLists)}");
context.GetNIDigitalPatternSessions(new[] { "SDA", "SCL" }, out ulong[] digitalSessions, out string[] digitalChannelLists, out _);
Console.WriteLine($"SDA, SCL: digital pattern sessions {string.Join(" ", digitalSessions)}, channels {string.Join(" ", digitalChannelLists)}");

foreach (IPinMapContext siteContext in context.GetSitePinMapContexts())
{
    foreach (string pin in pins)
    {
        siteContext.GetInstrumentNameAndChannelForPinOnSingleSite(pin, out string instrumentName, out string channel);
        Console.WriteLine($"Site {siteContext.SiteNumbers[0]}: {pin} on {instrumentName} channel {channel}");
    }
}

context.Publish(pins, "Leakage", new double[] { 0.1, 0.2, 0.3, 1.1, 1.2, 1.3, 2.1, 2.2, 2.3 });
return 0;
