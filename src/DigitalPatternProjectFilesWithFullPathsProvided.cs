using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NationalInstruments.PinMapFramework;

/// <summary>
/// The files of a digital pattern project, named by the caller with their full paths.
/// </summary>
/// <seealso cref="DigitalPatternProjectFilesBase"/>
public class DigitalPatternProjectFilesWithFullPathsProvided : DigitalPatternProjectFilesBase
{
    /// <summary>
    /// Initializes a new instance with the active pin map file and, optionally, the other files of
    /// the project. A collection that is not given is empty.
    /// </summary>
    public DigitalPatternProjectFilesWithFullPathsProvided(
        string activePinMapFilePath,
        IEnumerable<string> specificationsFilePaths = null,
        IEnumerable<string> levelsFilePaths = null,
        IEnumerable<string> timingFilePaths = null,
        IEnumerable<string> patternFilePaths = null,
        IEnumerable<string> sourceWaveformFilePaths = null,
        IEnumerable<string> captureWaveformFilePaths = null)
    {
        ActivePinMapFilePath = activePinMapFilePath;
        PinMapFilePaths = activePinMapFilePath == null ? new List<string>() : new List<string> { activePinMapFilePath };
        SpecificationsFilePaths = specificationsFilePaths?.ToList() ?? new List<string>();
        LevelsFilePaths = levelsFilePaths?.ToList() ?? new List<string>();
        TimingFilePaths = timingFilePaths?.ToList() ?? new List<string>();
        PatternFilePaths = patternFilePaths?.ToList() ?? new List<string>();
        SourceWaveformFilePaths = sourceWaveformFilePaths?.ToList() ?? new List<string>();
        CaptureWaveformFilePaths = captureWaveformFilePaths?.ToList() ?? new List<string>();
        ActiveLevelsFilePath = LevelsFilePaths.FirstOrDefault();
        ActiveTimingFilePath = TimingFilePaths.FirstOrDefault();
        // Relative paths are taken from the folder of the active pin map file.
        string projectFolder = activePinMapFilePath == null ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(activePinMapFilePath));
        AllFilePaths = PinMapFilePaths.Concat(SpecificationsFilePaths).Concat(LevelsFilePaths).Concat(TimingFilePaths).Concat(PatternFilePaths)
            .Concat(SourceWaveformFilePaths).Concat(CaptureWaveformFilePaths)
            .Select(filePath => new DigitalPatternProjectFilePath(Path.GetRelativePath(projectFolder, filePath), filePath)).ToList();
    }

    /// <inheritdoc/>
    public override ICollection<DigitalPatternProjectFilePath> AllFilePaths { get; }

    /// <inheritdoc/>
    public override ICollection<string> PinMapFilePaths { get; }

    /// <inheritdoc/>
    public override ICollection<string> SpecificationsFilePaths { get; }

    /// <inheritdoc/>
    public override ICollection<string> LevelsFilePaths { get; }

    /// <inheritdoc/>
    public override ICollection<string> TimingFilePaths { get; }

    /// <inheritdoc/>
    public override ICollection<string> PatternFilePaths { get; }

    /// <inheritdoc/>
    public override ICollection<string> SourceWaveformFilePaths { get; }

    /// <inheritdoc/>
    public override ICollection<string> CaptureWaveformFilePaths { get; }

    /// <inheritdoc/>
    public override ICollection<string> ShmooFilePaths { get; } = new List<string>();

    /// <inheritdoc/>
    public override ICollection<string> SystemViewFilePaths { get; } = new List<string>();

    /// <inheritdoc/>
    public override ICollection<string> DutBringupFilePaths { get; } = new List<string>();

    /// <inheritdoc/>
    public override ICollection<string> TdrFilePaths { get; } = new List<string>();

    /// <inheritdoc/>
    public override ICollection<string> RegisterMapFilePaths { get; } = new List<string>();

    /// <inheritdoc/>
    public override string ActivePinMapFilePath { get; }

    /// <inheritdoc/>
    public override string ActiveLevelsFilePath { get; }

    /// <inheritdoc/>
    public override string ActiveTimingFilePath { get; }

    /// <inheritdoc/>
    public override string ActiveTdrFilePath => null;
}
