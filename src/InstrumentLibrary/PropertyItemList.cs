using System.Xml.Serialization;

namespace NationalInstruments.PinMapFramework.InstrumentLibrary.ATML
{
    /// <summary>
    /// The user properties of one owner of a model: the model itself or one of its resources.
    /// </summary>
    public class PropertyItemList
    {
        /// <summary>
        /// Gets or sets the name of the owner: the model name or a resource name.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the properties of the owner.
        /// </summary>
        [XmlElement("Property")]
        public PropertyItem[] Properties { get; set; } = new PropertyItem[0];

        /// <summary>
        /// Copies the list and its properties, so that values set on the copy leave this list as it is.
        /// </summary>
        internal PropertyItemList Clone()
        {
            return new PropertyItemList { Name = Name, Properties = Properties.Select(item => item.Clone()).ToArray() };
        }
    }

    /// <summary>
    /// The kinds of value that a property holds.
    /// </summary>
    public enum PropertyItemType
    {
        /// <summary>Any text, matched against <see cref="PropertyItem.Validation"/> when it is set.</summary>
        String,
        /// <summary>A floating-point number within <see cref="PropertyItem.Minimum"/> and <see cref="PropertyItem.Maximum"/>.</summary>
        Number,
        /// <summary>An integer within <see cref="PropertyItem.Minimum"/> and <see cref="PropertyItem.Maximum"/>.</summary>
        Integer,
        /// <summary>true or false.</summary>
        Boolean,
        /// <summary>A file path.</summary>
        File,
        /// <summary>A comma-separated list of the model's port names.</summary>
        PortList
    }

    /// <summary>
    /// A property of a model: its definition and its value (the default value in a model, the set value in an instrument).
    /// </summary>
    public class PropertyItem : IPropertyItem
    {
        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value of the property as text.
        /// </summary>
        [XmlAttribute("value")]
        public string StringValue { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the kind of value the property holds.
        /// </summary>
        [XmlAttribute("type")]
        public PropertyItemType Type { get; set; }

        /// <summary>
        /// Gets or sets the lowest value of a number or integer property, in invariant culture; null for no limit.
        /// </summary>
        [XmlAttribute("minimum")]
        public string Minimum { get; set; }

        /// <summary>
        /// Gets or sets the highest value of a number or integer property, in invariant culture; null for no limit.
        /// </summary>
        [XmlAttribute("maximum")]
        public string Maximum { get; set; }

        /// <summary>
        /// Gets or sets the regular expression that a string property's value must match; null for any text.
        /// </summary>
        [XmlAttribute("validation")]
        public string Validation { get; set; }

        /// <summary>
        /// Gets or sets the words that tell a user what a valid string or port list value is.
        /// </summary>
        [XmlAttribute("validationDescription")]
        public string ValidationDescription { get; set; }

        /// <summary>
        /// Gets or sets the file extensions that a file property accepts, separated by semicolons (".cal;.csv"); null for any.
        /// </summary>
        [XmlAttribute("fileTypes")]
        public string FileTypes { get; set; }

        /// <summary>
        /// Gets or sets "Absolute" or "Relative" when a file property's path must be of that form; null for either.
        /// </summary>
        [XmlAttribute("pathType")]
        public string PathType { get; set; }

        /// <summary>
        /// Gets or sets whether the file that a file property names must exist.
        /// </summary>
        [XmlAttribute("mustExist")]
        public bool MustExist { get; set; }

        internal PropertyItem Clone()
        {
            return (PropertyItem)MemberwiseClone();
        }
    }
}
