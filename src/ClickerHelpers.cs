/*
 * Static helpers for the clicker UI: parenting and resetting GameObject hierarchies, turning
 * second counts into localized short or long durations, and shortening large doubles into a number
 * plus a word or exponent suffix. Every number-printing method goes through
 * ClickerDoubleFormattedComponents, which returns a two-element [number, suffix] array; the
 * wrappers join, trim, strip zeroes from or write that pair into Text labels. Durations, suffix
 * words and culture all come from LocalizationManager.Instance, which must be ready before any of
 * these methods run. It also covers enum parsing without throwing, destroying objects in edit or
 * play mode, and showing a popup when offline.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MelriLor;
using MelriLor.Core;

// Helpers
public static class ClickerHelpers
{
    /// <summary>
    /// Suffix table indexed by (decimal exponent / 3) - 2, so entry 0 belongs to exponents 6 to 8
    /// and each later entry covers the next three exponents.
    /// </summary>
    static string[] wordSuffixes;

    static ClickerHelpers()
    {
        // The entries double as localization keys ("Suffix_" + entry), so renaming one changes
        // which key is looked up.
        wordSuffixes = new string[] {
            "百万",
            "十亿",
            " 万亿",
            "千万亿",
            "Quintillion",
            "Sextillion",
            "Septillion",
            "Octillion",
            "Nonillion",
            "Decillion",
            "Undecillion",
            "Duodecillion",
            "Tredecillion",
            "Quattuordecillion",
            "Quindecillion",
            "Sexdecillion",
            "Septdecillion",
            "Octodecillion",
            "Novemdecillion",
            "Vigintillion",
            "Unvigintillion",
            "Duovigintillion",
            "Trevigintillion",
            "Quattuorvigintillion",
            "Quinvigintillion",
            "Sexvigintillion",
            "Septvigintillion",
            "Octovigintillion",
            "Novemvigintillion",
            "Trigintillion",
            "Untrigintillion",
            "Duotrigintillion",
            "Tretrigintillion",
            "Quattuortrigintillion",
            "Quintrigintillion",
            "Sextrigintillion"
        };
    }

    /// <summary>
    /// Parents the second to the first with standard unity parent call but also
    /// blanks out the rotation of the parent.
    /// </summary>
    public static void AttachObjectToObject(GameObject child, GameObject root, bool show = true, bool blankRotation = true, bool setLayer = true, bool blankRotationRecursive = false) {

    	// Either side being null only logs and returns, leaving the child's transform unchanged.
    	if( child == null || root == null ) {
            Log.Debug("child=" + child + " --> root=" + root);
            return;
        }

    	// Blank out the local transform of the object
    	child.transform.parent = null;
    	if( blankRotation ) {
    		child.transform.rotation = Quaternion.identity;
    	}

    	// Assigning transform.parent keeps the current world pose, so when neither blank option is
    	// set the child stays exactly where it was in the world.
    	child.transform.parent = root.transform;

    	if( setLayer ) {
    		// The whole child subtree takes the root's layer, not only the child itself.
    		SetLayerRecursively(child, root.layer);
    	}

    	if( blankRotationRecursive ) {
    		// The recursive reset covers the child as well as every descendant, so the
    		// single-level reset below is not needed in this case.
    		BlankTransformRecursively(child);
    	}
    	else if (blankRotation) {
    		// Only the child's own local transform is reset here; its descendants keep their local
    		// offsets.
    		child.transform.localPosition = Vector3.zero;
    		child.transform.localRotation = Quaternion.identity;
    		child.transform.localScale = Vector3.one;
    	}
    }

    /// <summary>
    /// Sets the layer of the game object and all it's child objects.
    /// </summary>
    public static void SetLayerRecursively(GameObject go, int layerNumber) {
    	if( go == null ) return;
    	go.layer = layerNumber;

    	var transform = go.transform;
    	var childCount = transform.childCount;
    	// Depth-first recursion over the tree; very deep hierarchies cost one stack frame per
    	// level.
    	for( int i = 0; i < childCount; i++ ) {
    		var child = transform.GetChild(i);
    		if( child == null ) continue;
    		SetLayerRecursively(child.gameObject, layerNumber);
    	}
    }

    /// <summary>
    /// Resets the transform of the entire object tree
    /// </summary>
    public static void BlankTransformRecursively(GameObject go) {
    	if( go == null ) return;

    	var t = go.transform;
    	// Position zero, rotation identity and scale one give each node its parent's exact pose.
    	t.localPosition = Vector3.zero;
    	t.localRotation = Quaternion.identity;
    	t.localScale = Vector3.one;

    	var childCount = t.childCount;
    	for( int i = 0; i < childCount; i++ ) {
    		var child = t.GetChild(i);
    		if( child == null ) continue;
    		BlankTransformRecursively(child.gameObject);
    	}
	}

	/// <summary>
	/// Converts a double (in seconds) to a timestamp in the form HH:MM:SS. Will trucate the timestamp if it only small enough
	/// (such as a second or less, or only minutes).
	/// Only works for values below 86400.
	/// </summary>
	public static string DoubleToTime(double toConvert)
    {
		// Example: 3725 s gives H = 1, M = floor(125 / 60) = 2, S = 5, which becomes "1h 02m" with
		// the default format; seconds are dropped once hours are shown.
		double toConvertH = Math.Floor(toConvert / 3600);
		double toConvertM = Math.Floor((toConvert % 3600) / 60);
		double toConvertS = Math.Floor(toConvert % 60);

		// Only the largest non-zero unit decides the branch; 125 s becomes "2m 05s" and 7 s
		// becomes "07s".
		if ( toConvertH > 0 )
        {
			string hoursMinutesTimeFormat = LocalizationManager.Instance.GetLocalizedText("Time_Formatted_Hours_Minutes_Short", "{0}h {1}m");
			hoursMinutesTimeFormat = string.Format(hoursMinutesTimeFormat, toConvertH.ToString(), toConvertM.ToString("00"));
			return hoursMinutesTimeFormat;
		}
		else if ( toConvertM > 0 ) {
			string minutesTimeFormat = LocalizationManager.Instance.GetLocalizedText("Time_Formatted_Minutes_Short", "{0}m {1}s");
			minutesTimeFormat = string.Format(minutesTimeFormat, toConvertM.ToString(), toConvertS.ToString("00"));
			return minutesTimeFormat;
		}
		else
        {
			string secondTimeFormat = LocalizationManager.Instance.GetLocalizedText("Time_Formatted_Seconds_Short", "{0}s");
			// "00" pads seconds to two digits, so 0 s shows as "00s".
			secondTimeFormat = string.Format(secondTimeFormat, toConvertS.ToString("00"));
			return secondTimeFormat;
        }
	}

	/// <summary>
	/// Same split as DoubleToTime but with long localized formats and no zero padding; 3725 s
	/// becomes "1 hours 2 minutes" and 45 s becomes "45 seconds".
	/// </summary>
	public static string DoubleToTimeLongVersion(double toConvert)
	{
		double toConvertH = Math.Floor(toConvert / 3600);
		double toConvertM = Math.Floor((toConvert % 3600) / 60);
		double toConvertS = Math.Floor(toConvert % 60);

		if ( toConvertH > 0 ) {
			string hoursMinutesTimeFormat = LocalizationManager.Instance.GetLocalizedText("Time_Formatted_Hours_Minutes", "{0} hours {1} minutes");
			hoursMinutesTimeFormat = string.Format(hoursMinutesTimeFormat, toConvertH.ToString(), toConvertM.ToString());
			return hoursMinutesTimeFormat;
		}
		else if ( toConvertM > 0 ) {
			string minutesTimeFormat = LocalizationManager.Instance.GetLocalizedText("Time_Formatted_Minutes", "{0} minutes");
			minutesTimeFormat = string.Format(minutesTimeFormat, toConvertM.ToString());
			return minutesTimeFormat;
		}
		else {
			string secondTimeFormat = LocalizationManager.Instance.GetLocalizedText("Time_Formatted_Seconds", "{0} seconds");
			secondTimeFormat = string.Format(secondTimeFormat, toConvertS.ToString());
			return secondTimeFormat;
		}
	}

    /// <summary>
    /// Cash goes through the money formatter; any other cash type goes through the quantity
    /// formatter with an empty item name, so that result ends with a trailing space.
    /// </summary>
    public static string FormatCost(double amount, ClickerConstants.CashType cashType, int precision = 2)
    {
    	switch( cashType ) {
    		case ClickerConstants.CashType.Cash:
    		return ClickerHelpers.PrettyPrintCash(amount, precision);
    		default:
    		return ClickerHelpers.PrettyPrintQuantity(amount, string.Empty, precision);
    	}
    }

    /// <summary>
    /// Returns a pretty-printed string version of the money, from the short to longest hand, e.g.:
    /// £999
    /// £99.9k
    /// £99.9m
    /// £99.9b
    /// etc.
    /// </summary>
    /// <returns>The print money.</returns>
    /// <param name="a">the double to convert to money string</param>
    public static string PrettyPrintCash(double a, int precision = 2)
	{
		return PrettyPrintDouble(a, precision);
	}

	/// <summary>
	/// Returns a pretty-printed string version of the quantity, from the short to longest hand, e.g.:
    /// 999 donuts
    /// 99.9k donuts
    /// 99.9m donuts
    /// 99.9b donuts
    /// etc.
	/// </summary>
	/// <returns>The print quantity.</returns>
	/// <param name="a">A.</param>
    /// <param name="item">Item.</param>

    public static string PrettyPrintQuantity(double a, string item, int precision = 2)
	{
		// The space and item are appended after formatting, so the item follows any suffix, e.g.
		// "1.50 Million donuts".
		return PrettyPrintDouble(a, precision) + " " + item;
	}


    public static string PrettyPrintDouble(double a, int precision = 2, bool shortSuffix = false)
	{
        string[] components = ClickerDoubleFormattedComponents(a, precision, shortSuffix);
        // Trim removes the joining space when the suffix is empty, i.e. for values below one
        // million.
        return (components[0] + " " + components[1]).Trim();
    }

    public static string PrettyPrintDoubleStripZeroes(double a, int precision = 2, bool shortSuffix = false)
    {
        string[] components = ClickerDoubleFormattedComponents(a, precision, shortSuffix);
        // Replace removes every literal ".00", so "5.00 Million" becomes "5 Million"; unlike the
        // StrippingZeros methods it ignores the culture's decimal separator.
        return (components[0].Replace(".00", string.Empty) + " " + components[1]).Trim();
    }

    /// <summary>
    /// No short-suffix option here; the number and suffix go into separate labels, and a null label
    /// is skipped.
    /// </summary>
    public static void PrettyPrintDoubleWithTwoLabels(double a, Text amountLabel, Text suffixLabel, int precision = 2)
    {
        string[] components = ClickerDoubleFormattedComponents(a, precision);

        if (amountLabel != null)
        {
            amountLabel.text = components[0].Trim();
        }
        if (suffixLabel != null)
        {
            suffixLabel.text = components[1].Trim();
        }
    }

    public static void PrettyPrintDoubleWithLabel(double a, Text amountLabel, int precision = 2, bool shortSuffix = false)
    {
        string[] components = ClickerDoubleFormattedComponents(a, precision, shortSuffix);

        if (amountLabel != null)
        {
            amountLabel.text = (components[0] + " " + components[1]).Trim();
        }
    }

    public static string PrettyPrintDoubleWithLabel(double a, int precision = 2, bool shortSuffix = false)
    {
        string[] components = ClickerDoubleFormattedComponents(a, precision, shortSuffix);

        return (components[0] + " " + components[1]).Trim();
	}

    public static void PrettyPrintDoubleWithLabelStrippingZeros(double a, Text amountLabel, int precision = 2, bool shortSuffix = false)
    {
        string[] components = ClickerDoubleFormattedComponents(a, precision, shortSuffix);

        if (amountLabel != null)
        {
            string decimalSeparator = LocalizationManager.Instance.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // The culture's separator is used so that, for example, "5,00" is also stripped in
            // comma-decimal cultures.
            amountLabel.text = (components[0].Replace(decimalSeparator+"00", string.Empty) + " " + components[1]).Trim();
        }
    }

    public static string PrettyPrintDoubleWithLabelStrippingZeros(double a, int precision = 2, bool shortSuffix = false)
    {
        string[] components = ClickerDoubleFormattedComponents(a, precision, shortSuffix);
        string decimalSeparator = LocalizationManager.Instance.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        return (components[0].Replace(decimalSeparator+"00", string.Empty) + " " + components[1]).Trim();
    }

    public static string[] ClickerDoubleFormattedComponents(double a, int precision = 2, bool shortSuffix = false)
    {
        var number = string.Empty;
        var suffix = string.Empty;
        // Example: precision 2 gives "N2", i.e. grouped thousands and two decimals in the current
        // culture.
        string specifier = "N" + precision;

        var culture = LocalizationManager.Instance.CurrentCulture;

        // Values below one million, including every negative value, are printed in full with no
        // suffix.
        if (a < 1000000)
        {
            number = a.ToString(specifier, culture);
            suffix = string.Empty;
        }
        else if (a < 1e111)
        {
            // Precision is ignored from here on; mantissas with a word suffix always show two
            // decimals.
            specifier = "N2";

            // Example: 12,345,678 becomes "1.2346e+007"; splitting on "e+" gives mantissa 1.2346
            // and exponent 7.
            var e = a.ToString("e4");
            var exp = e.Split(new string[] { "e+" }, StringSplitOptions.None);

            var d = Convert.ToDouble(exp[0]);
            var p = Convert.ToInt32(exp[1]);

            // Exponent 7 gives wordPower 2 and entry 0; exponents 9 to 11 would give entry 1.
            int wordPower = p / 3;
            suffix = wordSuffixes[wordPower - 2];

            if (shortSuffix)
            {
                // Suffix entries form lookup keys such as "Suffix_<entry>_Short", falling back to
                // the raw entry when no text exists.
                suffix = LocalizationManager.Instance.GetLocalizedText("Suffix_"+suffix+"_Short", suffix);
            }
            else
            {
                suffix = LocalizationManager.Instance.GetLocalizedText("Suffix_"+suffix, suffix);
            }

            // The exponent remainder moves the mantissa back up, e.g. r = 1 turns 1.2346 into
            // 12.346, printed as "12.35".
            int r = p % 3;

            number = (d * Math.Pow(10, r)).ToString(specifier, culture);
        }
        else
        {
            // From 1e111 up, the output is mantissa plus "E+" exponent, e.g. 1.23e+115 gives
            // "1.23" and "E+115", with the localized illion text added unless shortSuffix.
            var str = a.ToString("e2",culture);
            var tmps = str.Split(new string[] { "e+" }, StringSplitOptions.None);
            if (tmps.Length == 2)
            {
                var d = Convert.ToDouble(tmps[0], culture);
                int p = Convert.ToInt32(tmps[1]);
                number = d.ToString(specifier, culture);
                if (shortSuffix) {
                    suffix = "E+" + p;
                }
                else {
                    suffix = "E+" + p + LocalizationManager.Instance.GetLocalizedText("Suffix_Illion", " illion");
                }
            }
            else
            {
                // When the split fails, both parts stay empty strings and the callers print an
                // empty result.
                Log.Debug("Could not split components for string: " + str);
            }
        }

        return new string[] { number, suffix };
    }

	/// <summary>
	/// Works exactly the same way an enum.TryParse does.
	/// </summary>
	public static bool TryParseEnum<TEnum>(string value, out TEnum result)
		where TEnum : struct
	{
		// Case-sensitive overload.
		return TryParseEnum(value, false, out result);
	}

	/// <summary>
	/// Works exactly the same way an enum.TryParse does.
	/// </summary>
	public static bool TryParseEnum<TEnum>(string value, bool ignoreCase, out TEnum result)
		where TEnum : struct
	{
		//We are simulating enum.TryParse since it doesn't exist in ealier versions of the framework

		Type enumType = typeof(TEnum);
		// Only a non-enum type argument throws; every failure of the value itself returns false.
		if (!enumType.IsEnum)
			throw new ArgumentException(string.Format("Type '{0}' is not an enum", enumType.FullName));

		// Null, empty and whitespace-only values return false with the default enum value without
		// calling Enum.Parse.
		if (IsNullOrWhiteSpace(value))
		{
			result = default(TEnum);
			return false;
		}

		try
		{
			// Any exception from Enum.Parse, such as an unknown name, is turned into false plus
			// the default value.
			result = (TEnum)Enum.Parse(enumType, value, ignoreCase);
			return true;
		}
		catch (Exception)
		{
			result = default(TEnum);
			return false;
		}
	}

	/// <summary>
	/// Hand-written null-or-whitespace check used by TryParseEnum.
	/// </summary>
	private static bool IsNullOrWhiteSpace(string value)
	{
		if (value == null) return true;
		if (value.Length == 0) return true;

		return string.IsNullOrEmpty(value.Trim());
	}

	/// <summary>
	/// Destroys the object gracefully depending on whether you are in edit mode or runtime.
	/// </summary>
	public static void DestroyObject(GameObject obj)
	{
		if(obj != null)
		{
			// Destroy only queues removal at the end of the frame during play; in edit mode Unity
			// requires DestroyImmediate.
			if( UnityEngine.Application.isPlaying ) {
    			GameObject.Destroy(obj);
			}
    		else {
    			GameObject.DestroyImmediate(obj);
			}
    	}
    }

	/// <summary>
	/// Returns true after showing the offline popup, so callers can stop their action; returns
	/// false without side effects in any other network state.
	/// </summary>
	public static bool ShowErrorIfOffine()
	{
		var networkStatus = NetworkState.CurrentState;
		if (networkStatus == NetworkState.Status.Offline)
		{
			MessagePopup.ShowOfflineMessage();
			return true;
		}
		return false;
	}

}
