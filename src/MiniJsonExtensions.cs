/*
 * Extension wrappers that route Hashtable, string dictionary and string values through MiniJSON
 * encoding and decoding.
 */
using System.Collections;
using System.Collections.Generic;

public static class MiniJsonExtensions
{
	public static string toJson( this Hashtable obj )
	{
		return MiniJSON.jsonEncode( obj );
	}
	
	public static string toJson( this Dictionary<string,string> obj )
	{
		return MiniJSON.jsonEncode( obj );
	}
	
	public static ArrayList arrayListFromJson( this string json )
	{
		// The "as" cast yields null, not an exception, when the top-level JSON value is not an
		// array.
		return MiniJSON.jsonDecode( json ) as ArrayList;
	}
	
	public static Hashtable hashtableFromJson( this string json )
	{
		return MiniJSON.jsonDecode( json ) as Hashtable;
	}
}
