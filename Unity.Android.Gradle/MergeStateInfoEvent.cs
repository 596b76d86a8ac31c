/*
 * What a merge did to an element, shared by the gradle and the manifest merge logs.
 */
namespace Unity.Android.Gradle
{
    internal enum MergeStateInfoEvent
    {
        Adding,
        Removing,
        Modifying,
        Rewriting
    }
}
