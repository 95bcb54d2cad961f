/*
 * Stores an object as JSON in PlayerPrefs under a given key or its full type name, and reads it
 * back as a requested type. Reading returns default(T) when deserialization throws, and logs the
 * exception.
 */
using System;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

using UnityEngine;
using JsonFx.Json;

public class PersistantModel
{
	public PersistantModel()
	{
	}
	
	public void Delete( string name = null )
	{
		if ( string.IsNullOrEmpty( name ) )
		{
			name = GetType().FullName;
		}
		PlayerPrefs.DeleteKey( name );
		// Writes PlayerPrefs to disk at once instead of waiting for the application to quit.
		PlayerPrefs.Save();
	}
	
	public void save(  string name = "" )
	{
		if ( string.IsNullOrEmpty( name ) )
		{
			name = GetType().FullName;
		}
		PlayerPrefs.SetString( name, this.ToString() );
		PlayerPrefs.Save();
	}
	
	public static T restore<T>(string path = null)
	{
		string typeName = path;
		if ( string.IsNullOrEmpty( typeName ) )
		{
			// The default key matches save's only when T is the saved object's runtime type.
			typeName = typeof(T).FullName;
		}
		
		string tmp = PlayerPrefs.GetString( typeName, null );
		return CreateObject<T>( tmp );

	}

	public override string ToString()
	{
		return JsonFx.Json.JsonWriter.Serialize( this );
	}
	
	public static T CreateObject<T>( string json )
	{
		T obj = default(T);
		try
		{
			obj = JsonFx.Json.JsonReader.Deserialize<T>( json );
		}
		catch ( Exception exception )
		{
			Debug.LogError( exception ); 
		}
		return obj;
	}
}
