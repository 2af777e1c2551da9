/*
 * Extension helpers that return a copy of a Vector2 or Vector3 with one component, or all of them,
 * replaced. Vectors are structs, so the caller's variable stays unchanged unless the result is
 * assigned back.
 */
using UnityEngine;


public static class VectorExtensions
{
	public static Vector2 SetX	( this Vector2 vec, float x )
	{ vec.x = x; return vec; }		
	
	public static Vector2 SetY	( this Vector2 vec, float y )		
	{ vec.y = y; return vec; }
	
	public static Vector3 SetX	( this Vector3 vec, float x )		
	{ vec.x = x; return vec; }
	
	public static Vector3 SetY	( this Vector3 vec, float y )		
	{ vec.y = y; return vec; }
	
	public static Vector3 SetZ	( this Vector3 vec, float z )		
	{ vec.z = z; return vec; }		
	
	public static Vector3 SetAll( this Vector3 vec, float value )
	{
		vec.x = value;
		vec.y = value;
		vec.z = value;
		return vec;
	}		
}
