/*
 * Reads typed values from XML attributes, child elements and inner text, falling back to a
 * caller-supplied default whenever the source is null, missing, empty or unparsable. The attribute
 * readers go through tryGetAttribute, which turns a null attribute into an empty string. The
 * numeric readers then use TryParse and, if dolog is set, log a warning naming the node before
 * returning the default. Float readers parse with the invariant culture, so a dot is the decimal
 * separator whatever the machine's locale. Enum readers match names case-insensitively and catch
 * any parse exception.
 */
using System;
using System.Xml;
using System.Globalization;

using IndustryModel.Tool;



/// <summary>
/// Helper Classes to parse XML-Nodes and Attributes. 
/// Not thread safe.
/// </summary>
public static class XmlTools {

	public static string tryGetAttribute(XmlAttribute x, string def = "") {
		if (x != null) {
			return x.Value;
		}

		return def;
	}

	public static int tryGetAttributeInt(XmlAttribute x, int defaultvalue = 0, bool dolog = true) {
		string txt = tryGetAttribute(x);
		// An empty string covers both a null attribute and an empty value, so neither logs a
		// warning. This check also keeps the warning below from reading x.Name on a null
		// attribute.
		if (txt == "") {
			return defaultvalue;
		}
		int val = defaultvalue;
		// TryParse sets val to zero when it fails, so val has to be set back to the default
		// afterwards.
		if (!int.TryParse(txt, out val)) {
			if (dolog)
				GlobalTools.LogWarning("Error reading " + x.Name + ": Not a valid number " + txt);
			val = defaultvalue;
		}
		return val;
	}
	public static float tryGetAttributeFloat(XmlAttribute x, float defaultvalue = 0.0f, bool dolog = true) {
		string txt = tryGetAttribute(x);
		if (txt == "") {
			return defaultvalue;
		}
		// NumberStyles.Float allows surrounding whitespace, a sign, a decimal point and an
		// exponent, but not thousands separators. For example, "1.5e3" gives 1500, while "1,500"
		// fails and returns the default.
		NumberStyles style = NumberStyles.Float;
		CultureInfo provider = CultureInfo.InvariantCulture;

		float val = defaultvalue;
		if (!float.TryParse(txt, style, provider, out val)) {
			if (dolog)
				GlobalTools.LogWarning("Error reading " + x.Name + ": Not a valid float number " + txt);
			val = defaultvalue;
		}
		return val;
	}

	public static T tryGetAttributeEnum<T>(XmlAttribute x, T defaultvalue) where T : struct, IConvertible {

		if (x == null)
			return defaultvalue;

		string txt = tryGetAttribute(x);
		if (txt == "") {
			return defaultvalue;
		}

		try {
			// The true argument makes the match case-insensitive. Enum.Parse also accepts numeric
			// strings, so "7" gives the value 7 even when no member has that value.
			T val = (T)Enum.Parse(typeof(T), txt, true);
			return val;
		} catch (Exception e) {
			return defaultvalue;
		}
	}


	public static long tryGetChildLong(XmlNode x, string name, long defaultvalue = 0, bool dolog = true) {
		if (x == null) return defaultvalue;
		// SelectSingleNode treats name as an XPath expression relative to x and returns only the
		// first matching node.
		XmlNode node = x.SelectSingleNode(name);
		if (node == null) return defaultvalue;

		string txt = node.InnerText;
		long val = defaultvalue;
		if (!long.TryParse(txt, out val)) {
			if (dolog)
				GlobalTools.LogWarning("Error reading " + x.Name + "/" + name + ": Not a valid number " + txt);
			val = defaultvalue;
		}
		return val;
	}

	public static int tryGetChildInt(XmlNode x, string name, int defaultvalue = 0, bool dolog = true) {
		if (x == null) return defaultvalue;
		XmlNode node = x.SelectSingleNode(name);
		if (node == null) return defaultvalue;

		string txt = node.InnerText;
		int val = defaultvalue;
		if (!int.TryParse(txt, out val)) {
			if (dolog)
				GlobalTools.LogWarning("Error reading " + x.Name + "/" + name + ": Not a valid number " + txt);
			val = defaultvalue;
		}
		return val;
	}

	public static float tryGetChildFloat(XmlNode x, string name, float defaultvalue = 0.0f, bool dolog = true) {

		if (x == null) return defaultvalue;
		NumberStyles style = NumberStyles.Float;
		CultureInfo provider = CultureInfo.InvariantCulture;
		XmlNode node = x.SelectSingleNode(name);
		if (node == null) return defaultvalue;


		float val = defaultvalue;
		// Commas become dots before parsing, so "2,5" reads as 2.5. A value such as "1,000.5"
		// turns into "1.000.5", fails to parse and returns the default.
		if (!float.TryParse(node.InnerText.Replace(",", "."), style, provider, out val)) {
			if (dolog)
				GlobalTools.LogWarning("Error reading " + x.Name + "/" + name + ": Not a valid number " + node.InnerText);
			val = defaultvalue;
		}
		return val;
	}
	public static int tryGetInnertextInt(XmlNode x, int defaultvalue = 0, bool dolog = true) {
		if (x == null) return defaultvalue;

		int val = defaultvalue;
		if (!int.TryParse(x.InnerText, out val)) {
			if (dolog)
				GlobalTools.LogWarning("Error reading " + x.Name + " innertext: Not a valid int " + x.InnerText);
			val = defaultvalue;
		}
		return val;
	}
	public static float tryGetInnertextFloat(XmlNode x, float defaultvalue = 0.0f, bool dolog = true) {
		if (x == null) return defaultvalue;

		NumberStyles style = NumberStyles.Float;
		CultureInfo provider = CultureInfo.InvariantCulture;

		float val = defaultvalue;
		if (!float.TryParse(x.InnerText, style, provider, out val)) {
			if (dolog)
				GlobalTools.LogWarning("Error reading " + x.Name + " innertext: Not a valid float " + x.InnerText);
			val = defaultvalue;
		}
		return val;
	}

	public static string tryGetChild(XmlNode x, string name, string defaultvalue = "", bool dolog = true) {
		if (x == null) return defaultvalue;
		XmlNode node = x.SelectSingleNode(name);
		if (node == null) return defaultvalue;

		// A child that exists but is empty returns an empty string here, not the default.
		return node.InnerText;
	}

	public static T tryGetChildEnum<T>(XmlNode x, string name, T defaultvalue) where T : struct, IConvertible {
		if (x == null)
			return defaultvalue;
		XmlNode node = x.SelectSingleNode(name);
		if (node == null)
			return defaultvalue;

		return tryParseEnum(node.InnerText, defaultvalue);
	}

	public static T tryParseEnum<T>(string val, T defaultvalue) where T : struct, IConvertible {
		// Any failure, such as a null, empty or unknown name, returns the default instead of
		// throwing.
		try {
			T erg = (T)Enum.Parse(typeof(T), val, true);
			return erg;
		} catch (Exception e) {
			return defaultvalue;
		}
	}


}
