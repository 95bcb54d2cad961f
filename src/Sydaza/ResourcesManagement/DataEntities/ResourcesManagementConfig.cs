/*
 * Serializable project settings for resource packaging: fixed names and paths for the catalogue
 * assets, platform names, per-platform build selections, output folders for bundles and players,
 * and the editor layout. Each PlatformBuildSelection holds a platform name, a selected flag, and
 * importer mapping configs for textures, models and audio. Its three has-flags are not serialized
 * and are set by CheckMappingConfigs.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace Sydaza.ResourcesManagement.DataEntities
{
    /// <summary>
    /// Resources management configuration class, contains setup for packaging,
    /// etc...
    /// </summary>
    [Serializable]
    public class ResourcesManagementConfig
    {
        //Classic unity assets folder path, containing all packagable resources
        public const string DYNAMIC_RESOURCES_FILE_NAME = "DynamicResources.csv";
        public const string DYNAMIC_RESOURCES_ASSET_FILE_NAME = "ResourceCatalogue";
        public const string CATALOGUE_CONFIG_FILE_NAME = "ResourceCatalogueConfig";

        public const string DYNAMIC_RESOURCES_ASSET_PATH = "Assets/Externals/SydazaUnitySDK/SDK/ResourcesManager/Resources";
        /// <summary>
        /// Both ends carry a slash, so the name can be joined between two path parts without adding
        /// a separator.
        /// </summary>
        public const string ASYNC_RESOURCES_PRE_BUILD_STORAGE_DIRECTORY_NAME = "/EXCLUDEDResources/";

        public string[] platformNames;

        //Returns project setting user selection per platform
        public List<PlatformBuildSelection> selectedTargetsPlatform = new List<PlatformBuildSelection>();
        /// <summary>
        /// Both destination folders start empty until a folder is chosen.
        /// </summary>
        public string buildBundleDestinationFolder = string.Empty;
        public string buildPlayerDestinationFolder = string.Empty;


        public enum EditorLayouts
        {
            Operator,
            Developer
        }


        public EditorLayouts EditorLayout = EditorLayouts.Operator;

		[Serializable]
		public class PlatformBuildSelection
		{
			public string platformName;
			public bool selected;

			/// <summary>
			/// NonSerialized, so these flags are not stored and must be set again through
			/// CheckMappingConfigs.
			/// </summary>
			[NonSerialized, HideInInspector]
			public bool hasTextureMappingConfig;
			[NonSerialized, HideInInspector]
			public bool hasAudioMappingConfig;
			[NonSerialized, HideInInspector]
			public bool hasModelMappingConfig;


			[SerializeField]
			public ResourceImporterMappingConfig textureResoureImporterMappingConfig = new ResourceImporterMappingConfig();

			[SerializeField]
			public ResourceImporterMappingConfig modelResoureImporterMappingConfig = new ResourceImporterMappingConfig();

			[SerializeField]
			public ResourceImporterMappingConfig audioResoureImporterMappingConfig = new ResourceImporterMappingConfig();

			/// <summary>
			/// Stores the enum member's name from ToString, so the selection is matched by that
			/// text rather than by the enum value.
			/// </summary>
			public PlatformBuildSelection(Enum platform, bool selected)
            {
                this.platformName = platform.ToString();
                this.selected = selected;
			}

			public PlatformBuildSelection()
			{
			}

            public void CheckAndGenerateResourceImporterConfig()
            {
			}


            /// <summary>
            /// Sets each flag from hasMappingConfig on the matching texture, audio or model config.
            /// </summary>
            public void CheckMappingConfigs()
			{
				hasTextureMappingConfig = hasMappingConfig( textureResoureImporterMappingConfig );
				hasAudioMappingConfig = hasMappingConfig( audioResoureImporterMappingConfig );
				hasModelMappingConfig = hasMappingConfig( modelResoureImporterMappingConfig );
			}
            private bool hasMappingConfig(ResourceImporterMappingConfig resourceImporterMappingConfig)
			{
                return false;
			}
        }
    }
}
