using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>Specifies the information about a relay definition.</summary>
    public class RelayDefinition
    {
        #region Attributes

        /// <summary>
        /// Gets or sets the name of the relay.
        /// </summary>
        public virtual string Name { get; private set; }

        /// <remarks>
        /// We need this constructor to be able to mock RelayDefinition.
        /// </remarks>
        #endregion Attributes

        #region Public Methods

        [ExcludeFromCodeCoverage]
        internal RelayDefinition()
        {
        }

        /// <summary>
        /// The name is set only here; the parameterless constructor leaves it null.
        /// </summary>
        internal RelayDefinition(string name) => Name = name;

        #endregion Public Methods
    }
}
