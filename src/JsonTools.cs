using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;
using MiniJSON;
using MelriLor.Core;

public class JSONTools
{
	private const string INDENT_STRING = "    ";
	
	public JSONTools() {}
	
	// COMMON VALUES HANDLING ///////////////////////////////////////////////////
	// widely used to make sure any value/type that should be a list/int/double
	//  returns the default, or is TryParsed correctly
	public static List<object> ReadList(object obj)
	{
		if(obj == null)
		{
			return null;
		}
		// A string is parsed as JSON text; a JSON string that is not an array gives null, not an
		// exception.
		if(obj.GetType() == typeof(string))
		{			
			// create data object from the JSON string
			object jsonList = MiniJsonEL.Json.Deserialize(obj as string);
			
			// returns null if the result is not a list
			return jsonList as List<object>;
		}
		else
		{
			return obj as List<object>;
		}
	}
	
	public static int ReadInt(object obj)
	{
		if(obj == null)
		{
			return 0;
		}
		// JSON parsers usually store whole numbers as long, so this branch handles most parsed
		// values; for example 3000000000 turns into a negative int.
		if(obj.GetType() == typeof(long))
		{
			// !DANGER! values outside the int range are truncated
			return (int)((long)obj);
		}
		else if(obj.GetType() == typeof(int))
		{
			return (int)obj;
		}
		else if(obj.GetType() == typeof(Int32))
		{
			return (int)obj;
		}
		else if(obj.GetType() == typeof(String))
		{
			int number = 0;
			// A string that fails to parse, such as "1.5" or "", falls through to 0.
			if(Int32.TryParse(obj.ToString(), out number))
			{
				return number;
			}
		}
		
		return 0;
	}
	
	public static uint ReadUInt(object obj)
	{
		if(obj == null)
		{
			return 0u;
		}
		if(obj.GetType() == typeof(ulong))
		{
			// !DANGER! values outside the uint range are truncated
			return (uint)((ulong)obj);
		}
		else if(obj.GetType() == typeof(uint))
		{
			return (uint)obj;
		}
		else if(obj.GetType() == typeof(UInt32))
		{
			return (uint)obj;
		}
		else if(obj.GetType() == typeof(String))
		{
			uint number = 0u;
			if(UInt32.TryParse(obj.ToString(), out number))
			{
				return number;
			}
		}

		// Falls back to the int rules, so a long of 5 gives 5u and a negative number wraps to a
		// large uint, for example -1 gives 4294967295.
		return (uint)ReadInt(obj);
	}
	
	public static double ReadDouble(object obj)
	{
		if(obj == null)
		{
			return 0.0d;
		}
        if (obj.GetType() == typeof(long))
        {
            return (long)obj;
        }
		else if (obj.GetType() == typeof(int))
		{
			int val = (int)obj;
			return val;
		}
		else if(obj.GetType() == typeof(float))
		{
			return (float)obj;
		}
		else if(obj.GetType() == typeof(double))
		{
            return (double)obj;
		}
        else if(obj.GetType() == typeof(string))
        {
            double doub = 0.0;
            // Uses the current culture, so a decimal separator other than the device's gives 0.
            if(double.TryParse(obj.ToString(), out doub))
            {
                return doub;
            }
        }
		
		return 0.0d;
	}
	
	public static float ReadFloat(object obj)
	{
		double floatA = ReadDouble(obj);
		// Doubles beyond the float range become infinity.
		return Convert.ToSingle(floatA);
	}
	
	/// <summary>
	/// Formats a JSON string to newlines and tabbed objects and values.
	/// </summary>
	/// <returns>
	/// A string that is easier to read in a word document, useful for debugging.
	/// </returns>
	/// <param name='str'>
	/// The JSON string.
	/// </param>
	public static string FormatJson(string str)
	{
	    var indent = 0;
	    var quoted = false;
	    var sb = new StringBuilder();
	    for (var i = 0; i < str.Length; i++)
	    {
	        var ch = str[i];
	        switch (ch)
	        {
	            case '{':
	            case '[':
	                sb.Append(ch);
	                if (!quoted)
	                {
	                    sb.AppendLine();
	                    // Indent grows before the spaces are written, so the contents sit one
	                    // level deeper than the bracket.
	                    Enumerable.Range(0, ++indent).ForEach(
							item => sb.Append(INDENT_STRING));
	                }
	                break;
	            case '}':
	            case ']':
	                if (!quoted)
	                {
	                    sb.AppendLine();
	                    // Indent shrinks first, so a closing bracket lines up with its opening
	                    // line; unbalanced input would make the count negative, and
	                    // Enumerable.Range throws on that.
	                    Enumerable.Range(0, --indent).ForEach(
							item => sb.Append(INDENT_STRING));
	                }
	                sb.Append(ch);
	                break;
	            case '"':
	                sb.Append(ch);
	                var escaped = false;
	                var index = i;
	                // Counts the backslashes right before the quote: an odd count means it is
	                // escaped, so "a\"b" stays one string while "a\\" ends it.
	                while (index > 0 && str[--index] == '\\')
	                    escaped = !escaped;
	                if (!escaped)
	                    quoted = !quoted;
	                break;
	            case ',':
	                sb.Append(ch);
	                if (!quoted)
	                {
	                    sb.AppendLine();
	                    Enumerable.Range(0, indent).ForEach(
							item => sb.Append(INDENT_STRING));
	                }
	                break;
	            case ':':
	                sb.Append(ch);
	                if (!quoted)
	                    sb.Append(" ");
	                break;
	            default:
	                sb.Append(ch);
	                break;
	        }
	    }
	    return sb.ToString();
	}
}
