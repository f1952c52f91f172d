// Stand-in for the digital pattern driver's per-pin state enum (outside code, not on this machine).
// Only the type is used by the library: it passes the states through to the measurement publisher.
namespace NationalInstruments
{
    /// <summary>The state of a digital pin in a pattern cycle.</summary>
    public enum NIDigitalPinState
    {
        /// <summary>Drive low.</summary>
        Zero,
        /// <summary>Drive high.</summary>
        One,
        /// <summary>Compare low.</summary>
        L,
        /// <summary>Compare high.</summary>
        H,
        /// <summary>Compare mid-band.</summary>
        M,
        /// <summary>Compare valid.</summary>
        V,
        /// <summary>Do not drive or compare.</summary>
        X,
    }
}
