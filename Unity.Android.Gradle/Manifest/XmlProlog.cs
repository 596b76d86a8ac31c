/*
 * Models the XML declaration at the top of the manifest, with version, encoding and standalone
 * values, under the element name xml. Construction, copying and Clone follow the manifest
 * elements. Its container does not derive from BaseAttributesContainer, so no base constructor
 * runs, and the three attributes are created only through the parent's AddDefaultAttribute calls.
 */
using System.Collections.Generic;
using NiceIO;
using System;

namespace Unity.Android.Gradle.Manifest
{
    public sealed class XmlProlog : BaseElement
    {
        /// <summary>
        /// Declaration values exposed as constants for callers; the constructors here take their
        /// initial attribute values from AttributeFactory instead.
        /// </summary>
        public const string DefaultVersion  = "1.0";
        public const string DefaultEncoding = "utf-8";

        public AttributesContainer DeclarationAttributes { get; }

        public XmlProlog() : base ("xml")
        {
            DeclarationAttributes = new AttributesContainer(this);
        }

        public XmlProlog(XmlProlog xmlProlog) : base (xmlProlog)
        {
            DeclarationAttributes = new AttributesContainer(this, xmlProlog.DeclarationAttributes);
        }

        internal override BaseElement Clone()
        {
            return new XmlProlog(this);
        }

        public sealed class AttributesContainer
        {
            public AttributeString Version                { get; }
            public AttributeString Encoding               { get; }
            public AttributeEnumString<Standalone> Standalone { get; }

            internal List<BaseAttribute> DefaultAttributes = new List<BaseAttribute>();

            internal AttributesContainer(BaseElement parent)
            {
                Version          = parent.AddDefaultAttribute<AttributeString>(AttributeFactory.CreateVersion(parent));
                Encoding         = parent.AddDefaultAttribute<AttributeString>(AttributeFactory.CreateEncoding(parent));
                Standalone       = parent.AddDefaultAttribute<AttributeEnumString<Standalone>>(AttributeFactory.CreateStandalone(parent));
            }

            /// <summary>
            /// Copies each attribute against the new parent, so the clone's declaration values can
            /// change without touching the source.
            /// </summary>
            internal AttributesContainer(BaseElement parent, AttributesContainer container)
            {
                Version    = parent.AddDefaultAttribute<AttributeString>(new AttributeString(parent, container.Version));
                Encoding   = parent.AddDefaultAttribute<AttributeString>(new AttributeString(parent, container.Encoding));
                Standalone = parent.AddDefaultAttribute<AttributeEnumString<Standalone>>(new AttributeEnumString<Standalone>(parent, container.Standalone));
            }
        }
    }
}
