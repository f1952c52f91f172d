using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.PinMapFramework;

/// <summary> Describes a switch executive virtual device for use in pin map. </summary>
public class SwitchExecutiveVirtualDevice
{
    #region States

    internal class SwitchExecutiveVirtualDeviceState
    {
        #region Constructors
        /// <summary>
        /// The pin list always starts empty, whatever the source state held.
        /// </summary>
        internal SwitchExecutiveVirtualDeviceState(string name, ulong? sessionData)
        {
            Name = name;
            Session = sessionData;
            Pins = new List<Pin>();
        }
        #endregion

        #region Properties

        #region Getter
        internal string Name { get; private set; }
        
        /// <summary>
        /// This is the SwitchExec virtual device session id created after a NI-SWITCH driver session is opened.
        /// </summary>
        internal ulong? Session { get; set; }

        /// <summary>
        /// Only AddPin appends here; callers outside see a read-only wrapper.
        /// </summary>
        internal System.Collections.Generic.List<Pin> Pins { get; private set; }
        #endregion
        #endregion
    }

    /// <summary> Obtains the current state of the virtual device. </summary>
    internal SwitchExecutiveVirtualDeviceState State { get; private set; }
    #endregion

    #region Getters
    public virtual string Name => State.Name;

    /// <summary>
    /// This is the SwitchExec virtual device session id created after a NI-SWITCH driver session is opened.
    /// </summary>
    public virtual ulong? Session
    {
        get { return State.Session; }
        set { State.Session = value; }
    }
    #endregion

    #region Constructors
    internal SwitchExecutiveVirtualDevice(string name)
    {
        State = new SwitchExecutiveVirtualDeviceState(name, null);
    }

    /// <summary>
    /// Leaves State null, so members that read it throw.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal SwitchExecutiveVirtualDevice()
    {
    }

    [ExcludeFromCodeCoverage]
    internal SwitchExecutiveVirtualDevice(SwitchExecutiveVirtualDeviceState switchExecutiveVirtualDeviceState)
    {
        // The copy keeps the name and session but not the pins.
        State = new SwitchExecutiveVirtualDeviceState(switchExecutiveVirtualDeviceState.Name, switchExecutiveVirtualDeviceState.Session);
    }
    #endregion

    #region Clears
    /// <summary>
    /// Sets the <see cref="Session"/> to null.
    /// </summary>
    internal virtual void ClearSessionData()
    {
        Session = null;
    }
    #endregion

    #region Add
    internal virtual void AddPin(Pin pin)
    {
        State.Pins.Add(pin);
    }
    #endregion

    #region Getters
    /// <summary> Gets the pin collection. </summary>
    public virtual ICollection<Pin> Pins
    {
        // The wrapper follows later AddPin calls but rejects changes made through it.
        get { return State.Pins.AsReadOnly(); }
    }
    #endregion
}
