/*
 * Holds an instrument's property values as one list per property owner, taken from the model's
 * user properties, and reads or writes them by resource name. An empty or null resource name
 * selects the list named after the model, which holds the instrument's own properties.
 * SetPropertyValue finds the list and the property, throwing InstrumentLibraryException when
 * either is unknown. It then checks the value with the helper for the property's type, which
 * throws a validation exception, and stores the value only if the check passes.
 * TryGetPropertyValue uses the same lookup but returns false instead of throwing.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using NationalInstruments.PinMapFramework.InstrumentLibrary.ATML;

namespace NationalInstruments.PinMapFramework.InstrumentLibrary
{
    /// <summary>
    /// A named instance of a model. It starts with the model's default property values and keeps its own.
    /// </summary>
    public class Instrument : IInstrument
    {
        /// <summary>
        /// The lists keep the order of model.UserProperties; the list whose Name equals Model.Name
        /// holds the instrument-level properties, and every other list is a resource.
        /// </summary>
        private readonly PropertyItemList[] mProperties;

        /// <inheritdoc/>
        public string Name { get; }

        /// <inheritdoc/>
        public ModelDescription Model { get; }

        /// <summary>
        /// Creates an instrument of a model, with a copy of the model's properties.
        /// </summary>
        public Instrument(ModelDescription model, string name)
        {
            Model = model;
            Name = name;
            mProperties = model.UserProperties.Select(list => list.Clone()).ToArray();
        }

        /// <inheritdoc/>
        public string[] GetPortNames()
        {
            return Model.Ports.ToArray();
        }

        /// <summary>
        /// Gets the names of the model's resources (every property owner but the model itself), in the model's order.
        /// </summary>
        public string[] GetModelResourceNames()
        {
            // Skips only the list named after the model, so every other owner is reported, in
            // array order.
            return mProperties.Where(list => list.Name != Model.Name).Select(list => list.Name).ToArray();
        }

        /// <summary>
        /// Gets the properties of the instrument itself, with their current values.
        /// </summary>
        public IPropertyItem[] GetPropertiesForInstrument()
        {
            // A model without its own list gives an empty array here, while an unknown resource in
            // GetPropertiesForModelResource throws.
            return FindPropertyList(Model.Name)?.Properties.ToArray() ?? new IPropertyItem[0];
        }

        /// <summary>
        /// Gets the properties of a resource of the instrument, with their current values.
        /// </summary>
        /// <exception cref="InstrumentLibraryException">The model has no such resource.</exception>
        public IPropertyItem[] GetPropertiesForModelResource(string resourceName)
        {
            return GetPropertyList(resourceName).Properties.ToArray();
        }

        /// <inheritdoc/>
        public void SetPropertyValue(string resourceName, string propertyName, string propertyValue)
        {
            var property = GetPropertyList(resourceName).Properties.FirstOrDefault(item => item.Name == propertyName)
                ?? throw new InstrumentLibraryException($"The property '{propertyName}' is not a property of resource '{resourceName}' of instrument '{Name}' (model '{Model.Name}').");
            // A null value is validated and stored as an empty string. Because validation runs
            // first, a refused value leaves the old value in place.
            Validate(property, propertyValue ?? string.Empty);
            property.StringValue = propertyValue ?? string.Empty;
        }

        /// <inheritdoc/>
        public bool TryGetPropertyValue(string resourceName, string propertyName, out string propertyValue)
        {
            // Returns false when the resource or property is unknown, and also when the property
            // exists but its StringValue is null.
            propertyValue = FindPropertyList(resourceName)?.Properties.FirstOrDefault(item => item.Name == propertyName)?.StringValue;
            return propertyValue != null;
        }

        private PropertyItemList FindPropertyList(string resourceName)
        {
            // Passing Model.Name reaches the same list as passing null or an empty string.
            string listName = string.IsNullOrEmpty(resourceName) ? Model.Name : resourceName;
            return mProperties.FirstOrDefault(list => list.Name == listName);
        }

        private PropertyItemList GetPropertyList(string resourceName)
        {
            return FindPropertyList(resourceName)
                ?? throw new InstrumentLibraryException($"The resource '{resourceName}' is not a resource of instrument '{Name}' (model '{Model.Name}').");
        }

        /// <summary>
        /// Throws the exception that matches the kind of the property when its definition does not accept the value.
        /// </summary>
        private void Validate(PropertyItem property, string value)
        {
            // Types not listed here fall through, so their values are stored without any check.
            switch (property.Type)
            {
                case PropertyItemType.Number:
                    // When parsing fails, number is 0, but the false flag still makes
                    // ValidateNumber throw. In the Integer case the long is widened to double for
                    // the limit comparison.
                    ValidateNumber(property, value, double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number), number);
                    break;
                case PropertyItemType.Integer:
                    ValidateNumber(property, value, long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var integer), integer);
                    break;
                case PropertyItemType.Boolean:
                    if (!bool.TryParse(value, out _))
                        throw new InstrumentLibraryPropertyValidationException(property.Name, value, string.Empty);
                    break;
                case PropertyItemType.String:
                    if (!string.IsNullOrEmpty(property.Validation) && !Regex.IsMatch(value, property.Validation))
                        throw new InstrumentLibraryStringPropertyValidationException(property.Name, value, property.ValidationDescription);
                    break;
                case PropertyItemType.PortList:
                    ValidatePortList(property, value);
                    break;
                case PropertyItemType.File:
                    ValidateFile(property, value);
                    break;
            }
        }

        private static void ValidateNumber(PropertyItem property, string value, bool parsed, double number)
        {
            // Limits are stored as text and parsed with the invariant culture on each call. For
            // example, with Minimum "0" and Maximum "5", the value "7" fails the upper bound and
            // throws with limits "[0, 5]". With only Minimum "0" the limits read ">= 0". A value
            // like "abc" with no limits throws with empty limits.
            bool hasMinimum = !string.IsNullOrEmpty(property.Minimum);
            bool hasMaximum = !string.IsNullOrEmpty(property.Maximum);
            if (parsed
                && (!hasMinimum || number >= double.Parse(property.Minimum, CultureInfo.InvariantCulture))
                && (!hasMaximum || number <= double.Parse(property.Maximum, CultureInfo.InvariantCulture)))
                return;

            string limits = hasMinimum && hasMaximum ? $"[{property.Minimum}, {property.Maximum}]"
                            : hasMinimum ? $">= {property.Minimum}"
                            : hasMaximum ? $"<= {property.Maximum}"
                            : string.Empty;
            throw new InstrumentLibraryPropertyValidationException(property.Name, value, limits);
        }

        private void ValidatePortList(PropertyItem property, string value)
        {
            // "A, B,,C" splits to A, B and C, and each item must be one of Model.Ports. An empty
            // or all-comma value has no items, so All returns true and the value is accepted.
            var ports = value.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            if (ports.All(port => Model.Ports.Contains(port)))
                return;

            // The model's own description wins; otherwise the message lists the ports the model
            // has.
            string description = string.IsNullOrEmpty(property.ValidationDescription)
                ? $"Each item must be one of the ports {string.Join(", ", Model.Ports)}."
                : property.ValidationDescription;
            throw new InstrumentLibraryPortListPropertyValidationException(property.Name, value, description);
        }

        /// <summary>
        /// An empty value names no file and is accepted.
        /// </summary>
        private static void ValidateFile(PropertyItem property, string value)
        {
            if (value.Length == 0)
                return;

            string fileTypes = property.FileTypes ?? string.Empty;
            InstrumentLibraryFilePropertyValidationException.ViolationTypeCode? violation = null;
            // Only the first failing check is reported, in this order: absolute path, relative
            // path, extension, existence. For example, with PathType "Relative", a rooted path
            // "C:\\a.bin" reports FilePathNotRelative even if its extension is also wrong.
            // FileTypes is split on ';' and compared case-insensitively with Path.GetExtension,
            // which includes the leading dot, so an entry matches only in a form like ".bin".
            if (string.Equals(property.PathType, "Absolute", StringComparison.OrdinalIgnoreCase) && !Path.IsPathFullyQualified(value))
                violation = InstrumentLibraryFilePropertyValidationException.ViolationTypeCode.FilePathNotAbsolute;
            else if (string.Equals(property.PathType, "Relative", StringComparison.OrdinalIgnoreCase) && Path.IsPathRooted(value))
                violation = InstrumentLibraryFilePropertyValidationException.ViolationTypeCode.FilePathNotRelative;
            else if (fileTypes.Length > 0 && !fileTypes.Split(';', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
                                                       .Contains(Path.GetExtension(value), StringComparer.OrdinalIgnoreCase))
                violation = InstrumentLibraryFilePropertyValidationException.ViolationTypeCode.IncorrectFileType;
            else if (property.MustExist && !File.Exists(value))
                violation = InstrumentLibraryFilePropertyValidationException.ViolationTypeCode.FileDoesNotExist;

            // The thrown exception carries the FileTypes text as its Limits, so an empty list
            // gives empty limits.
            if (violation.HasValue)
                throw new InstrumentLibraryFilePropertyValidationException(property.Name, value, violation.Value, fileTypes);
        }
    }
}
