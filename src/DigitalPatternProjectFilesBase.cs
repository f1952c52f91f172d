#nullable enable
using System.Collections.Generic;

namespace NationalInstruments.PinMapFramework;

/// <summary>
/// The class takes all the pattern project files to be used for digital pattern instrument device discovery. 
/// </summary>
/// <seealso cref="EmptyDigitalPatternProjectFiles"/>
public abstract class DigitalPatternProjectFilesBase
{
    /// <summary>
    /// Returns a collection of file paths of type <see cref="DigitalPatternProjectFilePath"/> containing the relative and absolute file paths of the digital pattern project files.
    /// </summary>
    public abstract ICollection<DigitalPatternProjectFilePath> AllFilePaths { get; }

    /// <summary>
    /// Returns a collection of pin map file paths containing all the pin map file paths from a digital pattern project.
    /// </summary>
    public abstract ICollection<string> PinMapFilePaths { get; }

    /// <summary>
    /// Returns a collection of specifications file paths containing all the specifications file paths from a digital pattern project.
    /// </summary>
    public abstract ICollection<string> SpecificationsFilePaths { get; }

    /// <summary>
    /// Returns a collection of levels file paths containing all the levels file paths from a digital pattern project.
    /// </summary>
    public abstract ICollection<string> LevelsFilePaths { get; }

    /// <summary>
    /// Returns a collection of timing file paths containing all the timing file paths from a digital pattern project.
    /// </summary>
    public abstract ICollection<string> TimingFilePaths { get; }

    /// <summary>
    /// Returns a collection of pattern file paths containing all the pattern file paths from a digital pattern project.
    /// </summary>
    public abstract ICollection<string> PatternFilePaths { get; }

    /// <summary>
    /// Returns a collection of source waveform file paths containing all the source waveform file paths from a digital pattern project.
    /// </summary>
    public abstract ICollection<string> SourceWaveformFilePaths { get; }

    /// <summary>
    /// Returns a collection of capture waveform file paths containing all the capture waveform file paths from a digital pattern project.
    /// </summary>
    public abstract ICollection<string> CaptureWaveformFilePaths { get; }

    /// <summary>
    /// Returns a collection of shmoo file paths containing all the shmoo file paths from a digital pattern project.
    /// </summary>
    public abstract ICollection<string> ShmooFilePaths { get; }

    /// <summary>
    /// Returns a collection of system view file paths containing all the system view file paths from a digital pattern project.
    /// </summary>
    public abstract ICollection<string> SystemViewFilePaths { get; }

    /// <summary>
    /// Returns a collection of dut bring-up file paths containing all the dut bring-up file paths from a digital pattern project.
    /// </summary>
    public abstract ICollection<string> DutBringupFilePaths { get; }

    /// <summary>
    /// Returns a collection of tdr file paths containing all the tdr file paths from a digital pattern project.
    /// </summary>
    public abstract ICollection<string> TdrFilePaths { get; }

    /// <summary>
    /// Returns a collection of register map file paths containing all the register map file paths from a digital pattern project.
    /// </summary>
    public abstract ICollection<string> RegisterMapFilePaths { get; }

    /// <summary>
    /// Returns the active pin map file path in the digital pattern project.
    /// </summary>
    public abstract string ActivePinMapFilePath { get; }

    /// <summary>
    /// Returns the active levels file path in the digital pattern project.
    /// </summary>
    public abstract string ActiveLevelsFilePath { get; }

    /// <summary>
    /// Returns the active timing file path in the digital pattern project.
    /// </summary>
    public abstract string ActiveTimingFilePath { get; }

    /// <summary>
    /// Returns the active tdr file path in the digital pattern project.
    /// </summary>
    public abstract string ActiveTdrFilePath { get; }
}    
