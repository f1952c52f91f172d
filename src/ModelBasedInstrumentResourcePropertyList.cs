/*
 * Value objects for model-based instrument settings: a named property, a list of properties for
 * either an instrument resource or an instrument model, and an instrument name paired with its
 * model. The list classes copy each incoming item's Name and StringValue into a
 * ModelBasedInstrumentProperty, keeping enumeration order, and store the results in an array. All
 * four types compare by value. The object overload of Equals checks the runtime type and forwards
 * to the typed overload. GetHashCode combines the same fields with a 397 multiplier, so equal
 * objects hash equally.
 */
using NationalInstruments.PinMapFramework.InstrumentLibrary;
using NationalInstruments.PinMapFramework.InstrumentLibrary.ATML;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// A list of properties and instruemnt resource.
    /// </summary>
    public class ModelBasedInstrumentResourcePropertyList : IModelBasedInstrumentResourcePropertyList
        , IEquatable<ModelBasedInstrumentResourcePropertyList>

    {
        public string InstrumentResource { get; }
        public IModelBasedInstrumentProperty[] Properties { get; }

        /// <summary>
        /// Takes the item list's Name as the resource and its Properties as the items.
        /// </summary>
        public ModelBasedInstrumentResourcePropertyList(PropertyItemList propertyItemList) : this(
            propertyItemList.Name, propertyItemList.Properties)
        {
        }

        /// <summary>
        /// A null propertyItems throws in the foreach; an empty sequence gives an empty Properties
        /// array, not null.
        /// </summary>
        public ModelBasedInstrumentResourcePropertyList(string instrumentResource, IEnumerable<IPropertyItem> propertyItems)
        {
            InstrumentResource = instrumentResource;
            var list = new List<IModelBasedInstrumentProperty>();

            foreach (IPropertyItem propertyItem in propertyItems)
            {
                list.Add(new ModelBasedInstrumentProperty(propertyItem.Name, propertyItem.StringValue));
            }

            Properties = list.ToArray();
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // An object of an unrelated type gives false without reaching the typed overload.
            return obj is ModelBasedInstrumentResourcePropertyList objp
                   && Equals(objp);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiplications wrap on overflow instead of throwing. For
            // properties with hashes a and b, the fold starting from 0 gives (a * 397) ^ b, so
            // reordering the properties changes the hash, just as it changes equality.
            unchecked
            {
                // Properties contributes by its items, so lists with equal items hash alike.
                return ((InstrumentResource != null ? InstrumentResource.GetHashCode() : 0) * 397) ^
                        (Properties != null ? Properties.Aggregate(0, (hash, property) => hash * 397 ^ property.GetHashCode()) : 0);
            }
        }

        /// <summary>
        /// SequenceEqual calls ModelBasedInstrumentProperty.Equals pairwise, so two lists match
        /// only when they have the same count and the same name/value pairs in the same order.
        /// </summary>
        public bool Equals(ModelBasedInstrumentResourcePropertyList p)
        {
            // Arrays compare item by item here, and a null InstrumentResource or a null argument
            // throws NullReferenceException.
            return InstrumentResource.Equals(p.InstrumentResource) && Properties.SequenceEqual(p.Properties);
        }
    }

    public class ModelBasedInstrumentPropertyList : IModelBasedInstrumentPropertyList, IEquatable<ModelBasedInstrumentPropertyList>
    {
        public string InstrumentModel { get; }

        public IModelBasedInstrumentProperty[] Properties { get; }

        /// <summary>
        /// Takes the item list's Name as the model and its Properties as the items.
        /// </summary>
        public ModelBasedInstrumentPropertyList(PropertyItemList propertyItemList)
            : this(propertyItemList.Name, propertyItemList.Properties)
        {
        }

        /// <summary>
        /// The array keeps the items' enumeration order, which matters because equality and hashing
        /// depend on order.
        /// </summary>
        public ModelBasedInstrumentPropertyList(string instrumentModel, IEnumerable<IPropertyItem> propertyItems)
        {
            InstrumentModel = instrumentModel;
            var list = new List<IModelBasedInstrumentProperty>();

            foreach (IPropertyItem propertyItem in propertyItems)
            {
                list.Add(new ModelBasedInstrumentProperty(propertyItem.Name, propertyItem.StringValue));
            }

            Properties = list.ToArray();
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return obj is ModelBasedInstrumentPropertyList objp
                   && Equals(objp);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((InstrumentModel != null ? InstrumentModel.GetHashCode() : 0) * 397) ^
                        (Properties != null ? Properties.Aggregate(0, (hash, property) => hash * 397 ^ property.GetHashCode()) : 0);
            }
        }

        /// <summary>
        /// Two model lists holding the same properties in a different order are unequal.
        /// </summary>
        public bool Equals(ModelBasedInstrumentPropertyList p)
        {
            // Same item by item comparison of the Properties array; a null InstrumentModel or a null
            // argument throws.
            return InstrumentModel.Equals(p.InstrumentModel) && Properties.SequenceEqual(p.Properties);
        }
    }

    /// <summary>
    /// One name/value pair, compared with ordinal, case-sensitive string equality.
    /// </summary>
    public class ModelBasedInstrumentProperty : IModelBasedInstrumentProperty, IEquatable<ModelBasedInstrumentProperty>
    {
        public string PropertyName { get; }

        public string PropertyValue { get; }

        public ModelBasedInstrumentProperty(string propertyName, string propertyValue)
        {
            PropertyName = propertyName;
            PropertyValue = propertyValue;
        }

        public bool Equals(ModelBasedInstrumentProperty other)
        {
            // The class defines no == operator, so this is a reference check against null.
            if (other == null) return false;
            // A null PropertyName or PropertyValue on this instance throws NullReferenceException,
            // while nulls on other only make the result false.
            return PropertyName.Equals(other.PropertyName) && PropertyValue.Equals(other.PropertyValue);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return obj is ModelBasedInstrumentProperty objp
                   && Equals(objp);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Null fields hash as 0, so a property with both fields null hashes to 0.
                return ((PropertyName != null ? PropertyName.GetHashCode() : 0) * 397) ^
                        (PropertyValue != null ? PropertyValue.GetHashCode() : 0);
            }
        }
    }

    /// <summary>
    /// Pairs an instrument name with its model name; both fields take part in equality and hashing.
    /// </summary>
    public class ModelBasedInstrumentInstanceData : IModelBasedInstrumentInstanceData, IEquatable<ModelBasedInstrumentInstanceData>
    {
        public string InstrumentName { get; }
        public string InstrumentModel { get; }

        public ModelBasedInstrumentInstanceData(string instrumentName, string instrumentModel)
        {
            InstrumentName = instrumentName;
            InstrumentModel = instrumentModel;
        }

        public bool Equals(ModelBasedInstrumentInstanceData other)
        {
            if (other == null) return false;
            // Uses the same ordinal comparison; a null InstrumentName or InstrumentModel on this
            // instance throws NullReferenceException.
            return InstrumentName.Equals(other.InstrumentName) && InstrumentModel.Equals(other.InstrumentModel);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return obj is ModelBasedInstrumentInstanceData objp
                   && Equals(objp);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((InstrumentName != null ? InstrumentName.GetHashCode() : 0) * 397) ^
                        (InstrumentModel != null ? InstrumentModel.GetHashCode() : 0);
            }
        }
    }
}
