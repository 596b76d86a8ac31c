/*
 * Models the uses-sdk manifest entry with integer minimum, maximum and target SDK versions. The
 * default constructor creates the attributes through AttributeFactory. The copy constructor
 * rebuilds every attribute from the source container against the new element, and Clone uses that
 * copy constructor.
 */
using NiceIO;
using System.Xml.Linq;

namespace Unity.Android.Gradle.Manifest
{
    public sealed class UsesSdk : BaseElement
    {
        public AttributesContainer Attributes { get; }

        public UsesSdk() : base ("uses-sdk")
        {
            Attributes = new AttributesContainer(this);
        }

        public UsesSdk(UsesSdk usesSdk) : base (usesSdk)
        {
            // Passing this, not the source, as the parent means the copied attributes are added to
            // the new element.
            Attributes = new AttributesContainer(this, usesSdk.Attributes);
        }

        internal override BaseElement Clone()
        {
            return new UsesSdk(this);
        }

        public sealed class AttributesContainer : BaseAttributesContainer
        {
            public AttributeInteger MinSdkVersion    { get; }
            public AttributeInteger MaxSdkVersion    { get; }
            public AttributeInteger TargetSdkVersion { get; }

            internal AttributesContainer(BaseElement parent) : base(parent)
            {
                // The three version attributes are created in min, max, target order, and the copy
                // constructor below keeps the same order.
                MinSdkVersion    = parent.AddDefaultAttribute<AttributeInteger>(AttributeFactory.CreateMinSdkVersion(parent));
                MaxSdkVersion    = parent.AddDefaultAttribute<AttributeInteger>(AttributeFactory.CreateMaxSdkVersion(parent));
                TargetSdkVersion = parent.AddDefaultAttribute<AttributeInteger>(AttributeFactory.CreateTargetSdkVersion(parent));
            }

            internal AttributesContainer(BaseElement parent, AttributesContainer container) : base(parent, container)
            {
                MinSdkVersion    = parent.AddDefaultAttribute<AttributeInteger>(new AttributeInteger(parent, container.MinSdkVersion));
                MaxSdkVersion    = parent.AddDefaultAttribute<AttributeInteger>(new AttributeInteger(parent, container.MaxSdkVersion));
                TargetSdkVersion = parent.AddDefaultAttribute<AttributeInteger>(new AttributeInteger(parent, container.TargetSdkVersion));
            }
        }
    }
}
