using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.PinMapFramework;

/// <summary> Describes a MultiplexerRoute used for a SMU Matrix, or DMM topology. </summary>
public class MultiplexerRoute
{
    #region States

    internal MultiplexerRouteState State { get; private set; }

    internal class MultiplexerRouteState
    {
        #region Constructors

        /// <summary>
        /// The route keeps a back-reference to its multiplexer, and the route name serves as its
        /// key in that multiplexer.
        /// </summary>
        internal MultiplexerRouteState(Multiplexer multiplexer, string name)
        {
            Name = name;
            Multiplexer = multiplexer;
        }
        #endregion

        #region Properties
        internal string Name { get; private set; }
        internal Multiplexer Multiplexer { get; private set; }
        #endregion
    }
    #endregion

    #region Getters
    public virtual Multiplexer Multiplexer { get { return State.Multiplexer; } }

    public virtual string RouteName { get { return State.Name; } }
    #endregion

    #region Constructors

    /// <summary>
    /// Leaves State null, so reading either property throws.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal MultiplexerRoute()
    {
    }

    /// <summary> Initializes a MultiplexerRoute. </summary>
    /// <param name="multiplexer">The multiplexer associated with this route.</param>
    /// <param name="routeName">The name of the route.</param>
    internal MultiplexerRoute(Multiplexer multiplexer, string routeName)
    {
        State = new MultiplexerRouteState(multiplexer, routeName);
    }
    #endregion
}
