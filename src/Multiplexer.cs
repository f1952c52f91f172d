/*
 * Holds a named switch topology with a type ID, its routes keyed by route name and an untyped
 * driver session object, all kept in a MultiplexerState that the public members read through.
 * Routes are added during setup. Callers set the session object, and ClearSessionData resets it to
 * null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.PinMapFramework;

/// <summary>
/// This represents a SMU Matrix, or DMM topology, description.
/// </summary>
public class Multiplexer
{
    #region Getters
    public virtual string Name { get { return State.Name; } }
    #endregion

    #region Add
    internal virtual void AddRoute(MultiplexerRoute route)
    {
        // Indexer assignment means a route whose name is already present replaces the earlier one
        // instead of throwing.
        State.Routes[route.RouteName] = route;
    }
    #endregion

    #region Constructors
    internal Multiplexer(string name, string typeId)
    {
        State = new MultiplexerState(name, typeId, new Dictionary<string,MultiplexerRoute>(), null);
        // The type ID is stored both here and in the state, and both copies are set only in
        // constructors.
        TypeId = typeId;
    }

    [ExcludeFromCodeCoverage]
    internal Multiplexer()
    {
    }

    [ExcludeFromCodeCoverage]
    internal Multiplexer(MultiplexerState multiplexerState)
    {
        // Routes are copied into a new dictionary, but the session object is the same reference as
        // in the source state.
        State = new MultiplexerState(multiplexerState.Name, multiplexerState.TypeId, multiplexerState.Routes, multiplexerState.SessionData);
        TypeId = multiplexerState.TypeId;
    }
    #endregion

    #region Properties
    public virtual string TypeId { get; private set; }

    public virtual ICollection<MultiplexerRoute> Routes { get { return State.Routes.Values; } }

    public virtual object SessionData
    {
        get { return State.SessionData; }
        set { State.SessionData = value; }
    }

    internal virtual void ClearSessionData()
    {
        SessionData = null;
    }
    #endregion

    #region States

    internal class MultiplexerState
    {
        internal MultiplexerState(string name, string typeId, Dictionary<string, MultiplexerRoute> routes, object sessionData)
        {
            Name = name;
            TypeId = typeId;
            Routes = new Dictionary<string, MultiplexerRoute>(routes);
            SessionData = sessionData;
        }

        internal void SetRoutes(Dictionary<string, MultiplexerRoute> routes)
        {
            Routes = new Dictionary<string,MultiplexerRoute>(routes);
        }

        internal Dictionary<string, MultiplexerRoute> Routes { get; private set; }
        internal string Name { get; private set; }
        internal string TypeId { get; private set; }
        internal object SessionData { get; set; }
    }
    #endregion

    #region States

    internal MultiplexerState State { get; private set; }
    #endregion
}
