using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace Sydaza.ResourcesManagement.DataEntities
{
	[System.Serializable]
	public class MetaTag
	{
		public string Name;
		public int Priority;
	}


    /// <summary>
    /// ResourceCatalogue class managing the list of content packages that
    /// are updated from the asset server
    /// </summary>
    [System.Serializable]
    public class ResourceCatalogue : ScriptableObject
    {
        /// <summary>
        /// Configuration file
        /// </summary>
        [SerializeField]
        public ResourcesManagementConfig config;

        /// <summary>
        /// Initialized inline, unlike resources, so a new instance starts with an empty list.
        /// </summary>
        [SerializeField]
        public List<MetaTag> availableMetaTags = new List<MetaTag>();

        /// <summary>
        /// The content package informations.
        /// </summary>
        [SerializeField]
        public List<ResourceInfo> resources;

        public ResourceInfo multiEditResourceInfo;

        /// <summary>
        /// Called when [enable].
        /// </summary>
        public void OnEnable()
        {
            // resources has no initializer, so an instance made with
            // ScriptableObject.CreateInstance starts with null. This replaces it with an empty
            // list.
            if (resources == null)
            {
                this.resources = new List<ResourceInfo>();
            }
        }
    }
}
