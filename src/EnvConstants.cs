/*
 * Holds six fixed UI colours, each kept both as a Unity Color parsed once at class load and as the
 * hex text it came from, so the two forms stay in step.
 */
using UnityEngine;

public class EnvConstants {
	/// <summary>
	/// Each static Color is parsed from the same six hex digits stored in the matching _HEXA
	/// constant just below it.
	/// </summary>
	public static Color BLUE_COLOR = NGUITools.ParseColor("2d94ce", 0);
	public const string BLUE_COLOR_HEXA = "2d94ce";

	public static Color GREEN_COLOR = NGUITools.ParseColor("78ce24", 0);
	public const string GREEN_COLOR_HEXA = "78ce24";

	public static Color RED_COLOR = NGUITools.ParseColor("f1381c", 0);
	public const string RED_COLOR_HEXA = "f1381c";

	public static Color ORANGE_COLOR = NGUITools.ParseColor("f17f1c", 0);
	public const string ORANGE_COLOR_HEXA = "f17f1c";

	public static Color YELLOW_COLOR = NGUITools.ParseColor("f1d41c", 0);
	public const string YELLOW_COLOR_HEXA = "f1d41c";

	public static Color BROWN_COLOR = NGUITools.ParseColor("3c3c39", 0);
	public const string BROWN_COLOR_HEXA = "3c3c39";
}
