using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace Sydaza.ResourcesManagement.DataEntities
{
    /// <summary>
    /// ContentPackageMeta Info Class, it can contains meta data, and file path
    /// for each standard type files, typically mesh, texture, audio, prefab...
    /// </summary>
    [Serializable]
    public class ResourceInfo : ScriptableObject
    {
        [SerializeField, MetaDataEdition]
        public ContentPackageMeta meta;

		#region Needed To Refactor into a HierarchyObject
        public bool enabled;

        [HideInInspector]
        public bool selected;
        #endregion Needed To Refactor into a HierarchyObject


        /// <summary>
        /// The resource type.
        /// </summary>
        [HideInInspector]
        public ResourceType resourceType = ResourceType.NotSpecified;

        /// <summary>
        /// The resource types of scopes.
        /// </summary>
        [SerializeField]
        public ResourceScopes resourceScope;

        /// <summary>
        /// Contains the content vs file states for interactions with the UI
        /// </summary>
        [HideInInspector]
        public bool availableOnServer = false;
        [HideInInspector]
        public bool hasChanged = false;



        [HideInInspector, JsonIgnore]
        public ResourceInfo cachedServerVersion;

        [SerializeField, HideInInspector, JsonIgnore]
        public bool problemDuringUpload = false;
        [SerializeField, HideInInspector, JsonIgnore]
        public bool problemDuringBuild = false;

        [HideInInspector, JsonIgnore]
        public ResourceInfoStates state = ResourceInfoStates.Normal;

        [HideInInspector, JsonIgnore]
        public bool isProcessing = false;


        [SerializeField]
        public List<ResourceFileInfo> files = new List<ResourceFileInfo>();

        [SerializeField, HideInInspector, JsonIgnore]
        public List<string> detectedChangedProperties = new List<string>();

        /// <summary>
        /// Defines all the project states (pending queue, uploading, etc... )
        /// </summary>
        public enum ResourceInfoStates
        {
            Normal,
            QueuingForUpload,
            Uploading,
            UploadError,
            WaitingForInfos,
            CalculatingHash
        }


        //////////////////////////////////////////////////////////////////////////////
        ///////// 			Ignored Field For Check Changed
        //////////////////////////////////////////////////////////////////////////////

        [HideInInspector, JsonIgnore]
        static string[] ignoredFieldForChangeCheck = new string[] { "enabled", "producedFinalBundles" };


        /// <summary>
        /// Resource sharing level
        /// </summary>
        public enum ResourceScopes
        {
            /// <summary>
            /// Unity saves these enum fields as integers. Add new members only at the end so saved
            /// assets keep their meaning.
            /// </summary>
            Global,
            Working,
            GlobalWithoutWorking

        }

        public enum ResourceType
        {
            NotSpecified,
            Dynamic,
            UnusedInScene,
			UsedInScene
        }

        /// <summary>
        /// Called on asset reloading
        /// </summary>
        public void OnEnable()
        {
            // Guarantees a meta and at least one file entry. It also resets the processing state,
            // which Unity saves despite JsonIgnore, so a reloaded asset starts in Normal.
            if (this.meta == null)
                this.meta = new ContentPackageMeta();

            if (files.Count == 0)
            {
                files.Add(new ResourceFileInfo());
            }
            isProcessing = false;
            state = ResourceInfoStates.Normal;
        }

        public void CalculateSizes()
        {
        }
    }
}
