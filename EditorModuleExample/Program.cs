/*
 * Example start of the editor's Android module: it does the editor's part and no more. It makes
 * an Android SDK folder (sdkmanager, the stand-in adb and one attached device) and a generated
 * Gradle project, loads the module, prints what each factory hands out, points the SDK
 * preference at the folder (which scans the devices), raises a USB change, fetches the build
 * window's targets, runs the build postprocessor with the modifier below, raises the editor's
 * quit event and unloads the module.
 */
using System;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEditor.Android;
using UnityEditor.Hardware;
using UnityEditor.Modules;

var work = Path.Combine(Path.GetTempPath(), "EditorModuleExample");
if (Directory.Exists(work))
    Directory.Delete(work, true);
var sdk = Path.Combine(work, "sdk");
var tools = Path.Combine(sdk, "platform-tools");
Directory.CreateDirectory(Path.Combine(sdk, "cmdline-tools", "latest", "bin"));
File.WriteAllText(Path.Combine(sdk, "cmdline-tools", "latest", "bin", "sdkmanager"), "");
Directory.CreateDirectory(tools);
// The adb executable is copied from the program's own output folder into platform-tools, next to
// devices.txt; adb.log is read back from this same folder at the end.
File.Copy(Path.Combine(AppContext.BaseDirectory, "adb"), Path.Combine(tools, "adb"));
File.WriteAllText(Path.Combine(tools, "devices.txt"), "emulator-5554 google Pixel 7\n");

UnityEngine.Application.dataPath = Path.Combine(work, "Assets");
Directory.CreateDirectory(UnityEngine.Application.dataPath);
// This notice is the file that ExampleModifier.Setup names as Assets/notice.txt, to be copied to
// launcher/notice.txt.
File.WriteAllText(Path.Combine(UnityEngine.Application.dataPath, "notice.txt"), "Made with the example modifier.\n");
var project = Path.Combine(work, "Prj");
Directory.CreateDirectory(Path.Combine(project, "unityLibrary", "src", "main"));
// The manifest starts with minSdkVersion 23 and gradle.properties with -Xmx2g;
// ExampleModifier.OnModifyAndroidProjectFiles sets the same two values to 24 and -Xmx4g.
File.WriteAllText(Path.Combine(project, "unityLibrary", "src", "main", "AndroidManifest.xml"),
    "<?xml version=\"1.0\" encoding=\"utf-8\"?><manifest xmlns:android=\"http://schemas.android.com/apk/res/android\"><uses-sdk android:minSdkVersion=\"23\" /></manifest>");
File.WriteAllText(Path.Combine(project, "gradle.properties"), "org.gradle.jvmargs=-Xmx2g\n");

var module = new TargetExtension();
module.OnLoad();
// Only the file name of each assembly reference is printed, through Path.GetFileName.
Console.WriteLine($"Module {module.TargetName} ({module.JamTarget}) loaded; assemblies for user scripts: {string.Join(", ", module.AssemblyReferencesForUserScripts.Select(Path.GetFileName))}");
Console.WriteLine("Scripting backends: " + string.Join(", ", module.CreateScriptingImplementations().Enabled()));
// The factory results are gathered as plain objects so that one loop can print each one's runtime
// type name.
foreach (var extension in new object[] { module.CreateBuildPostprocessor(), module.CreateSettingsEditorExtension(), module.CreatePreferenceWindowExtension(),
    module.CreatePluginImporterExtension(), module.CreateBuildWindowExtension(), module.CreateDeploymentTargetsExtension(),
    module.CreateTextureImportSettingsExtension(), module.GetEditorAnalyticsExtension() })
    Console.WriteLine("Extension: " + extension.GetType().Name);

var sdkRoot = AndroidSDKRoot.GetInstance();
sdkRoot.RootPath = sdk;
sdkRoot.UseEmbedded = false;
Console.WriteLine($"{sdkRoot.Name} at {sdkRoot.RootPath}");
// The change is raised by hand with a one-element array holding the default UsbDevice value; the
// null-conditional call skips it when nothing has subscribed.
Usb.DevicesChanged?.Invoke(new UsbDevice[1]);
// Each device id that the list returns for the module's TargetName is passed back to CreateDevice,
// and the result is cast to AndroidDeviceProxy to print its Id.
foreach (var device in DevDeviceList.GetDevices(module.TargetName))
    Console.WriteLine($"Device {device.id}: {device.name}, proxy {((AndroidDeviceProxy)module.CreateDevice(device.id)).Id}");
try
{
    // No device was listed under this id; the message of whatever exception CreateDevice throws is
    // printed, and the run goes on.
    module.CreateDevice("missing");
}
catch (Exception e)
{
    Console.WriteLine(e.Message);
}
((AndroidBuildWindowExtension)module.CreateBuildWindowExtension()).FetchTargets();

// The arguments carry only installPath, which points at the Prj folder built above.
module.CreateBuildPostprocessor().PostProcess(new BuildPostProcessArgs { installPath = project });
// The files are sorted with the default string comparer, so the printed order does not depend on
// how the file system enumerates them.
foreach (var file in Directory.GetFiles(project, "*", SearchOption.AllDirectories).Order())
    Console.WriteLine($"{Path.GetRelativePath(project, file)}:\n{File.ReadAllText(file).TrimEnd()}");

EditorApplication.editorApplicationQuit?.Invoke();
module.OnUnload();
// ReadAllText throws if no adb.log was written to platform-tools.
Console.WriteLine("adb calls:\n" + File.ReadAllText(Path.Combine(tools, "adb.log")).TrimEnd());

class ExampleModifier : AndroidProjectFilesModifier
{
    /// <summary>
    /// The same relative path is declared as an output in Setup and written in
    /// OnModifyAndroidProjectFiles, so the file that gets content is the one that was declared.
    /// </summary>
    const string k_Values = "unityLibrary/src/main/res/values/example.xml";

    public override AndroidProjectFilesModifierContext Setup()
    {
        var context = new AndroidProjectFilesModifierContext();
        context.Outputs.AddFileWithContents(k_Values);
        // The source path is relative to the work folder that holds Assets, and the destination is
        // relative to the generated project.
        context.AddFileToCopy("Assets/notice.txt", "launcher/notice.txt");
        return context;
    }

    public override void OnModifyAndroidProjectFiles(AndroidProjectFiles projectFiles)
    {
        projectFiles.UnityLibraryManifest.Manifest.UsesSdk.Attributes.MinSdkVersion.Set(24);
        projectFiles.GradleProperties.JvmArgs.Set("-Xmx4g");
        projectFiles.SetFileContents(k_Values, "<resources><string name=\"example\">Example</string></resources>\n");
    }
}
