/*
 * Models a uses-permission-sdk-23 manifest entry with a string name and an integer max SDK
 * version. The default constructor builds fresh attributes from AttributeFactory. The copy
 * constructor rebuilds each attribute from the source's attribute. Clone goes through that copy
 * constructor, so a copied list gets its own element.
 */
using NiceIO;
using System.Xml.Linq;

namespace Unity.Android.Gradle.Manifest
{
    public sealed class UsesPermissionSdk23 : BaseElement
    {
        public AttributesContainer Attributes { get; }

        public UsesPermissionSdk23() : base ("uses-permission-sdk-23")
        {
            Attributes = new AttributesContainer(this);
        }

        public UsesPermissionSdk23(UsesPermissionSdk23 usesPermissionSdk23) : base (usesPermissionSdk23)
        {
            // The new container is bound to this instance, not the source, so the copied
            // attributes belong to the copy.
            Attributes = new AttributesContainer(this, usesPermissionSdk23.Attributes);
        }

        internal override BaseElement Clone()
        {
            return new UsesPermissionSdk23(this);
        }

        public sealed class AttributesContainer : BaseAttributesContainer
        {
            public AttributeString Name           { get; }
            public AttributeInteger MaxSdkVersion { get; }

            internal AttributesContainer(BaseElement parent) : base(parent)
            {
                // Each attribute passes through the parent's AddDefaultAttribute, and the returned
                // object is what the property keeps.
                Name          = parent.AddDefaultAttribute<AttributeString>(AttributeFactory.CreateName(parent));
                MaxSdkVersion = parent.AddDefaultAttribute<AttributeInteger>(AttributeFactory.CreateMaxSdkVersion(parent));
            }

            internal AttributesContainer(BaseElement parent, AttributesContainer container) : base(parent, container)
            {
                Name          = parent.AddDefaultAttribute<AttributeString>(new AttributeString(parent, container.Name));
                MaxSdkVersion = parent.AddDefaultAttribute<AttributeInteger>(new AttributeInteger(parent, container.MaxSdkVersion));
            }
        }
    }
}
