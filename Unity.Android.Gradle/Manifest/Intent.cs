/*
 * An intent of the queries element of the manifest, with its typed children in lists and in single
 * slots; a slot stays out of the file until it is parsed or set.
 */
namespace Unity.Android.Gradle.Manifest
{
    public sealed class Intent : BaseElement
    {
        public ElementsList<Data> DataList { get; internal set; }
        public Action Action { get; internal set; }

        public Intent() : base("intent")
        {
            DataList = new ElementsList<Data>(this);
            Action = AddDefaultElement(new Action { IsIncluded = false });
        }

        Intent(Intent intent) : base(intent)
        {
            DataList = new ElementsList<Data>(intent.DataList, this);
            Action = AddDefaultElement(ManifestUtils.CloneElement(intent.Action));
        }

        internal override BaseElement Clone()
        {
            return new Intent(this);
        }
    }
}
