/*
 * Builds an AndroidManifestFile from an XmlDocument. The top-level pass reads the XML declaration
 * into the file's declaration attributes and parses a root element named manifest; other top-level
 * nodes are ignored. Each element is created by the IParseable operator for its tag and takes all
 * its XML attributes as custom attributes. Known children are handed back to that operator through
 * SetChild. Children the operator does not list, and all children of an element without an
 * operator, become custom elements, and so do all their descendants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Unity.Android.Gradle.Manifest
{
    static class Parser
    {
        public static AndroidManifestFile Parse(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
                throw new ArgumentNullException("Xml document cannot be null.");

            return ParseManifestFileElement(xmlDocument);
        }

        private static void ParseAttributes(XmlElement xmlElement, BaseElement container)
        {
            if (xmlElement == null)
                throw new ArgumentNullException("Xml element cannot be null.");

            // Each attribute, including namespaced and xmlns ones, goes through SetCustomAttribute
            // under its qualified name, such as android:name.
            var nodeAttributes = xmlElement.Attributes;
            foreach (var attribute in nodeAttributes)
            {
                if (attribute is XmlAttribute xmlAttribute)
                    container.SetCustomAttribute(xmlAttribute.Name, xmlAttribute.Value);
            }
        }

        private static BaseElement ParseElement(XmlElement xmlElement)
        {
            // ParseElement is reached only for the manifest root or for a child that its parent's
            // operator lists as supported, so the tag is expected to have an operator;
            // CreateElement is called on it unchecked.
            var parentOperator = OperatorFactory.GetOperator<IParseable>(xmlElement.Name);
            var element = parentOperator.CreateElement();

            ParseAttributes(xmlElement, element);
            ParseElementChildren(xmlElement, element, parentOperator);
            return element;
        }

        private static void ParseElementChildren(XmlElement xmlElement, BaseElement parent, IParseable parentOperator)
        {
            if (!xmlElement.HasChildNodes)
            {
                return;
            }

            foreach (var child in xmlElement.ChildNodes)
            {
                // Text, comment and other non-element nodes are skipped, so they do not reach the
                // model.
                if (!(child is XmlNode xmlChildNode) || xmlChildNode.NodeType != XmlNodeType.Element)
                    continue;

                // if parent doesn't have a known operator or isn't capable of handling this tag treat it as a custom element
                if (parentOperator == null || !parentOperator.GetSupportedChildrenNames().Contains(xmlChildNode.Name))
                {
                    // Stays null when the child has no attributes.
                    Dictionary<string, string> attributes = null;
                    if (xmlChildNode.Attributes != null && xmlChildNode.Attributes.Count > 0)
                    {
                        attributes = new Dictionary<string, string>();
                        foreach (XmlAttribute attribute in xmlChildNode.Attributes)
                        {
                            attributes[attribute.Name] = attribute.Value;
                        }
                    }
                    var customElement = parent.AddCustomElement(xmlChildNode.Name, attributes);
                    // A custom element holds no typed children, so every descendant is stored as
                    // a custom element, even under a tag that has an operator.
                    ParseElementChildren(xmlChildNode as XmlElement, customElement, null);
                    continue;
                }

                var element = ParseElement(xmlChildNode as XmlElement);
                // The parent's operator attaches the typed child to the parent element.
                parentOperator.SetChild(parent, element);
            }
        }

        private static void ParseDeclaration(XmlDeclaration xmlDeclaration, AndroidManifestFile container)
        {
            if (xmlDeclaration == null)
                throw new ArgumentNullException("Xml declaration element cannot be null.");

            // A missing encoding or version falls back to utf-8 and 1.0. Standalone is stored only
            // when present.
            container.Xml.DeclarationAttributes.Encoding
                .Set(string.IsNullOrEmpty(xmlDeclaration.Encoding) ? "utf-8" : xmlDeclaration.Encoding);

            container.Xml.DeclarationAttributes.Version
                .Set(string.IsNullOrEmpty(xmlDeclaration.Version) ? "1.0" : xmlDeclaration.Version);

            if (!string.IsNullOrEmpty(xmlDeclaration.Standalone))
            {
                container.Xml.SetCustomAttribute("standalone", xmlDeclaration.Standalone);
            }
        }

        static AndroidManifestFile ParseManifestFileElement(XmlNode xmlNode)
        {
            var container = new AndroidManifestFile();

            // An empty document yields a file with no manifest assigned.
            if (!xmlNode.HasChildNodes)
                return container;

            foreach (var child in xmlNode.ChildNodes)
            {
                if (!(child is XmlNode xmlChildNode))
                    continue;

                switch (xmlChildNode.NodeType)
                {
                    case XmlNodeType.XmlDeclaration:
                        ParseDeclaration(xmlChildNode as XmlDeclaration, container);
                        break;
                    case XmlNodeType.Element:
                        // Only a root element named manifest is kept. The cast yields null if the
                        // operator creates some other element type.
                        if (xmlChildNode.Name.Equals("manifest"))
                            container.Manifest = ParseElement(xmlChildNode as XmlElement) as Manifest;
                        break;
                }
            }

            return container;
        }
    }
}
