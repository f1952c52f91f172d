using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace NationalInstruments.PinMapFramework
{
    /// <summary>
    /// Checks the schema version attribute on the root element of an XML file before the file is
    /// loaded and validated against its schema.
    /// </summary>
    public abstract class XmlSchemaVersionVerifier
    {
        private const string SchemaVersionAttribute = "schemaVersion";

        /// <summary>The schema version that this library was built for.</summary>
        protected abstract Version CurrentSchemaVersion { get; }

        /// <summary>The local name of the root element that carries the schemaVersion attribute.</summary>
        protected abstract string VersionedElement { get; }

        /// <summary>The message for a schema validation error: {0} is the line number and {1} the validator's message.</summary>
        protected abstract string XmlValidationErrorMessage { get; }

        /// <summary>The message for a schema validation warning.</summary>
        protected abstract string XmlValidationWarningMessage { get; }

        /// <summary>The message for an unsupported schema version: {0} is the file's version and {1} the current version.</summary>
        protected abstract string InvalidXmlSchemaVersionErrorMessage { get; }

        /// <summary>The message for a newer schema version that is still supported: {0} is the file's version and {1} the current version.</summary>
        protected abstract string InvalidXmlSchemaVersionWarningMessage { get; }

        /// <summary>The message for a root element without a schemaVersion attribute.</summary>
        protected abstract string MissingXmlSchemaVersionErrorMessage { get; }

        /// <summary>Returns whether the given schema version can be read.</summary>
        /// <param name="schemaVersion">The schemaVersion attribute's value.</param>
        protected abstract bool IsSupportedSchemaVersion(string schemaVersion);

        /// <summary>Returns whether the given schema version is supported but newer than the current one.</summary>
        /// <param name="schemaVersion">The schemaVersion attribute's value.</param>
        protected abstract bool IsFutureSupportedSchemaVersion(string schemaVersion);

        /// <summary>
        /// Reads the schemaVersion attribute of the root element and checks it.
        /// </summary>
        /// <param name="reader">The reader over the XML file. It is read up to the root element and not closed; the caller rewinds its stream.</param>
        /// <param name="errorOrWarningMessage">
        /// The error message when false is returned; the warning message when true is returned for a newer
        /// supported version; otherwise null.
        /// </param>
        /// <returns>False when the version is missing or not supported; otherwise true.</returns>
        public bool ValidateSchemaVersion(StreamReader reader, out string errorOrWarningMessage)
        {
            errorOrWarningMessage = null;
            string schemaVersion;

            try
            {
                using (XmlReader xmlReader = XmlReader.Create(reader))
                {
                    // A root element with another name is left to the schema validation, which
                    // reports it with its line number.
                    if (xmlReader.MoveToContent() != XmlNodeType.Element || xmlReader.LocalName != VersionedElement)
                    {
                        return true;
                    }

                    schemaVersion = xmlReader.GetAttribute(SchemaVersionAttribute);
                }
            }
            catch (XmlException)
            {
                // Malformed XML is reported, with its line number, when the caller loads the file.
                return true;
            }

            if (schemaVersion == null)
            {
                errorOrWarningMessage = MissingXmlSchemaVersionErrorMessage;
                return false;
            }

            if (!IsSupportedSchemaVersion(schemaVersion))
            {
                errorOrWarningMessage = string.Format(CultureInfo.CurrentCulture, InvalidXmlSchemaVersionErrorMessage, schemaVersion, CurrentSchemaVersion);
                return false;
            }

            if (IsFutureSupportedSchemaVersion(schemaVersion))
            {
                errorOrWarningMessage = string.Format(CultureInfo.CurrentCulture, InvalidXmlSchemaVersionWarningMessage, schemaVersion, CurrentSchemaVersion);
            }

            return true;
        }
    }
}
