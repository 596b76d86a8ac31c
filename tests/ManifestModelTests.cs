/*
 * Exercises the Android manifest model through parsing, serializing, editing and merging. Each
 * test builds a model, either by loading XML text through the Parse helper or by creating elements
 * directly, then changes it and checks typed members, custom attributes, serialized text or merge
 * state. The merge tests clone a parsed manifest, edit the clone as a set of mods, and pass the
 * original and the clone to Merger.MergeElements. A MergeState collects the log and conflicts and
 * can be reused or cloned across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Unity.Android.Gradle.Manifest;
using Xunit;

namespace Tests
{
    public class ManifestModelTests
    {
        /// <summary>
        /// The serialize test expects this exact string back, so any edit must keep the
        /// serializer's own form: no whitespace between tags and empty elements self-closed.
        /// </summary>
        const string k_Manifest =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<manifest xmlns:android=\"http://schemas.android.com/apk/res/android\" package=\"com.test\">" +
            "<uses-permission android:name=\"android.permission.CAMERA\" />" +
            "<application android:label=\"Test\">" +
            "<activity android:name=\"Main\"><intent-filter><action android:name=\"MAIN\" /></intent-filter><unknown a=\"1\" /></activity>" +
            "</application>" +
            "<uses-sdk android:minSdkVersion=\"23\" />" +
            "</manifest>";

        /// <summary>
        /// Parser.Parse takes an XmlDocument, so the text is loaded first, and malformed text makes
        /// LoadXml throw before the parser runs.
        /// </summary>
        static AndroidManifestFile Parse(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return Parser.Parse(document);
        }

        [Fact]
        public void ParseBuildsTypedElementsAndCustomOnes()
        {
            var file = Parse(k_Manifest);
            // Single throws unless exactly one activity was parsed, so this also checks that none
            // was dropped or duplicated.
            var activity = file.Manifest.Application.ActivityList.Single();

            Assert.Equal("utf-8", file.Xml.DeclarationAttributes.Encoding.Get());
            // Attributes with no typed property are read by their full prefixed name, as written
            // in the XML.
            Assert.Equal("android.permission.CAMERA", file.Manifest.UsesPermissionList.Single().GetCustomAttribute("android:name").Value);
            Assert.Equal("MAIN", activity.IntentFilterList.Single().ActionList.Single().GetCustomAttribute("android:name").Value);
            Assert.Equal("unknown", activity.CustomElements.Single().GetName());
            Assert.Equal(23, file.Manifest.UsesSdk.Attributes.MinSdkVersion.Get());
            // An element missing from the XML still has an object, and it reports itself as not
            // included.
            Assert.False(file.Manifest.SupportsScreens.IsIncluded);

            // A known tag under a parent that does not list it stays custom, and so do its children.
            var misplaced = Parse("<manifest><application><intent-filter><action name=\"MAIN\" /></intent-filter></application></manifest>");
            // Because intent-filter is custom under application, its action child is reached one
            // CustomElements level further down rather than as a typed list.
            Assert.Equal("action", misplaced.Manifest.Application.CustomElements.Single().CustomElements.Single().GetName());
        }

        [Fact]
        public void SerializeWritesTheParsedManifestBack()
        {
            var document = Serializer.Serialize(Parse(k_Manifest));

            // Matching the input exactly shows that the declaration, the attribute order and the
            // unknown element all survive the round trip.
            Assert.Equal(k_Manifest, document.OuterXml);
        }

        [Fact]
        public void PrefixDeclaredOnAnElementIsNotVisibleToItsSibling()
        {
            var file = Parse(k_Manifest);
            // The xmlns attribute is set first, so the prefix is declared on this element by the
            // time app:flag is written.
            file.Manifest.UsesPermissionList.Single().SetCustomAttribute("xmlns:app", "urn:app");
            file.Manifest.UsesPermissionList.Single().SetCustomAttribute("app:flag", "1");
            Assert.Contains("app:flag=\"1\"", Serializer.Serialize(file).OuterXml);

            file.Manifest.Application.SetCustomAttribute("app:flag", "1");
            // Application is a sibling of uses-permission, so the prefix declared there does not
            // reach it, and serializing throws.
            Assert.Throws<ArgumentException>(() => Serializer.Serialize(file));
        }

        [Fact]
        public void ElementsAreAddedFoundRemovedAndClonedWithTypedAttributes()
        {
            var manifest = new Manifest();
            var sdk23 = new UsesPermissionSdk23();
            sdk23.Attributes.Name.Set("android.permission.CAMERA");
            sdk23.Attributes.MaxSdkVersion.Set(30);
            manifest.UsesPermissionSdk23List.AddElement(sdk23);
            var file = new AndroidManifestFile { Manifest = manifest };
            file.Xml.DeclarationAttributes.Standalone.Set(Standalone.Yes);

            // The clone is taken before the removal, so it still holds the element under the same
            // ID.
            var clone = (Manifest)manifest.Clone();
            // The lookup matches on the prefixed attribute name and its value, and it returns the
            // same instance that was added.
            var found = manifest.UsesPermissionSdk23List.GetElement(new Dictionary<string, string> { { "android:name", "android.permission.CAMERA" } });
            manifest.UsesPermissionSdk23List.RemoveElement(sdk23.GetID());

            Assert.Same(sdk23, found);
            Assert.Empty(manifest.UsesPermissionSdk23List);
            Assert.Equal(30, clone.UsesPermissionSdk23List.GetElement(sdk23.GetID()).Attributes.MaxSdkVersion.Get());
            // Once its only child is removed, the manifest serializes as a self-closed element
            // after a declaration that now carries standalone.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?><manifest />", Serializer.Serialize(file).OuterXml);
        }

        [Fact]
        public void MergeAppliesModsInPlaceAndLogsRemovedElements()
        {
            var file = Parse(k_Manifest);
            var mods = (Manifest)file.Manifest.Clone();
            mods.Application.SetCustomAttribute("android:label", "Changed");
            mods.UsesPermissionList.Single().Remove();
            var state = new MergeState();

            Merger.MergeElements(file.Manifest, mods, state, false);

            Assert.Equal("Changed", file.Manifest.Application.GetCustomAttribute("android:label").Value);
            Assert.Empty(file.Manifest.UsesPermissionList);
            // The logged path joins element names with a colon and puts the permission's name
            // value in brackets.
            Assert.Contains(state.Log, l => l.Event == Unity.Android.Gradle.MergeStateInfoEvent.Removing && l.Path == "manifest:uses-permission[android.permission.CAMERA]");
            Assert.Empty(state.Conflicts);

            // An attribute that a merge left without a value takes a value again.
            var relabel = (Manifest)file.Manifest.Clone();
            relabel.Application.SetCustomAttribute("android:label", null);
            Merger.MergeElements(file.Manifest, relabel, state, true);
            relabel.Application.SetCustomAttribute("android:label", "Again");
            // Merging the null value and then merging a new value shows that the attribute can
            // take a value again.
            Merger.MergeElements(file.Manifest, relabel, state, true);
            Assert.Equal("Again", file.Manifest.Application.GetCustomAttribute("android:label").Value);
        }

        [Fact]
        public void ListMergePairsAnItemThatIsNotIncludedWithItsPartner()
        {
            var file = Parse(k_Manifest);
            var mods = (Manifest)file.Manifest.Clone();
            var permission = file.Manifest.UsesPermissionList.Single();
            permission.Remove();
            // After removing and re-adding, the permission stays in the list but is not included,
            // while its partner in mods is still included.
            file.Manifest.UsesPermissionList.AddElement(permission);

            Merger.MergeElements(file.Manifest.UsesPermissionList, mods.UsesPermissionList, new MergeState(), false);
            var added = file.Manifest.UsesPermissionList.Single();
            Assert.True(added.IsIncluded);
            // The merge includes the item again and keeps its ID.
            Assert.Equal(permission.GetID(), added.GetID());

            var excluded = mods.UsesPermissionList.Single();
            excluded.Remove();
            mods.UsesPermissionList.AddElement(excluded);
            Merger.MergeElements(file.Manifest.UsesPermissionList, mods.UsesPermissionList, new MergeState(), false);
            // When it is the partner in mods that is excluded, the merge drops the item from the
            // file's list.
            Assert.Empty(file.Manifest.UsesPermissionList);
        }

        [Fact]
        public void BothSidesChangingOneAttributeIsAConflictUnlessModsResolve()
        {
            var file = Parse(k_Manifest);
            var first = (Manifest)file.Manifest.Clone();
            var second = (Manifest)file.Manifest.Clone();
            first.Application.SetCustomAttribute("android:label", "First");
            second.Application.SetCustomAttribute("android:label", "Second");
            var state = new MergeState();

            Merger.MergeElements(file.Manifest, first, state, false);
            // Both branches start from the state recorded by the first merge, which already holds
            // the First label.
            var resolved = state.Clone();
            // Merging into a clone with true leaves the file unchanged and produces no conflict.
            Merger.MergeElements((Manifest)file.Manifest.Clone(), second, resolved, true);
            Merger.MergeElements(file.Manifest, second, state, false);

            Assert.Empty(resolved.Conflicts);
            var conflict = Assert.Single(state.Conflicts);
            // The conflict ID is the element's ID joined to the attribute name by a colon.
            Assert.True(conflict.MatchesID($"{file.Manifest.Application.GetID()}:android:label"));
        }
    }
}
