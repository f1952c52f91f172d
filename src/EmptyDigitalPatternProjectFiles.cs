using System;

namespace NationalInstruments.PinMapFramework;

/// <summary>
/// Used when you do not want to pass any file for pin map creation.
/// </summary>
/// <seealso cref="DigitalPatternProjectFilesBase"/>
public class EmptyDigitalPatternProjectFiles : DigitalPatternProjectFilesBase
{
    /// <summary>
    /// Throws <see cref="NotSupportedException"/> exception.
    /// </summary>
    public override System.Collections.Generic.ICollection<DigitalPatternProjectFilePath> AllFilePaths
    {
        // Every member of this class throws NotSupportedException, so a caller must not read any
        // file path from it; it only stands for an empty project.
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the pin map file path from a project.
    /// </summary>
    public override System.Collections.Generic.ICollection<string> PinMapFilePaths
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the specifications file path from a project.
    /// </summary>
    public override System.Collections.Generic.ICollection<string> SpecificationsFilePaths
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the levels file path from a project.
    /// </summary>
    public override System.Collections.Generic.ICollection<string> LevelsFilePaths
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the timing file path from a project.
    /// </summary>
    public override System.Collections.Generic.ICollection<string> TimingFilePaths
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the pattern file path from a project.
    /// </summary>
    public override System.Collections.Generic.ICollection<string> PatternFilePaths
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the source waveform file path from a project.
    /// </summary>
    public override System.Collections.Generic.ICollection<string> SourceWaveformFilePaths
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the capture waveform file path from a project.
    /// </summary>
    public override System.Collections.Generic.ICollection<string> CaptureWaveformFilePaths
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the shmoo project file path from a project.
    /// </summary>
    public override System.Collections.Generic.ICollection<string> ShmooFilePaths
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the system view file path from a project.
    /// </summary>
    public override System.Collections.Generic.ICollection<string> SystemViewFilePaths
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the DUT bring-up file path from a project.
    /// </summary>
    public override System.Collections.Generic.ICollection<string> DutBringupFilePaths
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the TDR file path from a project.
    /// </summary>
    public override System.Collections.Generic.ICollection<string> TdrFilePaths
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the register map file path from a project.
    /// </summary>
    public override System.Collections.Generic.ICollection<string> RegisterMapFilePaths
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the active pin map file path from a project.
    /// </summary>
    public override string ActivePinMapFilePath
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the active levels file path from a project.
    /// </summary>
    public override string ActiveLevelsFilePath
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the active timing file path from a project.
    /// </summary>
    public override string ActiveTimingFilePath
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Gets the active TDR file path from a project.
    /// </summary>
    public override string ActiveTdrFilePath
    {
        get
        {
            throw new NotSupportedException();
        }
    }
}
