/*
 * Double-precision versions of a few Mathf helpers.
 */
using UnityEngine;

public static class Mathd 
{
	public static double Abs(double d)
	{
		return (d >= 0) ? d : -d;
	}

	public static double Max(double a, double b)
	{
		return (a > b) ? a : b;
	}

	public static double Square(double x)
	{
		return x*x;
	}

	public static double Lerp(double from, double to, double t)
	{
		// t is clamped to [0, 1], so Lerp(2, 4, 1.5) returns 4, not 5.
		return from + ((to - from) * Clamp(t, 0.0, 1.0));
	}

	public static double Clamp( double value , double min , double max )
	{
		if ( value < min ) return min;
		if ( value > max ) return max;
		return value;
	}

	/// <summary>
	/// Example: 1000000 and 1000000.5 differ by 0.5, which is below 1.0000005, so they match.
	/// </summary>
	public static bool Approximately(double a, double b){
		// Relative tolerance, matching the scheme Mathf.Approximately uses for floats.
		if(Mathd.Abs(b-a) < Mathd.Max(0.000001 * Mathd.Max(Mathd.Abs(a), Mathd.Abs(b)), Mathf.Epsilon * 8)){
			return true;
		}
		return false;
	}
}
