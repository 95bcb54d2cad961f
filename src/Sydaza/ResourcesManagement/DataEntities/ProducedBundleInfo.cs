/*
 * Serializable record of a produced bundle's path and checksum.
 */
using System;

namespace Sydaza.ResourcesManagement.DataEntities
{
	[Serializable]
	public class ProducedBundleInfo
	{
		public string path;
        public string bundleChecksum;
	}
}
