/*
 * Turns an AndroidManifestFile back into an XmlDocument. It writes a declaration from the stored
 * version, encoding and standalone values, then the manifest tree. Each included element becomes
 * an XML element with its set default attributes and all its custom attributes. The ISerializable
 * operator for the tag then writes typed children, and custom elements are appended recursively. A
 * dictionary of namespace prefixes is copied for each element and extended with the xmlns:
 * attributes that element declares. A prefix is thus visible to the element and its descendants
 * but not to its siblings, and prefixes other than android, tools and xmlns must be declared this
 * way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    static class Serializer
    {
        /// <summary>
        /// Namespace URIs used for the android and tools prefixes.
        /// </summary>
        const string k_AndroidXmlNamespace = "http://schemas.android.com/apk/res/android";
        const string k_AndroidToolsXmlNamespace = "http://schemas.android.com/tools";

        public static XmlDocument Serialize(AndroidManifestFile manifestFile)
        {
            if (manifestFile == null)
                throw new ArgumentNullException("Xml ManifestFile object cannot be null.");

            return SerializeManifestFileElement(manifestFile);
        }

        /// <summary>
        /// Elements that are null or not included write nothing. Custom elements skip the operator
        /// step, so their children come only from their own CustomElements.
        /// </summary>
        internal static void SerializeElement(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, BaseElement element, bool isCustomElement = false)
        {
            // Only include merge elements if set.
            if (element == null || !element.IsIncluded)
                return;

            if (xmlParent == null)
                throw new ArgumentNullException("XML parent cannot be null.");

            var xmlNode = AppendEmptyXmlElement(ref xmlParent, element.GetName());

            // Copy all xmlns definitions
            var xmlnsCopy = xmlnsDefinitions.ToDictionary(xmlns => xmlns.Key, xmlns => xmlns.Value);

            // Check if any definitions were added along the way, xmlns attributes are automatically included in DefaultAttributes
            foreach (var attr in element.DefaultAttributes)
            {
                // For an xmlns:app key, the six-character prefix "xmlns:" is dropped, leaving
                // "app" mapped to the declared URI.
                if (attr.Key.StartsWith("xmlns:"))
                    xmlnsCopy[attr.Key.Substring(6)] = attr.Value.Value;
            }
            foreach (var attr in element.CustomAttributes)
            {
                if (attr.Key.StartsWith("xmlns:"))
                    xmlnsCopy[attr.Key.Substring(6)] = attr.Value.Value;
            }

            // Attributes are written after this element's own declarations are collected, so an
            // attribute may use a prefix declared on the same element.
            SerializeAttributes(ref xmlNode, xmlnsCopy, element);

            if (!isCustomElement)
            {
                // Typed elements are expected to have a serialization operator for their tag; its
                // result is used unchecked.
                var serializable = OperatorFactory.GetOperator<ISerializable>(xmlNode.Name);
                serializable.Serialize(xmlNode, xmlnsCopy, element);
            }

            // process xml custom elements
            foreach (var customElement in element.CustomElements)
            {
                SerializeElement(xmlNode, xmlnsCopy, customElement, isCustomElement: true);
            }
        }

        internal static void SerializeElement<T>(XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, ElementsList<T> elements) where T : BaseElement
        {
            foreach (var element in elements)
                SerializeElement(xmlParent, xmlnsDefinitions, element);
        }

        private static void SerializeAttributes(ref XmlNode xmlNode, Dictionary<string, string> xmlnsDefinitions, BaseElement element)
        {
            // Unset default attributes are skipped. A custom attribute with a null value is not
            // skipped and makes AppendNewXmlAttribute throw.
            foreach (var defaultAttr in element.DefaultAttributes)
            {
                // No need to add the attribute if it is unset
                if (defaultAttr.Value.Value == null)
                    continue;

                AppendNewXmlAttribute(ref xmlNode, xmlnsDefinitions, defaultAttr.Key, defaultAttr.Value.Value);
            }

            foreach (var attr in element.CustomAttributes)
            {
                AppendNewXmlAttribute(ref xmlNode, xmlnsDefinitions, attr.Key, attr.Value.Value);
            }
        }

        private static XmlDocument SerializeManifestFileElement(AndroidManifestFile manifestFile)
        {
            // Create xml document with a declaration.
            // This declaration will be used for saving the file.
            var xmlDoc = new XmlDocument();
            var xmlnsDefinitions = new Dictionary<string, string>();

            // A null version or encoding falls back to 1.0 and utf-8. Standalone is passed through
            // as stored.
            var xmlVersion = manifestFile.Xml.DeclarationAttributes.Version.Get() ?? "1.0";
            var xmlEncoding = manifestFile.Xml.DeclarationAttributes.Encoding.Get() ?? "utf-8";
            var xmlDeclaration =
                xmlDoc.CreateXmlDeclaration(xmlVersion, xmlEncoding, manifestFile.Xml.GetCustomAttribute("standalone").Value);
            // The document is still empty, so DocumentElement is null and the declaration is
            // appended as the first child.
            xmlDoc.InsertBefore(xmlDeclaration, xmlDoc.DocumentElement);

            SerializeElement(xmlDoc, xmlnsDefinitions, manifestFile.Manifest);
            return xmlDoc;
        }


        private static XmlNode AppendEmptyXmlElement(ref XmlNode xmlParent, string elementName)
        {
            if (elementName == null)
                throw new ArgumentNullException("Element name cannot be null.");

            // A document's OwnerDocument is null, so when the parent is the document itself it
            // serves as the factory.
            var xmlDocument = xmlParent.OwnerDocument ?? xmlParent as XmlDocument;
            var xmlElement = xmlDocument.CreateElement(elementName);
            xmlParent.AppendChild(xmlElement);
            return xmlElement;
        }

        private static void AppendNewXmlAttribute(
            ref XmlNode xmlParent, Dictionary<string, string> xmlnsDefinitions, string attributeName, string attributeValue)
        {
            if (attributeName == null)
                throw new ArgumentNullException("Attribute name cannot be null.");

            if (attributeValue == null)
                throw new ArgumentNullException("Attribute value cannot be null.");

            var xmlDocument = xmlParent.OwnerDocument ?? xmlParent as XmlDocument;
            var newAttribute = xmlDocument.CreateAttribute(attributeName);

            // Attribute name is the same as is in the xml file.
            // If the attribute is an custom namespace we want to replace the namespace beginning with correct one.
            // Check if the attribute contains only one namespace definition, duplicate namespace definitions are not allowed.
            var namespaceDefinitions = attributeName.Split(':');
            if (namespaceDefinitions.Length > 1)
            {
                var namespaceName = namespaceDefinitions[0];
                var attrName = namespaceDefinitions[1];

                switch (namespaceName)
                {
                    case "android":
                        newAttribute = xmlDocument.CreateAttribute("android", attrName, k_AndroidXmlNamespace);
                        break;

                    case "tools":
                        newAttribute = xmlDocument.CreateAttribute("tools", attrName, k_AndroidToolsXmlNamespace);
                        break;

                    // xmlns namespaces allow to add other namespaces
                    case "xmlns":
                        // An xmlns:prefix declaration keeps the attribute created earlier from its
                        // full qualified name.
                        break;

                    default:
                        // Any other prefix must already be declared on this element or an
                        // ancestor; otherwise the method throws.
                        if (xmlnsDefinitions.ContainsKey(namespaceName))
                        {
                            newAttribute = xmlDocument.CreateAttribute(namespaceName, attrName, xmlnsDefinitions[namespaceName]);
                        }
                        else
                            throw new ArgumentException($"Trying to set attribute \"{attrName}\" with unknown namespace \"{namespaceName}\". " +
                                "To use this namespace add a custom xmlns attribute defining the namespace.");
                        break;
                }
            }

            // The value is set after the attribute is created, whichever namespace branch was
            // taken above.
            newAttribute.Value = attributeValue;

            xmlParent.Attributes.Append(newAttribute);
        }
    }
}
