/*
 * Tests the Gradle file model through its public calls. They cover typed property and block
 * members on each file, parsing text into those members or into plain elements, and cloning and
 * writing back to text. They also cover merging one file's changes into another through a shared
 * MergeState, and the rules elements keep about dependencies, raw values and detached parents.
 * Each test builds its own inputs from scratch, so no test relies on another running first.
 */
using System;
using System.Linq;
using Unity.Android.Gradle;
using Xunit;

namespace Tests
{
    public class GradleModelTests
    {
        [Fact]
        public void FilesHoldPropertiesAndBlocksAndCloneWithText()
        {
            var properties = new GradlePropertiesFile();
            properties.JvmArgs.Set("-Xmx4096M");
            properties.Parallel.Set(true);
            var local = new LocalPropertiesFile();
            local.SdkDir.Set("/sdk");
            var settings = new GradleSettingsFile();
            settings.IncludeList.AddPluginByName(":unityLibrary");

            // Clone returns the base type, so the cast is needed to reach the typed members. The
            // clone must keep each property's value and ID, and write one key=value line per set
            // property in declaration order, joined by a single newline with none trailing.
            var clone = (GradlePropertiesFile)properties.Clone();

            Assert.True(clone.Parallel.Get());
            Assert.Equal(properties.JvmArgs.GetID(), clone.JvmArgs.GetID());
            Assert.Equal("org.gradle.jvmargs=-Xmx4096M\norg.gradle.parallel=true", clone.ToString());
            // Local properties are written as key and value separated by a space rather than '=',
            // as the expected text shows.
            Assert.Equal("sdk.dir /sdk", local.GetRaw());
            Assert.Equal("include ':unityLibrary'", ((GradleSettingsFile)settings.Clone()).ToString());
        }

        [Fact]
        public void ParseFillsDefaultsAndRoutesIncludesToIncludeList()
        {
            var settings = new GradleSettingsFile();
            // The text mixes a known block, an include with a quoted name and an include with a
            // bare word. Only the quoted include lands in IncludeList, the bare one stays a plain
            // element, and the block body loses its indentation.
            settings.Parse("pluginManagement {\n  repositories {\n    google()\n  }\n}\ninclude 'unityLibrary'\ninclude foo\n");
            var properties = new GradlePropertiesFile();
            // Spaces around '=' are trimmed for the known jvmargs key, while the unknown androidX
            // key stays a plain element with its raw text unchanged.
            properties.Parse("org.gradle.jvmargs = -Xmx2g\nandroid.useAndroidX=true");

            Assert.Equal("include 'unityLibrary'", settings.IncludeList.ToString());
            Assert.Equal("repositories {\ngoogle()\n}", settings.PluginManagement.GetRaw());
            Assert.Equal("include foo", settings.Elements.Single().GetRaw());
            Assert.Equal("-Xmx2g", properties.JvmArgs.Get());
            Assert.Equal("android.useAndroidX=true", properties.Elements.Single().GetRaw());
        }

        [Fact]
        public void ParsedFileIsWrittenInItsOwnOrderWithAddedElementsAfterIt()
        {
            // The original indentation, line breaks and block order must survive a parse and clone
            // round trip, with the added element appended after one newline.
            var text = "pluginManagement {\n    repositories { google() }\n}\ninclude ':launcher', ':unityLibrary'\n" +
                "dependencyResolutionManagement {\n    repositories { mavenCentral() }\n}";
            var settings = new GradleSettingsFile();
            settings.Parse(text);
            settings.AddElement(new Element("rootProject.name = 'Game'"));

            Assert.Equal(text + "\nrootProject.name = 'Game'", ((GradleSettingsFile)settings.Clone()).ToString());
        }

        [Fact]
        public void MergeCopiesChangesAndLogsThem()
        {
            var baseFile = new GradlePropertiesFile();
            baseFile.JvmArgs.Set("-Xmx1g");
            // mods starts as a clone, so its JvmArgs keeps the ID of baseFile's (as the first test
            // checks) and the merge logs it as a modification. Parallel is set only in mods, and
            // the extra element is new.
            var mods = (GradlePropertiesFile)baseFile.Clone();
            mods.JvmArgs.Set("-Xmx2g");
            mods.Parallel.Set(true);
            mods.AddElement(new Element("android.useAndroidX=true"));
            var state = new MergeState();

            Merger.MergeElements(baseFile, mods, state, true);

            // After merging, baseFile must write exactly the same text as mods, and no conflict
            // may be recorded.
            Assert.Equal(mods.ToString(), baseFile.ToString());
            var messages = state.Log.Select(l => l.GenerateLogMessage()).ToList();
            Assert.Contains("Modifying property: org.gradle.jvmargs with previous value: -Xmx1g to new value: -Xmx2g in: GradlePropertiesFile:org.gradle.jvmargs", messages);
            Assert.Contains(messages, m => m.StartsWith("Adding element"));
            Assert.Empty(state.Conflicts);
        }

        [Fact]
        public void NestedBlockChangesAreLoggedAfterTheRemovalsOfItsSiblings()
        {
            var settings = new GradleSettingsFile();
            settings.AddElement(new Element("include 'old'"));
            var block = new PluginManagement();
            settings.AddElement(block);
            var name = new PropertyString("name", AssignType.Equals);
            block.AddElement(name);
            name.Set("a");
            // The clone shares IDs with settings, so the first element can be removed from mods by
            // the ID read from settings, and the nested property changed from "a" to "b".
            var mods = (GradleSettingsFile)settings.Clone();
            mods.RemoveElement(settings.Elements.First().GetID());
            ((BaseBlock)mods.Elements.Single()).Elements.OfType<PropertyString>().Single().Set("b");
            var state = new MergeState();

            Merger.MergeElements(settings, mods, state, false);

            var messages = state.Log.Select(l => l.GenerateLogMessage()).ToList();
            // Exactly two entries: the removal of the sibling comes first, then the nested change.
            // The new value must be written into the original property object held by name.
            Assert.Equal(2, messages.Count);
            Assert.StartsWith("Removing", messages[0]);
            Assert.StartsWith("Modifying property: name", messages[1]);
            Assert.Equal("b", name.Get());
        }

        [Fact]
        public void SecondChangeOfSameElementIsConflictWhenModsDoNotResolve()
        {
            var baseFile = new GradlePropertiesFile();
            baseFile.JvmArgs.Set("-Xmx1g");
            var first = (GradlePropertiesFile)baseFile.Clone();
            var second = (GradlePropertiesFile)baseFile.Clone();
            first.JvmArgs.Set("-Xmx2g");
            second.JvmArgs.Set("-Xmx3g");
            var state = new MergeState();

            // Both clones change the same property from -Xmx1g. The first merge applies -Xmx2g;
            // the second, run with the same MergeState, records one conflict yet still leaves
            // -Xmx3g in baseFile.
            Merger.MergeElements(baseFile, first, state, false);
            Merger.MergeElements(baseFile, second, state, false);

            var conflict = Assert.Single(state.Conflicts);
            Assert.StartsWith("Conflict: Modifying property", conflict.GenerateLogMessage());
            Assert.Equal("-Xmx3g", baseFile.JvmArgs.Get());
        }

        [Fact]
        public void ElementRulesGuardDependenciesRawValuesAndRemoval()
        {
            var file = new GradlePropertiesFile();
            file.JvmArgs.Set("-Xmx1g");
            file.Parallel.Set(true);
            // Parallel now depends on JvmArgs, so making JvmArgs depend on Parallel would close a
            // cycle and is rejected with ArgumentException.
            file.Parallel.AddElementDependency(file.JvmArgs);
            Assert.Throws<ArgumentException>(() => file.JvmArgs.AddElementDependency(file.Parallel));

            var block = new PluginManagement();
            var inner = new IncludeList();
            block.AddElement(inner);
            inner.AddPluginByName("lib");
            var grandChild = inner.Elements.Single();
            // Removing inner detaches it from block, so its Parent becomes null, and its own child
            // then refuses SetRaw with InvalidOperationException.
            inner.Remove();
            Assert.Null(inner.Parent);
            Assert.Throws<InvalidOperationException>(() => grandChild.SetRaw("include 'other'"));
        }

        [Fact]
        public void RawAncestorBlocksChildValueAndResolveReachesFile()
        {
            var settings = new GradleSettingsFile();
            settings.IncludeList.AddPluginByName("lib");
            var include = settings.IncludeList.Elements.Single();
            // Giving IncludeList raw text makes its existing child report empty. A child added
            // afterwards and then cleared cannot be given raw text while its parent holds raw
            // text.
            settings.IncludeList.SetRaw("include ':app'");
            var line = new Element("include ':x'");
            settings.IncludeList.AddElement(line);
            line.Clear();

            Assert.Throws<InvalidOperationException>(() => line.SetRaw("include ':y'"));
            Assert.True(include.IsEmpty());

            // Resolving a conflict on the nested IncludeList records its ID in the owning file's
            // ResolvedElements, reached through the parent chain.
            settings.IncludeList.ResolveConflict();
            Assert.Equal(new[] { settings.IncludeList.GetID() }, settings.ResolvedElements);
        }
    }
}
