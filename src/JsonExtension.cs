using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

public static class JsonExtension
{
	/// <summary>
	/// Dictionaries are emitted as nested objects and everything else as a quoted string.
	/// </summary>
	public static string JsonPrefix(this System.Object o)
	{
		return (o is Dictionary<string,string>) ? string.Empty : "\"";
	}
	
	public static string JsonPostfix(this System.Object o)
	{
		return (o is Dictionary<string,string>) ? string.Empty : "\"";
	}
	
	public static string ToJson(this System.Object o)
	{
		if(o == null)
		{
			return string.Empty;
		}
		
		if(o is Dictionary<string,string>)
		{
			Dictionary<string,string> arg = o as Dictionary<string,string>;
			return arg.ToJson();
		}
		
		return o.ToString();
	}
	
	//takes a dictionary and converts to json string
	public static string ToJson(this Dictionary<string, string> arg)
	{
	  if (arg == null) return string.Empty;
	  // Quotes and backslashes in keys and values are escaped, so the JSON stays whole.
	  var pairs = from d in arg select string.Format("\"{0}\": \"{1}\"", Escape(d.Key), Escape(d.Value));
	  return "{" + string.Join(",", pairs.ToArray()) + "}";
	}
	
	private static string Escape(string s)
	{
	  return s?.Replace("\\", "\\\\").Replace("\"", "\\\"");
	}
	
	//converts json to a string dictionary
	public static Dictionary<string, string> JsonToDictionary(this string arg)
	{
	  var dict = new Dictionary<string, string>();
	  if (string.IsNullOrEmpty(arg)) return dict;
	  //if the json is a simple list with nothing nested
	  arg = arg.Replace("{","");
	  arg = arg.Replace("}","");
	  arg = arg.Replace("\"", string.Empty);
	  var pairs = arg.Split(',');

	  foreach (string pair in pairs)
	  {
	      var keyValue = pair.Split(':');
	      // Pairs whose value holds a comma or colon split into other shapes and are dropped; a
	      // repeated key keeps the last value.
	      if (keyValue.Length == 2)
	      {
	          dict[keyValue[0].Trim()] = keyValue[1].Trim();
	      }
	  }
	  
	  return dict;
	}
	
	//Encodes the property names and values of an object into a json string
	public static string JsonEncodeProperties(object o)
	{
		// Each public property is read three times; a null value gives an empty quoted string.
		var props = o.GetType().GetProperties();
		var entries = from PropertyInfo p in props select string.Format("\"{0}\":{1}{2}{3}", p.Name, p.GetValue(o,null).JsonPrefix(),p.GetValue(o,null).ToJson(), p.GetValue(o,null).JsonPostfix());
		return string.Format("{{{0}}}",String.Join(",",entries.ToArray()));
	}
	
	//take a list and return a json array string   
	public static string JsonEncodeListProperties<T>(List<T> list)
	{
		if(list == null)
		{
			return string.Empty;
		}
		
		var entries = from d in list select JsonEncodeProperties(d);
		return string.Format("[{0}]",string.Join(",",entries.ToArray()));
	}
}
