using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Relay groups contains a group of relays and/or hardware relays defined in the pin map editor.
    /// These groups can be nested (i.e., nested relay groups)
    /// </summary>
    public class RelayGroup
    {
        /// <summary>
        /// Name of the relay group
        /// </summary>
        public virtual string Name { get; private set; }
        /// <summary>
        /// The relays names contained in this relay group (after recursively resolving nested relay groups)
        /// </summary>
        public IEnumerable<string> RelayNames => mRelayNames;
        private IEnumerable<string> mRelayNames;
        /// <summary>
        /// References to relays contained in this relay group. When this relay group is nested inside another
        /// relay group, this lists the relays directly referenced within this relay group (non-recursively)
        /// </summary>
        public IEnumerable<string> RelayReferences { get; private set; }
        /// <summary>
        /// Relay groups referenced by this relay group.
        /// </summary>
        public IEnumerable<string> ReferencedRelayGroups => mReferencedRelayGroups;
        private IEnumerable<string> mReferencedRelayGroups;

        /// <summary>
        /// Constructs a RelayGroup object.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="relayReferences"></param>
        public RelayGroup(string name, IEnumerable<string> relayReferences)
        {
            // The references are copied into a new list, so later changes to the caller's sequence
            // do not affect this group.
            RelayReferences = new List<string>(relayReferences);
            Name = name;
        }

        /// <summary>
        /// Depth-first expansion. A reference that names a known group is expanded, and any other
        /// reference is kept as a relay name. The shared visited set stops cycles, so with A
        /// referencing B and B referencing A, expanding A visits B once and stops.
        /// </summary>
        private IEnumerable<string> ComputeRelays(RelayGroups relayGroups, HashSet<string> visitedRelayGroups)
        {
            var relayNames = new List<string>();
            // The group marks itself before it walks its references, so a reference back to itself
            // or to an ancestor is skipped rather than recursing forever.
            visitedRelayGroups.Add(Name);
            foreach (var relayName in RelayReferences)
            {
                var relayGroup = relayGroups.GetRelayGroup(relayName);
                if (relayGroup == null)
                {
                    relayNames.Add(relayName);
                }
                else if (!visitedRelayGroups.Contains(relayGroup.Name))
                {
                    relayNames.AddRange(relayGroup.ComputeRelays(relayGroups, visitedRelayGroups));
                }
            }
            return relayNames;
        }

        /// <summary>
        /// Call this only after every group has been added. A reference to a group added later
        /// would otherwise be kept as a plain relay name.
        /// </summary>
        internal void ComputeRelays(RelayGroups relayGroups)
        {
            var visitedRelayGroups = new HashSet<string>();
            // Distinct removes relays reached by more than one path and keeps first-seen order.
            // The result is stored read-only.
            mRelayNames = (ComputeRelays(relayGroups, visitedRelayGroups)
                .Distinct()).ToList().AsReadOnly();
            // Once its own name is removed, the visited set holds exactly the groups reached by
            // nesting, direct or indirect.
            visitedRelayGroups.Remove(Name);
            mReferencedRelayGroups = visitedRelayGroups.ToList().AsReadOnly();
        }
    }

    /// <summary>
    /// An object that contains all relay group definitions, which are loaded from the pin map file.
    /// </summary>
    public class RelayGroups : IEnumerable<RelayGroup>
    {
        /// <summary>
        /// Guards the expansion so it runs once. Groups added after it has run are never expanded,
        /// and their RelayNames stays null.
        /// </summary>
        private bool mRelaysComputed;

        // keep track of groups both in a list and a dictionary
        // list is used for enumeration and is faster compared to .Values 
        // dictionary helps in faster access
        private readonly List<RelayGroup> mRelayGroupsList = new List<RelayGroup>();

        private readonly Dictionary<string, RelayGroup> mRelayGroupsDictionary = new Dictionary<string, RelayGroup>();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return mRelayGroupsList.GetEnumerator();
        }

        /// <summary>
        /// Enumerator pointing to beginning of list of relay groups
        /// </summary>
        /// <returns></returns>
        public IEnumerator<RelayGroup> GetEnumerator()
        {
            return mRelayGroupsList.GetEnumerator();
        }

        /// <summary>
        /// Add a relay group definition
        /// </summary>
        /// <param name="name">Name of the relay group</param>
        /// <param name="relayReferences">References to relays contained in this relay group</param>
        public void AddGroup(string name, IEnumerable<string> relayReferences)
        {
            var relayGroup = new RelayGroup(name, relayReferences);
            mRelayGroupsList.Add(relayGroup);
            // Dictionary.Add throws on a duplicate name. The list has already received the group
            // by then, so the two collections can disagree after that exception.
            mRelayGroupsDictionary.Add(name, relayGroup);
        }

        /// <summary>
        /// Returns the RelayGroup object for the given name, if one exists.
        /// </summary>
        /// <param name="relayName">Name of the relay group</param>
        /// <returns></returns>
        public RelayGroup GetRelayGroup(string relayName)
        {
            // With no groups defined, every reference is a plain relay, so the lookup is skipped.
            if (mRelayGroupsList.Count == 0)
            {
                return null;
            }

            // Dictionary lookup throws on a null key, so null is treated as "not a group".
            if (relayName == null)
            {
                return null;
            }

            RelayGroup relayGroup;
            if (!mRelayGroupsDictionary.TryGetValue(relayName, out relayGroup))
            {
                return null;
            }

            return relayGroup;
        }

        /// <summary>
        /// Recursive computation of relay names in the relay group
        /// </summary>
        internal void ComputeRelays()
        {
            if (!mRelaysComputed)
            {
                mRelaysComputed = true;

                foreach (var group in mRelayGroupsList)
                {
                    group.ComputeRelays(this);
                }
            }
        }

        /// <summary>
        /// Expands the list of relay references, replacing any relay groups with their individual relay names,
        /// while checking whether the expanded relay name is valid
        /// </summary>
        /// <param name="relayReferences"></param>
        /// <param name="relayNameValidator"></param>
        /// <returns></returns>
        public virtual IEnumerable<string> ExpandRelayReferences(IEnumerable<string> relayReferences, RelayNameValidator relayNameValidator)
        {
            var referencedRelays = new HashSet<string>();
            foreach (string relayReference in relayReferences)
            {
                var relayGroup = GetRelayGroup(relayReference);
                if (relayGroup == null)
                {
                    relayNameValidator(relayReference, null);
                    referencedRelays.Add(relayReference);
                }
                else
                {
                    var relayGroupName = relayGroup.Name;
                    foreach (var relayName in relayGroup.RelayNames)
                    {
                        relayNameValidator(relayName, relayGroupName);
                        referencedRelays.Add(relayName);
                    }
                }
            }
            return referencedRelays;
        }
    }
}
