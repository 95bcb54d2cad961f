/*
 * Unity asset holding GUI styles and pixel textures used to show whether the resource server is
 * available.
 */
using UnityEngine;

namespace Sydaza.ResourcesManagement.DataEntities
{
	public class ResourceCatalogueConfig : ScriptableObject
	{

		public ResourceCatalogueConfig()
		{
		}

		public GUIStyle ResourceServerAvailabeTrue;
		public GUIStyle ResourceServerAvailabeFalse;
		public Texture2D RedPixText;
		public Texture2D GreenPixText;

		public void OnEnable()
		{
		}
	}
}
