/*
 * Runs after the player's Gradle project is generated. Every AndroidProjectFilesModifier in the
 * loaded assemblies runs in callbackOrder: its Setup declares outputs and copies, the project's
 * files are read into an AndroidProjectFiles (manifests through the manifest Parser, Gradle files
 * through the Gradle model; declared outputs start from the file on disk or empty, a manifest
 * from an empty manifest root), its
 * OnModifyAndroidProjectFiles changes them, and they are written back with the declared copies.
 * Copy sources are relative to the Unity project (a GUID is resolved to its asset's path first),
 * destinations to the Gradle project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Unity.Android.Gradle;
using Unity.Android.Gradle.Manifest;
using UnityEditor.Modules;
using Application = UnityEngine.Application;

namespace UnityEditor.Android
{
    class AndroidBuildPostprocessor : IBuildPostprocessor
    {
        const string k_LauncherManifest = "launcher/src/main/AndroidManifest.xml";
        const string k_UnityLibraryManifest = "unityLibrary/src/main/AndroidManifest.xml";

        public void PostProcess(BuildPostProcessArgs args)
        {
            var modifiers = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(AndroidProjectFilesModifier)))
                .Select(t => (AndroidProjectFilesModifier)Activator.CreateInstance(t))
                .OrderBy(m => m.callbackOrder);
            foreach (var modifier in modifiers)
                ModifyProject(modifier, args.installPath);
        }

        static void ModifyProject(AndroidProjectFilesModifier modifier, string project)
        {
            var context = modifier.Setup() ?? new AndroidProjectFilesModifierContext();
            var outputs = context.Outputs;
            // The modifier changes the fixed files in place (their properties give it no way to replace them), so the
            // objects read here, with their paths kept in gradleFiles, are the ones written back.
            var launcherManifest = ReadManifest(project, k_LauncherManifest);
            var unityLibraryManifest = ReadManifest(project, k_UnityLibraryManifest);
            var gradleFiles = new List<(string, BaseGradleFile)>();
            T Gradle<T>(string path) where T : BaseGradleFile, new()
            {
                var gradle = ReadGradle<T>(project, path);
                gradleFiles.Add((path, gradle));
                return gradle;
            }
            var libraries = Path.Combine(project, "libraries");
            var files = new AndroidProjectFiles
            {
                LauncherManifest = launcherManifest,
                UnityLibraryManifest = unityLibraryManifest,
                LauncherBuildGradle = Gradle<ModuleBuildGradleFile>("launcher/build.gradle"),
                UnityLibraryBuildGradle = Gradle<ModuleBuildGradleFile>("unityLibrary/build.gradle"),
                ProjectLevelBuildGradle = Gradle<ProjectLevelBuildGradleFile>("build.gradle"),
                GradleSettings = Gradle<GradleSettingsFile>("settings.gradle"),
                GradleProperties = Gradle<GradlePropertiesFile>("gradle.properties"),
                AdditionalLibrariesBuildGradleFiles = (Directory.Exists(libraries) ? Directory.GetDirectories(libraries) : new string[0])
                    .Select(d => "libraries/" + Path.GetFileName(d) + "/build.gradle").Where(p => File.Exists(Path.Combine(project, p)))
                    .ToDictionary(p => p, p => Gradle<ModuleBuildGradleFile>(p))
            };
            foreach (var path in outputs.AdditionalManifests)
                files.AdditionalManifestsDictionary[path] = ReadManifest(project, path) ?? new AndroidManifestFile { Manifest = new Manifest() };
            foreach (var path in outputs.AdditionalBuildGradleFiles)
                files.AdditionalBuildGradleFilesDictionary[path] = ReadGradle<ModuleBuildGradleFile>(project, path) ?? new ModuleBuildGradleFile();
            foreach (var path in outputs.AdditionalGradleSettings)
                files.AdditionalGradleSettingsDictionary[path] = ReadGradle<GradleSettingsFile>(project, path) ?? new GradleSettingsFile();
            foreach (var path in outputs.AdditionalGradleProperties)
                files.AdditionalGradlePropertiesDictionary[path] = ReadGradle<GradlePropertiesFile>(project, path) ?? new GradlePropertiesFile();
            foreach (var path in outputs.AdditionalFilesWithContents)
                files.AdditionalFilesWithContentsDictionary[path] = File.Exists(Path.Combine(project, path)) ? File.ReadAllBytes(Path.Combine(project, path)) : new byte[0];

            modifier.OnModifyAndroidProjectFiles(files);

            WriteManifest(project, k_LauncherManifest, launcherManifest);
            WriteManifest(project, k_UnityLibraryManifest, unityLibraryManifest);
            foreach (var manifest in files.AdditionalManifestsDictionary)
                WriteManifest(project, manifest.Key, manifest.Value);
            // Declared outputs may have been replaced through the Set methods, so they are taken from the dictionaries.
            foreach (var (path, file) in gradleFiles
                .Concat(files.AdditionalBuildGradleFilesDictionary.Select(f => (f.Key, (BaseGradleFile)f.Value)))
                .Concat(files.AdditionalGradleSettingsDictionary.Select(f => (f.Key, (BaseGradleFile)f.Value)))
                .Concat(files.AdditionalGradlePropertiesDictionary.Select(f => (f.Key, (BaseGradleFile)f.Value))))
                WriteFile(project, path, file == null ? null : System.Text.Encoding.UTF8.GetBytes(file.ToString()));
            foreach (var file in files.AdditionalFilesWithContentsDictionary)
                WriteFile(project, file.Key, file.Value);

            var unityProject = Path.GetDirectoryName(Application.dataPath);
            foreach (var copy in context.AdditionalFilesToCopy.Values.Concat(context.AdditionalFilesAsGUIDsToCopy.Values
                .Select(c => c with { SourceFile = AssetDatabase.GUIDToAssetPath(c.SourceFile) })))
                WriteFile(project, copy.DestinationFile, File.ReadAllBytes(Path.Combine(unityProject, copy.SourceFile)));
            foreach (var copy in context.AdditionalDirectoriesToCopy.Values.Concat(context.AdditionalDirectoriesAsGUIDsToCopy.Values
                .Select(c => c with { SourceDirectory = AssetDatabase.GUIDToAssetPath(c.SourceDirectory) })))
            {
                var source = Path.Combine(unityProject, copy.SourceDirectory);
                foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    var relative = Path.GetRelativePath(source, file);
                    if ((copy.IncludePattern == null || Regex.IsMatch(relative, copy.IncludePattern)) && (copy.ExcludePattern == null || !Regex.IsMatch(relative, copy.ExcludePattern)))
                        WriteFile(project, Path.Combine(copy.DestinationDirectory, relative), File.ReadAllBytes(file));
                }
            }
        }

        static AndroidManifestFile ReadManifest(string project, string path)
        {
            var file = Path.Combine(project, path);
            if (!File.Exists(file))
                return null;
            var document = new XmlDocument();
            document.Load(file);
            return Parser.Parse(document);
        }

        static T ReadGradle<T>(string project, string path) where T : BaseGradleFile, new()
        {
            var file = Path.Combine(project, path);
            if (!File.Exists(file))
                return null;
            var gradle = new T();
            gradle.Parse(File.ReadAllText(file));
            return gradle;
        }

        static void WriteManifest(string project, string path, AndroidManifestFile manifest)
        {
            if (manifest == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(project, path)));
            Serializer.Serialize(manifest).Save(Path.Combine(project, path));
        }

        /// <summary>
        /// Files that were not read (null) are left as they are.
        /// </summary>
        static void WriteFile(string project, string path, byte[] contents)
        {
            if (contents == null)
                return;
            var file = Path.Combine(project, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, contents);
        }
    }
}
