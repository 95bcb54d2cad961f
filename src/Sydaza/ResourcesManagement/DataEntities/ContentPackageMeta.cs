using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

namespace Sydaza.ResourcesManagement.DataEntities
{
    /// <summary>
    /// ContentPackage Meta data class, describes The resource.
    /// </summary>
	[System.Serializable]
	public class ContentPackageMeta
	{
        /// <summary>
        /// Static rather than const, so it can be reassigned at runtime. New instances and the
        /// one-argument constructor read its value at construction time.
        /// </summary>
        public static string DEFAULT_VERSION_NBR = "1.0";
        public static string DEFAULT_LOCALISATION = Settings.DefaultLocalisationID;
        public static char DONT_INTERPRET_DELIMITER = '"';

        /// <summary>
        /// The fields to copy.
        /// </summary>
        public static string[] FieldsToCopy = new string[] { string.Empty };

        /// <summary>
        /// The resource identifier.
        /// </summary>
        [SerializeField]
        private string _ResourceID;

        /// <summary>
        /// Unique resource identifier.
        /// </summary>
        /// <value>The resource identifier.</value>
        [HideInInspector]
        public string ResourceId
        {
            // Wraps the private field. That field carries SerializeField, so Unity saves the id
            // even though this property is hidden in the inspector.
            get
            {
                return _ResourceID;
            }
            set
            {
                _ResourceID = value;
            }
        }

        /// <summary>
        /// Defines whether the resource is activated for packaging
        /// </summary>
        public bool Active = true;

        /// <summary>
        /// The version string.
        /// </summary>
        public string Version = ContentPackageMeta.DEFAULT_VERSION_NBR;

        /// <summary>
        /// The container type.
        /// </summary>
        public ContainerTypes ContainerType = ContainerTypes.UnityBundleMain;

        /// <summary>
        /// Enumerates the build plans.
        /// </summary>
        public enum BuildPlans
        {
            BuildUserSpecifiedlDependencesSeparatly,
            BuildAllDependencesSeparatly
        }

        /// <summary>
        /// Enumerates the container types.
        /// </summary>
        public enum ContainerTypes
        {
            /// <summary>
            /// Unity saves enum fields as integers. Add new members only at the end so saved assets
            /// keep their meaning.
            /// </summary>
            UnityBundleMain,
            RawFileMain,
            UnityBundleSub,
            UnityBundleGroup,
            RawFileGroup
        }

        /// <summary>
        /// The is mandatory to play.
        /// </summary>
        public bool IsMandatoryToPlay = false;
        /// <summary>
        /// The is starting pack.
        /// </summary>
        public bool IsStartingPack = false;
        /// <summary>
        /// The is download after install pack.
        /// </summary>
        public bool IsDownloadAfterInstallPack = false;
        /// <summary>
        /// The fetch on start up.
        /// </summary>
        public bool DownloadOnStartup = false;
        /// <summary>
        /// DEPRECATED
        /// </summary>
        public bool RequireEncryption = false;
        /// <summary>
        /// The validate checksum.
        /// </summary>
        public bool ValidateChecksum = false;
        /// <summary>
        /// The is grouped download.
        /// </summary>
        public bool IsGroupedDownload = false;
        /// <summary>
        /// The download group.
        /// </summary>
        public string DownloadGroup;

        /// <summary>
        /// The meta data tags.
        /// </summary>
        public List<string> MetaDataTags = new List<string>();

        /// <summary>
        /// Contains the project path.
        /// </summary>
        public string ProjectPath;

        /// <summary>
        /// Gets the filename without extension.
        /// </summary>
        public string FileNameWithoutExt;

        /// <summary>
        /// The build plan.
        /// </summary>
        public BuildPlans BuildPlan = BuildPlans.BuildUserSpecifiedlDependencesSeparatly;

        /// <summary>
        /// The ids of the resource we depend on.
        /// </summary>
        public string[] DependIds = new string[0];

        /// <summary>
        /// Default Constructor for JSON Deserializing
        /// </summary>
        public ContentPackageMeta()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentPackageMeta"/> class.
        /// </summary>
        /// <param name="resourceId">Resource identifier.</param>
        public ContentPackageMeta(string resourceId)
        {
            this.ResourceId = resourceId;
            this.Version = ContentPackageMeta.DEFAULT_VERSION_NBR;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentPackageMeta"/> class.
        /// </summary>
        /// <param name="resourceId">Resource identifier.</param>
        /// <param name="version">Version.</param>
        public ContentPackageMeta(string resourceId, string version)
        {
            this.ResourceId = resourceId;
            this.Version = version;
        }

        /// <summary>
        /// Deserializes a csv line to this instance
        /// </summary>
        /// <param name="csvLine">Csv line.</param>
        /// <param name="separator">Separator.</param>
        public void DeserializeCSV ( string csvLine , string separator = ";" )
        {
            // RemoveEmptyEntries drops empty fields, so "id;;{...}" still puts the JSON at index
            // 1. A line with fewer than two non-empty fields leaves this instance unchanged.
            string[] splittedLine = csvLine.Split (new string[] { separator }, StringSplitOptions.RemoveEmptyEntries);

            if ( splittedLine.Length > 1 )
            {
                // Only the first two fields are read. Anything after a second separator is
                // ignored. The DONT_INTERPRET_DELIMITER that SerializeCSV puts before the JSON is dropped.
                ContentPackageMeta jsonDeserialized = JsonFx.Json.JsonReader.Deserialize<ContentPackageMeta> (splittedLine [1].TrimStart (DONT_INTERPRET_DELIMITER));
                this.CopyInstance ( jsonDeserialized  );
                // The id always comes from the first CSV field, because CopyInstance never sets
                // ResourceId.
                this.ResourceId = splittedLine [0];
            }
        }

		/// <summary>
		/// Serializes this instance to a CSV line
		/// </summary>
		public string SerializeCSV (string separator = ";" )
		{
			// Produces the id, the separator, the DONT_INTERPRET_DELIMITER character, then the
			// JSON of the whole instance.
			return ResourceId + separator + DONT_INTERPRET_DELIMITER + JsonFx.Json.JsonWriter.Serialize (this);
		}

		/// <summary>
		/// Copies instance fields from an instance
		/// </summary>
        /// <param name="otherInstance">Other instance.</param>
        public void CopyInstance ( ContentPackageMeta otherInstance )
        {
            // Copies only Version, the mandatory, starting and after-install flags,
            // RequireEncryption and the tags. ResourceId, ContainerType, DependIds and the other
            // flags keep their current values.
            this.Version = otherInstance.Version;
            this.IsMandatoryToPlay = otherInstance.IsMandatoryToPlay;
            this.IsStartingPack = otherInstance.IsStartingPack;
            this.IsDownloadAfterInstallPack = otherInstance.IsDownloadAfterInstallPack;
            this.RequireEncryption = otherInstance.RequireEncryption;

            // The tag list is refilled in place, so existing references to MetaDataTags stay valid
            // and the two instances never share one list.
            MetaDataTags.Clear();
            foreach ( string tag in otherInstance.MetaDataTags )
            {
                MetaDataTags.Add( tag );
            }
        }
	}
}
