/*
 * Supplies the platform's default texture compression formats and connects the shared
 * default-format handling to the platform's player settings. The base class receives a factory
 * that returns the five defaults. It reads and writes the current list through the property below
 * and uses the name override for display.
 */
namespace UnityEditor.Android
{
    class PlayerSettingsAndroidDefaultTextureCompressionHandler : PlayerSettingsDefaultTextureCompressionHandler
    {
        const string k_AndroidKey = "Android";
        const string k_DXTC_RGTC_NAME = "DXT + RGTC(BC4, BC5)";

        public PlayerSettingsAndroidDefaultTextureCompressionHandler()
        : base(() => new[]
        {
            TextureCompressionFormat.ETC,
            TextureCompressionFormat.ETC2,
            TextureCompressionFormat.ASTC,
            TextureCompressionFormat.DXTC,
            TextureCompressionFormat.DXTC_RGTC,
        })
        {
        }

        protected override string PlatformName => k_AndroidKey;

        protected override TextureCompressionFormat[] CurrentPlatformGlobalEditorTextureFormat
        {
            get => PlayerSettings.Android.textureCompressionFormats;
            set => PlayerSettings.Android.textureCompressionFormats = value;
        }

        /// <summary>
        /// Only DXTC_RGTC gets a custom label that lists its block formats. Every other format
        /// shows its enum name.
        /// </summary>
        protected override string ToString(TextureCompressionFormat textureCompression) =>
            textureCompression == TextureCompressionFormat.DXTC_RGTC ? k_DXTC_RGTC_NAME : textureCompression.ToString();
    }
}
