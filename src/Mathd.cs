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
		return from + ((to - from) * Clamp(t, 0.0, 1.0));
	}

	public static double Clamp( double value , double min , double max )
	{
		if ( value < min ) return min;
		if ( value > max ) return max;
		return value;
	}

	public static bool Approximately(double a, double b){
		// Mathf.Epsilon is the smallest float, so this is almost an exact-equality test.
		if(Mathd.Abs(a-b)<Mathf.Epsilon){
			return true;
		}
		return false;
	}
}
