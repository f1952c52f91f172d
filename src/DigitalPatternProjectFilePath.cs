namespace NationalInstruments.PinMapFramework;


/// <summary>
/// The class represents a project file path, its relative and absolute paths, in a digital pattern project.
/// </summary>
public class DigitalPatternProjectFilePath
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DigitalPatternProjectFilePath"/> class with the specified relative and absolute paths.
    /// </summary>
    /// <param name="relativePath">Relative path of the digital pattern project file.</param>
    /// <param name="absolutePath">Absolute path of the digital pattern project file.</param>
    public DigitalPatternProjectFilePath(string relativePath, string absolutePath)
    {
        // Both paths are stored as given, with no check that they point to the same file.
        RelativePath = relativePath;
        AbsolutePath = absolutePath;
    }

    /// <summary>
    /// Gets the relative path of the digital pattern project file.
    /// </summary>
    public string RelativePath { get;  }

    /// <summary>
    /// Gets the absolute path of the digital pattern project file.
    /// </summary>
    public string AbsolutePath { get; }
}
