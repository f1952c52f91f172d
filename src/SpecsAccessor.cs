using System;
using System.Collections.Generic;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// The base class for customized Specs Accessor
    /// </summary>
    public abstract class SpecsAccessorBase
    {
        /// <summary>
        /// Returns the value for site. System and channel spec.
        /// </summary>
        /// <param name="namespacedSymbol">Enter namespace either "Site" or "System" or "ChannelSpec" which shows the specification for Site/System/Channel</param>
        /// <returns></returns>
        public virtual double GetSpecsValue(string namespacedSymbol)
        {
            // Derived accessors must override this, because the base has no source of spec values.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the specs names
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<string> GetSpecNames()
        {
            // Derived accessors must override this as well, otherwise calling it throws.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Empty implementation of <see cref="SpecsAccessorBase"/>
    /// </summary>
    public class EmptySpecsAccessor : SpecsAccessorBase
    {
        /// <summary>
        /// Not applicable for this instance since the TestStand does not provide an interface to read specs from command line.
        /// </summary>
        /// <param name="namespacedSymbol"></param>
        /// <returns></returns>
        public override double GetSpecsValue(string namespacedSymbol)
        {
            // NotSupportedException, unlike the base NotImplementedException, marks this accessor
            // as deliberately having no specs, so callers can tell the two cases apart.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not applicable for this instance since the TestStand does not provide an interface to get specs from command line.
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<string> GetSpecNames()
        {
            // Listing names is unsupported for the same reason, so callers must not enumerate
            // specs through this accessor.
            throw new NotSupportedException();
        }
    }
}
