/*
 * Describes one file of a resource and stores localisation and platform in file names as
 * "&Key=Value" sections placed before the extension. GetFileNameWithMeta builds such names,
 * GetFileNameWithoutMeta strips the sections, and GetFileIndexerFromFullFileName reads them back
 * into a ResourceFileIndexer. GetProjectRelativeBundlePath joins projectPath, the encoded name and
 * an extension that depends on the container type. The referenced Unity asset is loaded lazily
 * from fullProjectFilePath.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace Sydaza.ResourcesManagement.DataEntities
{
    /// <summary>
    /// Defines a resource file information interface or as in editor a resourceControl line in the resourc list.
    /// </summary>
    [System.Serializable]
    public class ResourceFileInfo
    {
        [HideInInspector]
        public bool visible;

        public string projectPath;
        public string fullProjectFilePath;


        /// <summary>
        /// '&amp;' opens each metadata section and '=' splits its key from its value; the keys are
        /// "Loc" and "Platform".
        /// </summary>
        public const char FILE_NAME_INFO_SEPARATOR = '&';
        public const char FILE_NAME_KEY_VALUE_SEPARATOR = '=';
        public const string FILE_NAME_LOCALISATON_PARAM_KEY = "Loc";
        public const string FILE_NAME_PLATFORM_PARAM_KEY = "Platform";

        /// <summary>
        /// Empty values mean GetFileNameWithMeta adds no section; the instance fields below copy
        /// these statics when an object is constructed.
        /// </summary>
        public static string DEFAULT_TARGET_PLATFORM = string.Empty;
        public static string DEFAULT_TARGET_LOCALISATION = string.Empty;

        //FileDependencies

        /// <summary>
        /// Contains relative path only to subfolder wit no leading and
        /// trailing slash
        /// e.x: world01/maps/
        /// file ends up in assetbundle/world01/maps/
        /// </summary>
        public string resourceFolderRelativePath;
        //NamingInfos
        public string resourceFileNameWithoutExt;
        public string GUID;
		


        public string targetLocalisation = DEFAULT_TARGET_LOCALISATION;
        public string targetPlatform = DEFAULT_TARGET_PLATFORM;



        [NonSerialized]
        public bool filePresent;
        public string fileChecksum = string.Empty;

		/// <summary>
		/// JsonIgnore leaves this flag out of JsonFx output, and HideInInspector keeps it out of
		/// the inspector.
		/// </summary>
		[JsonIgnore, HideInInspector]
		public bool checksumHasChanged = true;

        [NonSerialized]
        public bool fileIncludedInUpload = true;

        public long sizeByte;
		/// <summary>
		/// A string of the size to be calculated once on startup
		/// </summary>
		public string visibleSize = string.Empty;


        public List<ProducedBundleInfo> producedFinalBundles = new List<ProducedBundleInfo>();

        /// <summary>
        /// Localisation comes from this instance and platform from the argument. Example:
        /// projectPath "Assets/Bundles", resourceId "hero.png", localisation "fr", platform "iOS"
        /// and UnityBundleMain give "Assets/Bundles/hero&amp;Loc=fr&amp;Platform=iOS.png.unity3d".
        /// Container types other than the two Main types throw NotImplementedException.
        /// </summary>
        public string GetProjectRelativeBundlePath(string resourceId, string targetPlatformStr, ContentPackageMeta.ContainerTypes containerType)
        {
            string preprocessedBundlePath = projectPath + "/" + GetFileNameWithMeta(resourceId, targetLocalisation, targetPlatformStr);

            if (containerType == ContentPackageMeta.ContainerTypes.UnityBundleMain)
            {
                preprocessedBundlePath += ".unity3d";
            }
            else if (containerType == ContentPackageMeta.ContainerTypes.RawFileMain)
            {
                // Path.GetExtension includes the dot and returns an empty string when the file has
                // none.
                preprocessedBundlePath += System.IO.Path.GetExtension(this.fullProjectFilePath);
            }
            else
            {
                throw new NotImplementedException("Unsuported Resource container type");
            }

            return preprocessedBundlePath;
        }

        #region REFERENCES
        [JsonIgnore, HideInInspector]
        private UnityEngine.Object _resource;
        /// <summary>
        /// Loads on demand when the cached reference is null; Unity's overloaded == also reports
        /// destroyed objects as null, so those trigger a reload. The result stays null if nothing
        /// loads from fullProjectFilePath.
        /// </summary>
        [JsonIgnore]
        public UnityEngine.Object resource
        {
            get
            {
                if (_resource == null)
                {
                    this.LoadResource();
                }
                return _resource;
            }
            set { _resource = value; }
        }

        public void LoadResource()
        {
            _resource = UnityEngine.Resources.LoadAssetAtPath(fullProjectFilePath, typeof(UnityEngine.Object));
        }

        #endregion

        public string GetFileNameWithMeta(string resourceID)
        {
            return GetFileNameWithMeta(resourceID, this.targetLocalisation, this.targetPlatform);
        }

        /// <summary>
        /// Any folders in resourceID are dropped and the extension is moved to the end. Example:
        /// ("hero.png","fr","iOS") gives "hero&amp;Loc=fr&amp;Platform=iOS.png"; empty localisation
        /// or platform skips that section.
        /// </summary>
        public static string GetFileNameWithMeta(string resourceID, string targetLoc, string targetPlat)
        {
            string fileNameNoext = System.IO.Path.GetFileNameWithoutExtension(resourceID);
            string ext = System.IO.Path.GetExtension(resourceID);

            string rtn = fileNameNoext;
            if (targetLoc != string.Empty)
                rtn += FILE_NAME_INFO_SEPARATOR + FILE_NAME_LOCALISATON_PARAM_KEY + FILE_NAME_KEY_VALUE_SEPARATOR + targetLoc;

            if (targetPlat != string.Empty)
                rtn += FILE_NAME_INFO_SEPARATOR + FILE_NAME_PLATFORM_PARAM_KEY + FILE_NAME_KEY_VALUE_SEPARATOR + targetPlat;

            rtn += ext;

            return rtn;
        }

        /// <summary>
        /// Keeps the text before the first '&amp;' and re-adds the extension. Example:
        /// "hero&amp;Loc=fr.png" gives "hero.png"; a name without '&amp;' is returned unchanged.
        /// </summary>
        public static string GetFileNameWithoutMeta(string fileName)
        {
            string ext = System.IO.Path.GetExtension(fileName);
            string[] rtn = fileName.Split(FILE_NAME_INFO_SEPARATOR);

            if (rtn.Length > 1)
                return rtn[0] + ext;
            else
                return rtn [0];

        }

        /// <summary>
        /// Splits on '&amp;' and then on '='; keys it does not recognise are ignored. Example:
        /// "hero&amp;Loc=fr&amp;Platform=iOS" gives localisation "fr" and platform "iOS".
        /// </summary>
        public static ResourceFileIndexer GetFileIndexerFromFullFileName(string fileName)
        {
            ResourceFileIndexer fileIndexer = new ResourceFileIndexer();

            string[] splittedFileName = fileName.Split(FILE_NAME_INFO_SEPARATOR);

            foreach (string separatedFileNameSection in splittedFileName)
            {
                string[] splittedKeyValue = separatedFileNameSection.Split(FILE_NAME_KEY_VALUE_SEPARATOR);

                if (splittedKeyValue [0] == FILE_NAME_LOCALISATON_PARAM_KEY)
                {
                    fileIndexer.targetLocalisation = splittedKeyValue [1];
                }
                if (splittedKeyValue [0] == FILE_NAME_PLATFORM_PARAM_KEY)
                {
                    fileIndexer.targetPlatform = splittedKeyValue [1];
                }
            }

            return fileIndexer;
        }
    }

    /// <summary>
    /// Parsed metadata of a file name; an empty string means that key was not found.
    /// </summary>
    public class ResourceFileIndexer
    {
        public string targetLocalisation = string.Empty;
        public string targetPlatform = string.Empty;

        public bool IsDefaultIndexer()
        {
            return targetLocalisation == string.Empty && targetPlatform == string.Empty;
        }

    }
}
