/*
 * Edits a text value from hardware keys or the on-screen keyboard and keeps it within the
 * configured rules. A tap on the attached InputElement starts editing. Update then appends typed
 * characters or takes the keyboard's text, and runs Restrict, which cleans and truncates the text
 * and raises OnUpdate. Editing stops on Enter, Tab, keyboard done, or a new press. defaultText
 * acts as a placeholder: it is cleared when editing starts and restored when editing ends empty.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Text;

[RequireComponent(typeof(InputElement))]
public class TextInputElement : MonoBehaviour {
    bool isEditing;

    /// <summary>
    /// Validate never accepts it, and password mode shows it unmasked.
    /// </summary>
    [SerializeField]
    string defaultText = string.Empty;

    /// <summary>
    /// Only Validate enforces the minimum; maxLength is also applied by truncation in Restrict.
    /// </summary>
    [Tooltip("Min length of text")]
    public int minLength = 3;

    [Tooltip("Max length of text")]
    public int maxLength = 45;

    public bool forceAlphaNumeric;

    public bool resetOnStart;

    [Tooltip("Removes EMOJI")]
    public bool removeSurrogatePairs = true;

    [Tooltip("Defines validation and keybnoard type")]
    public ValidationType type;

    /// <summary>
    /// Both classes are negated, so Replace deletes every character outside ASCII letters, digits
    /// and space, or outside digits.
    /// </summary>
    static System.Text.RegularExpressions.Regex alphaNumericRegex = new System.Text.RegularExpressions.Regex("[^0-9a-zA-Z ]", RegexOptions.Compiled);
    static System.Text.RegularExpressions.Regex numericRegex = new System.Text.RegularExpressions.Regex("[^0-9]", RegexOptions.Compiled);

    [Tooltip("Use keyboard autocorrect")]
    public bool autoCorrect;

    [Tooltip("Use keyboard multiline")]
    public bool multiline;

    /// <summary>
    /// Set while an on-screen keyboard session is open; its text overrides anything typed on
    /// hardware keys.
    /// </summary>
    TouchScreenKeyboard keyboard;

    InputCamera _cameraInput;

    public InputElement input {
        get {
            return GetComponent<InputElement>();
        }
    }

    public string inputText = string.Empty;
    public System.Collections.Generic.List<string> invalidCharacters = new System.Collections.Generic.List<string>();

    /// <summary>
    /// Moves the subscription to the camera that last routed input here. That camera is in every
    /// hit list, so any later Down it receives ends editing. This includes a tap on this element,
    /// whose following Up then restarts it.
    /// </summary>
    InputCamera cameraInput {
        set {
            if (_cameraInput != null) {
                _cameraInput.OnInteraction -= HandleGlobalInputAction;
            }

            _cameraInput = value;

            if (_cameraInput != null) {
                _cameraInput.OnInteraction += HandleGlobalInputAction;
            }
        }
    }

	public event Action OnUpdate = delegate {};
	public event Action OnValidateFail = delegate {};

    void Update() {

        if (this.keyboard != null) {
            if (this.keyboard.done) {
                StopInput();
            }
        }

        if (isEditing){
            if (Input.GetKeyUp(KeyCode.Tab)){
                StopInput();
            } else {

                foreach (var c in Input.inputString) {
                    // Removes one UTF-16 unit, so half of a surrogate pair can remain until
                    // Restrict strips it.
                    if (c == '\b') {// has backspace/delete been pressed?
                        if (inputText.Length > 0) {
                            inputText = inputText.Substring (0, (inputText.Length - 1));
                        }
                    } else if ((c == '\n') || (c == '\r')) {// enter/return
                        StopInput();
                    } else if (c == '\t') {
                        continue;
                    } else {
                        // In numeric mode, each non-digit key is dropped before it is appended.
                        inputText += type == ValidationType.NUMERIC ? numericRegex.Replace (c.ToString(), string.Empty) : c.ToString();
                    }
                }

                if (this.keyboard != null) {
                    inputText = keyboard.text;
                }

                // Runs on every editing frame, so OnUpdate fires each frame even without a change.
                Restrict();
            }
        }
    }

	public bool IsDefault() {
		return defaultText == inputText;
	}

    void HandleGlobalInputAction(InputElement element, InputItem input)
    {
        if (input.state == InputItem.State.Down) {
            StopInput();
        }
    }

    public bool IsEditing()
    {
        return isEditing;
    }

    public string GetText()
    {
        if (type == ValidationType.NUMERIC) {
            return string.IsNullOrEmpty (inputText) ? "0" : inputText;
        }
        return inputText;
    }

    public void SetText(string newText, bool isDefault) {
        if (isDefault) {
            defaultText = newText;
        }

        // Unchanged text skips Restrict and OnUpdate. Changing only the default does not alter the
        // shown text.
        if (inputText != newText) {
            inputText = newText;
            Restrict();
        }
    }

    public void SetText(string newText) {
        SetText(newText, false);
    }

    /// <summary>
    /// Goes through Restrict, so a default that breaks the rules is altered: in numeric mode, "12a"
    /// becomes "12". Unity also calls a method of this name when the component is added or reset in
    /// the Inspector.
    /// </summary>
    public void Reset() {
        SetText(defaultText);
    }

    public string GetDisplayText() {
        var ret = inputText;

        // One asterisk per character, so "abc" shows as "***"; the placeholder stays readable.
        if (type == ValidationType.PASSWORD && inputText != defaultText) {
            ret = string.Empty;
            for (int i = 0; i < inputText.Length; i++) {
                ret += "*";
            }
        }

        return ret;
    }

    public void StartInput()
    {
        if (isEditing) {
            return;
        }

        isEditing = true;

        if (inputText == defaultText || resetOnStart) {
            inputText = string.Empty;

            RaiseUpdateEvent();
        }

        TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default;
        if (type == ValidationType.EMAIL) {
            keyboardType = TouchScreenKeyboardType.EmailAddress;
        } else if (type == ValidationType.NUMERIC) {
            keyboardType = TouchScreenKeyboardType.NumberPad;
        }

        // Opened after clearing, so a numeric field starts the keyboard at "0". The last flag
        // requests secure input for passwords.
        keyboard = TouchScreenKeyboard.Open (GetText(), keyboardType, autoCorrect, multiline, type == ValidationType.PASSWORD);
    }

    void RaiseUpdateEvent()
    {
        OnUpdate.Invoke ();
    }

    public static string RemoveSurrogatePairs(string str, string replacementCharacter = "?")
    {
        if (str == null)
            return null;

        // Built only when the first surrogate appears, seeded with the text before it; a string
        // without surrogates is returned as is.
        StringBuilder stringBuilder = null;
        int length = str.Length;
        for (int i = 0; i < length; i++)
        {
            char c = str[i];
            if (char.IsSurrogate(c))
            {
                if (stringBuilder == null)
                    stringBuilder = new StringBuilder(str, 0, i, length);
                stringBuilder.Append(replacementCharacter);
                // A valid high-low pair becomes one replacement, and a lone surrogate gets its
                // own. For example, "a", a pair, then "b" with "?" gives "a?b".
                if (i + 1 < length && char.IsHighSurrogate(c) && char.IsLowSurrogate(str[i + 1]))
                    i++;
            } else if (stringBuilder != null)
                stringBuilder.Append(c);
        }
        return stringBuilder == null ? str : stringBuilder.ToString();
    }

    /// <summary>
    /// Order matters: surrogates, the alphanumeric filter, numeric normalisation, listed
    /// substrings, then truncation, so the length cap sees the final text. OnUpdate fires even when
    /// nothing changed.
    /// </summary>
    void Restrict()
    {
        if (removeSurrogatePairs) {
            inputText = RemoveSurrogatePairs (inputText, string.Empty);
        }

        if (forceAlphaNumeric) {
            inputText = alphaNumericRegex.Replace (inputText, string.Empty);
        }

        if (type == ValidationType.NUMERIC) {
            this.inputText = numericRegex.Replace (this.inputText, string.Empty);

            try {
                // Parsing drops leading zeros, so "007" becomes "7". A value too large for int
                // fails to parse and becomes "0".
                this.inputText = string.IsNullOrEmpty (this.inputText) ? "0" : int.Parse (inputText).ToString ();
            } catch (System.Exception) {
                this.inputText = "0";
            }
            
        }

        foreach (var ch in invalidCharacters) {
            this.inputText = this.inputText.Replace (ch, string.Empty);
        }

        if (this.inputText.Length > maxLength) {
            inputText = inputText.Substring (0, maxLength);
        }

        RaiseUpdateEvent();
    }

    void RaiseValidateFailEvent()
    {
        OnValidateFail.Invoke();
    }

    /// <summary>
    /// Checks run in order and stop at the first failure, which raises OnValidateFail once. With
    /// minLength 3, "ab" fails, and text equal to the placeholder fails even when it is long
    /// enough.
    /// </summary>
    public bool Validate() {
        if (type == ValidationType.EMAIL) {
            string emailPattern =
    @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|" +
    @"([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)" +
    @"@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";

            // IgnoreCase lets the lowercase-only ranges accept capitals too.
            System.Text.RegularExpressions.Regex matcher = new System.Text.RegularExpressions.Regex (
                emailPattern, RegexOptions.IgnoreCase);

            if (!matcher.IsMatch (inputText)) {
                RaiseValidateFailEvent();
                return false;
            }
        }

        if (inputText.Length < minLength) {
            RaiseValidateFailEvent();
            return false;
        }

        if (inputText.Length > maxLength) {
            RaiseValidateFailEvent();
            return false;
        }

        if (inputText == defaultText) {
            RaiseValidateFailEvent();
            return false;
        }

        return true;
    }

    public void StopInput()
    {
        if (!isEditing) {
            return;
        }

        isEditing = false;

        // Restrict raises OnUpdate, and a second OnUpdate follows once the placeholder may have
        // been restored.
        Restrict();

        if (string.IsNullOrEmpty(inputText)) {
            inputText = defaultText;
        }

        RaiseUpdateEvent();

        // Dropping the reference stops Update from reading the keyboard's text.
        keyboard = null;
    }

    public enum ValidationType {
        TEXT, PASSWORD, NUMERIC, EMAIL
    }

    void HandleInputInputAction(InputElement element, InputItem input)
    {
        cameraInput = input.inputCamera;

        // A release without movement starts editing, however long the press. Down, Out, Cancel and
        // a moved release stop it, while Drag leaves it unchanged.
        if (input.state == InputItem.State.Up && !input.HasInputMoved ()) {
            StartInput();
        } else if (input.state != InputItem.State.Drag) {
            StopInput();
        }
    }

    void OnEnable()
    {
        input.OnInteraction += HandleInputInputAction;
    }

    void OnDisable()
    {
        // Clears the camera subscription too, so a disabled field no longer reacts to presses
        // elsewhere.
        cameraInput = null;
        input.OnInteraction -= HandleInputInputAction;
    }
}
