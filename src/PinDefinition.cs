using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>Specifies information about a pin.</summary>
    public class PinDefinition
    {
        #region Attributes

        /// <summary>
        /// Gets or sets the name of the pin.
        /// </summary>
        public virtual string Name { get; private set; }

        #endregion Attributes

        #region Public Methods

        [ExcludeFromCodeCoverage]
        internal PinDefinition()
        {
        }

        /// <summary>
        /// Name can only be set here, so a pin's name is fixed once the definition is built.
        /// </summary>
        internal PinDefinition(string name) => Name = name;

        #endregion Public Methods
    }
    /// <summary>Specifies information about a pin group.</summary>
    public class PinGroup
    {
        #region Fields

        /// <summary>
        /// Both lists stay null until ComputePins(PinGroups) runs, so PinNames and
        /// ReferencedPinGroups are null before the owning PinGroups computes them.
        /// </summary>
        private IEnumerable<string> mPinNames;
        private IEnumerable<string> mReferencedPinGroups;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates a new instance of a <see cref="PinGroup"/> object
        /// </summary>
        public PinGroup(string name, IEnumerable<string> pinReferences)
        {
            Name = name;
            // Copies the references so later changes to the caller's sequence do not alter this
            // group.
            PinReferences = new List<string>(pinReferences);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Helper method to compute the list of pins contained in each pin group. It also takes care of circular references.
        /// </summary>
        private IEnumerable<string> ComputePins(PinGroups pinGroups, HashSet<string> visitedPinGroups)
        {
            var pinNames = new List<string>();
            // The group is marked visited before its references are walked, so a cycle such as A
            // -> B -> A stops at A instead of recursing forever.
            visitedPinGroups.Add(Name);
            foreach (var pinReference in PinReferences)
            {
                var refPinGroup = pinGroups.GetPinGroup(pinReference);
                if (refPinGroup == null)
                {
                    // Any reference that is not a known group name is taken as a plain pin name,
                    // valid or not.
                    pinNames.Add(pinReference);
                }
                else if (!visitedPinGroups.Contains(refPinGroup.Name))
                {
                    // A group already visited is skipped, which also drops a second path to the
                    // same group; its pins were already gathered once.
                    pinNames.AddRange(refPinGroup.ComputePins(pinGroups, visitedPinGroups));
                }
            }

            return pinNames;
        }

        /// <summary>
        /// Computes the list of pins contained in this pin group.
        /// </summary>
        internal void ComputePins(PinGroups pinGroups)
        {
            var visitedPinGroups = new HashSet<string>();
            // Distinct removes pins reached through more than one path, keeping first-seen order.
            // With A = {P1, B} and B = {P1, P2}, A's pins are P1, P2.
            mPinNames = ComputePins(pinGroups, visitedPinGroups).Distinct().ToList().AsReadOnly();
            // The visited set includes this group itself, which is removed so ReferencedPinGroups
            // lists only the other groups reached, directly or through nesting.
            visitedPinGroups.Remove(Name);
            mReferencedPinGroups = visitedPinGroups.ToList().AsReadOnly();
        }

        #endregion Methods

        #region Attributes

        /// <summary>
        /// Gets or sets the name of the pin group.
        /// </summary>
        public virtual string Name { get; private set; }

        /// <summary>
        /// List of references to pin group/pin names associated with this pin group.
        /// </summary>
        public IEnumerable<string> PinReferences { get; private set; }

        /// <summary>
        /// List of all pin names associated with this pin group.
        /// </summary>
        public IEnumerable<string> PinNames => mPinNames;

        /// <summary>
        /// List of group names referred to by this pin group.
        /// </summary>
        public IEnumerable<string> ReferencedPinGroups => mReferencedPinGroups;

        #endregion Attributes
    }
    /// <summary>
    /// Specifies information about pin groups.
    /// </summary>
    public class PinGroups : IEnumerable<PinGroup>
    {
        #region Fields

        /// <summary>
        /// The list keeps insertion order for enumeration; the dictionary gives lookup by name.
        /// AddGroup keeps the two in step.
        /// </summary>
        private readonly List<PinGroup> mPinGroupsList = new List<PinGroup>();
        private readonly Dictionary<string, PinGroup> mPinGroupsDictionary = new Dictionary<string, PinGroup>();

        /// <summary>
        /// Pins are expanded at most once; groups added after the first ComputePins call never get
        /// their pins computed.
        /// </summary>
        private bool mPinsComputed;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="PinGroups"/> object
        /// </summary>
        public PinGroups()
        {
        }

        #endregion Constructors

        #region Methods

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return mPinGroupsList.GetEnumerator();
        }

        /// <inheritdoc/>
        public IEnumerator<PinGroup> GetEnumerator()
        {
            return mPinGroupsList.GetEnumerator();
        }

        /// <summary>
        /// Creates a new pin group and adds it to the list in this object.
        /// </summary>
        public void AddGroup(string name, IEnumerable<string> pinReferences)
        {
            var pinGroup = new PinGroup(name, pinReferences);
            mPinGroupsList.Add(pinGroup);
            // Dictionary.Add throws on a duplicate group name, but only after the group is already
            // in the list, so the two collections then disagree.
            mPinGroupsDictionary.Add(name, pinGroup);
        }

        /// <summary>
        /// Returns the pin group object corresponding to the given pin group name. Returns null if such a pin group name does not exist.
        /// </summary>
        /// <param name="pinName"></param>
        /// <returns>The corresponding pin group object</returns>
        public PinGroup GetPinGroup(string pinName)
        {
            // Special case to handle some of the PinMap Driver Scenario tests
            if (mPinGroupsList.Count == 0)
            {
                return null;
            }

            // A null name returns null instead of letting the dictionary throw.
            return pinName != null && mPinGroupsDictionary.TryGetValue(pinName, out var value) ? value : null;
        }

        /// <summary>
        /// Calls ComputePins() on each pin group object. This creates a list of pin names associated with each pin group.
        /// </summary>
        internal void ComputePins()
        {
            if (!mPinsComputed)
            {
                mPinsComputed = true;
                foreach (var pinGroup in mPinGroupsList)
                {
                    pinGroup.ComputePins(this);
                }
            }
        }

        /// <summary>
        /// Translate a sequence pin names and pin groups into a set of pin names.  The source list may contain
        /// duplicate names or names that do not exist in the pin map, and thus the size of the resulting
        /// set is not predictable.
        /// </summary>
        public virtual IEnumerable<string> ExpandPinReferences(IEnumerable<string> pinReferences, PinNameValidator pinNameValidator)
        {
            var sourcePinNames = new HashSet<string>();

            foreach (string pinReference in pinReferences)
            {
                var pinGroup = GetPinGroup(pinReference);
                if (pinGroup == null)
                {
                    // The validator receives null as the group name to signal a reference used as
                    // a bare pin.
                    pinNameValidator(pinReference, null);
                    sourcePinNames.Add(pinReference);
                }
                else
                {
                    // Relies on ComputePins having run; PinNames is null before that.
                    foreach (string pinName in pinGroup.PinNames)
                    {
                        pinNameValidator(pinName, pinGroup.Name);
                        sourcePinNames.Add(pinName);
                    }
                }
            }
            // The HashSet drops a pin named both directly and through a group, so the result may
            // be smaller than the input.
            return sourcePinNames;
        }

        #endregion Methods
    }
}
