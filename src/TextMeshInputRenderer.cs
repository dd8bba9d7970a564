/*
 * Each frame, draws a TextInputElement's display text into a TextMesh and/or a UI Text on the same
 * object, wrapped in a rich-text colour tag. The colour switches to invalidColor after
 * OnValidateFail and back on the next OnUpdate, so a failed field stays marked until it changes. A
 * blinking cursor is appended while editing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(TextInputElement))]
public class TextMeshInputRenderer : MonoBehaviour {
    [Header("Display Settings")]
    [Tooltip("Adds new line at this length.")]
    public int wordWrapLength = 100000;

    [Tooltip("Max characters to display.")]
    public int maxDisplayLength = 1000;

    /// <summary>
    /// Each of these properties calls GetComponent on every access.
    /// </summary>
    TextInputElement textInput
    {
        get
        {
            return GetComponent<TextInputElement>();
        }
    }

    TextMesh textMesh
    {
        get
        {
            return GetComponent<TextMesh>();
        }
    }

    Text uiText
    {
        get
        {
            return GetComponent<Text>();
        }
    }

    bool highlightAsInvalid;
    public bool showCursor = true;

    public Color validColor = Color.white;
    public Color invalidColor = Color.red;

    public string Text {
        get {
            return uiText != null ? uiText.text : textMesh.text;
        }
        set {
            if (uiText != null) {
                uiText.text = value;
            }

            if (textMesh != null) {
                textMesh.text = value;
            }
        }
    }

    void OnEnable()
    {
        textInput.OnUpdate += HandleTextUpdate;
        textInput.OnValidateFail += HandleValidateFailed;
    }

    void OnDisable()
    {
        textInput.OnUpdate -= HandleTextUpdate;
        textInput.OnValidateFail -= HandleValidateFailed;
    }

    void HandleTextUpdate()
    {
        highlightAsInvalid = false;
    }

    void HandleValidateFailed()
    {
        highlightAsInvalid = true;
    }

    void Update()
    {
        var text = textInput.GetDisplayText();

        if (text.Length > maxDisplayLength) {
            // Keeps the end of the text: with maxDisplayLength 5, "abcdefgh" becomes "...defgh".
            text = "..." + text.Substring (text.Length - maxDisplayLength);
        }

        if (textInput.IsEditing()) {
            // The integer part of Time.time * 2 changes parity every half second, so the bar shows
            // for 0.5 s and hides for 0.5 s.
            text += showCursor ? ((int)(Time.time * 2) % 2 == 0 ? "|" : string.Empty) : string.Empty;
        }

        var hlColor = highlightAsInvalid ? invalidColor : validColor;
        text = "<color=\"#" + ColorToHex(hlColor) + "\">" + text + "</color>";

        Text = text;
    }

    string ColorToHex(Color32 color)
    {
        // Only RGB is written, so alpha has no effect. The Color32 conversion maps channels to
        // 0-255, so Color.red gives "FF0000".
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }

    Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r,g,b, 255);
    }
}
