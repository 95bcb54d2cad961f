using System;

/// <summary>
/// Marks a field that the editor draws with the content package meta data drawer.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class MetaDataEditionAttribute : Attribute
{
}
