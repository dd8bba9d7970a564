/*
 * Sets the TextMesh colour and font size by style from OnDrawGizmos, so the values are applied
 * while the scene is drawn in the editor.
 */
using UnityEngine;



public class FontSettings : MonoBehaviour {
    public Style style;

    public enum Style {
        GrayLabel, Body, Header, Time, Code
    }

    public TextMesh text { get { return GetComponent<TextMesh>(); } }

    void OnDrawGizmos () {
       if(style == Style.GrayLabel) {
            text.color = new Color(1, 1, 1, 80 / 100f);
            text.fontSize = 28;
        } else if(style == Style.Body) {
            text.color = new Color(1, 1, 1, 100 / 100f);
            text.fontSize = 32;
        } else if(style == Style.Code) {
            text.color = new Color(1, 1, 1, 100 / 100f);
            text.fontSize = 68;
        }
    }

}
