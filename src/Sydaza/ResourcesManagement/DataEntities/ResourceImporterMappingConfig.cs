/*
 * Serializable data for mapping importer property values. Each
 * ResourcePropertyImporterMappingConfig names a property, a type and an enabled flag, and lists
 * source-to-destination value pairs. Each side is a GenericValueType with one field per supported
 * kind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sydaza.ResourcesManagement.DataEntities
{
	[Serializable]
	public class GenericValueType
	{
		public int intValue;
		public float floatValue;
		public bool boolValue;
		public int enumValue;

		public GenericValueType()
		{
		}

		/// <summary>
		/// Accepts int, float, bool and any enum type; enum values are held as an int in enumValue.
		/// </summary>
		public static bool IsSupport(Type type)
		{
			if (type == typeof(int) || 
                type == typeof(float) || 
                type == typeof(bool) || 
                type.IsEnum)
			{
				return true;
			}
			return false;
		}
	}

	[Serializable]
	public class MappingValuePair
	{
		public GenericValueType sourceValue;
		public GenericValueType destValue;

		/// <summary>
		/// Both sides are created here, so a pair built with this constructor never has a null
		/// side.
		/// </summary>
		public MappingValuePair()
		{
			sourceValue = new GenericValueType();
			destValue = new GenericValueType();
		}

	}

	[Serializable]
	public class ResourcePropertyImporterMappingConfig
	{
		public string propertyName;
		public string resourceTypeAssemblyQualifiedName;
		Type resourceType;

		public bool isEnabled = false;

		[SerializeField]
		public MappingValuePair[] mappingList;

	}

	[Serializable]
	public class ResourceImporterMappingConfig
	{
		[SerializeField]
		public List<ResourcePropertyImporterMappingConfig> propertyMappingList = new List<ResourcePropertyImporterMappingConfig>();

        public void GeneratePropertyMappingList<T>()
		{
		}
	}
}
