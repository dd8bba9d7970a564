/*
 * Shared palette exposed as properties that build a fresh Color value on every read.
 */
using UnityEngine;

public static class ColorSettings {
	/// <summary>
	/// White with zero alpha, so fading towards it changes only transparency.
	/// </summary>
	public static Color Clear {
		get {
			return new Color(1f, 1f, 1f, 0f);
		}
	}

	public static Color WhiteHighlight {
		get {
			return new Color(1f, 1f, 1f, 0.4f);
		}
	}

	public static Color Pink {
		get {
			Color ret;
			ColorUtility.TryParseHtmlString("#ff0072", out ret);

			return ret;
		}
	}

	public static Color Gray {
		get {
			Color ret;
			ColorUtility.TryParseHtmlString("#232323", out ret);

			return ret;
		}
	}

	public static Color Black {
		get {
			Color ret;
			ColorUtility.TryParseHtmlString("#000000", out ret);

			return ret;
		}
	}
}
