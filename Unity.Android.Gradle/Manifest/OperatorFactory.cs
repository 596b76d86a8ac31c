/*
 * Maps each manifest tag that has a typed element to its operator; any other tag has none.
 */
using System.Collections.Generic;

namespace Unity.Android.Gradle.Manifest
{
    static class OperatorFactory
    {
        /// <summary>
        /// The table is built once when the type initializes, and each operator instance is shared
        /// by every lookup. Keys are the exact tag names the element classes pass to their base
        /// constructor, for example "supports-gl-texture" for SupportsGlTexture. Tags with only
        /// custom content, like the leaf types, map to EmptyElement of their type. A tag that is
        /// not a key has no operator.
        /// </summary>
        static readonly Dictionary<string, IOperator> s_Operators = new Dictionary<string, IOperator>
        {
            { "manifest", new ManifestOperator() },
            { "application", new ApplicationOperator() },
            { "activity", new ActivityOperator() },
            { "activity-alias", new ActivityAliasOperator() },
            { "service", new ServiceOperator() },
            { "receiver", new ReceiverOperator() },
            { "provider", new ProviderOperator() },
            { "queries", new QueriesOperator() },
            { "intent", new IntentOperator() },
            { "intent-filter", new IntentFilterOperator() },
            { "compatible-screens", new CompatibleScreensOperator() },
            { "uses-sdk", new EmptyElement<UsesSdk>() },
            { "uses-permission-sdk-23", new EmptyElement<UsesPermissionSdk23>() },
            { "supports-gl-texture", new EmptyElement<SupportsGlTexture>() },
            { "instrumentation", new EmptyElement<Instrumentation>() },
            { "permission-group", new EmptyElement<PermissionGroup>() },
            { "permission-tree", new EmptyElement<PermissionTree>() },
            { "uses-permission", new EmptyElement<UsesPermission>() },
            { "uses-feature", new EmptyElement<UsesFeature>() },
            { "permission", new EmptyElement<Permission>() },
            { "uses-configuration", new EmptyElement<UsesConfiguration>() },
            { "supports-screens", new EmptyElement<SupportsScreens>() },
            { "uses-native-library", new EmptyElement<UsesNativeLibrary>() },
            { "uses-library", new EmptyElement<UsesLibrary>() },
            { "meta-data", new EmptyElement<MetaData>() },
            { "profileable", new EmptyElement<Profileable>() },
            { "layout", new EmptyElement<Layout>() },
            { "screen", new EmptyElement<Screen>() },
            { "category", new EmptyElement<Category>() },
            { "data", new EmptyElement<Data>() },
            { "action", new EmptyElement<Action>() },
            { "package", new EmptyElement<Package>() },
            { "grant-uri-permission", new EmptyElement<GrantUriPermission>() },
            { "path-permission", new EmptyElement<PathPermission>() },
        };

        /// <summary>
        /// The lookup uses the default string comparison, so it is case-sensitive. It returns null
        /// in two cases: when the tag is not in the table, and when the operator found does not
        /// implement T, since the as cast yields null. Callers cannot tell these cases apart and
        /// must handle null, for example GetOperator&lt;IParseable&gt;("unknown-tag").
        /// </summary>
        internal static T GetOperator<T>(string name) where T : class
        {
            return s_Operators.TryGetValue(name, out var op) ? op as T : null;
        }
    }
}
