using System.Xml.Serialization;

namespace NationalInstruments.PinMapFramework.InstrumentLibrary.ATML
{
    /// <summary>
    /// What an instrument model is made of: its name, category and subcategory, the ports that pins connect to,
    /// and the user properties of the model and of each of its resources. Read from one XML file per model.
    /// </summary>
    [XmlRoot("ModelDescription")]
    public class ModelDescription
    {
        /// <summary>
        /// Gets or sets the name of the model.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the category of the model.
        /// </summary>
        [XmlAttribute("category")]
        public string Category { get; set; }

        /// <summary>
        /// Gets or sets the subcategory of the model; null when the model has none.
        /// </summary>
        [XmlAttribute("subcategory")]
        public string Subcategory { get; set; }

        /// <summary>
        /// Gets or sets the names of the model's ports, in the model's order.
        /// </summary>
        [XmlElement("Port")]
        public string[] Ports { get; set; } = new string[0];

        /// <summary>
        /// Gets or sets the user properties, one list per owner: the list named as the model holds the
        /// properties of the model itself, every other list those of the resource it names.
        /// </summary>
        [XmlElement("Properties")]
        public PropertyItemList[] UserProperties { get; set; } = new PropertyItemList[0];

        /// <summary>
        /// Finds the property list of an owner; an empty or null owner, or the model name, names the model itself.
        /// </summary>
        internal PropertyItemList GetPropertyItemList(string owner)
        {
            string listName = string.IsNullOrEmpty(owner) ? Name : owner;
            return UserProperties.FirstOrDefault(list => list.Name == listName);
        }

        /// <summary>
        /// Gets a property of an owner of the model (the model itself or one of its resources).
        /// </summary>
        /// <returns>False when the owner or the property is not in the model.</returns>
        public bool TryGetProperty(string owner, string propertyName, out IPropertyItem property)
        {
            property = GetPropertyItemList(owner)?.Properties.FirstOrDefault(item => item.Name == propertyName);
            return property != null;
        }
    }
}
