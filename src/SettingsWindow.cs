/*
 * Settings overlay for group membership and how often spoken updates play. Group state is read
 * from ApiClient.Group every frame, so the in-group and no-group views and the code label follow
 * changes made elsewhere. Leaving a group asks for confirmation through an overlay first. The
 * three voice options write one persisted interval, and Update highlights whichever option matches
 * it.
 */
using UnityEngine;

public class SettingsWindow : MonoBehaviour {
    public InputElement closeButton;

    [Header("Groups")]
    public GameObject inGroup;
    public GameObject noGroup;
    public InputElement joinGroupButton;
    public InputElement leaveGroupButton;
    public TextMesh codeText;

    [Header("Groups")]
    public DistanceMenuItem voiceASetting;
    public DistanceMenuItem voiceBSetting;
    public DistanceMenuItem voiceCSetting;

    /// <summary>
    /// Stored in PlayerPrefs, so it persists between sessions; it defaults to 20000 when never set.
    /// </summary>
    public static int SpeachInterval {
        get {
            return PlayerPrefs.GetInt("SpeachInterval", 20000);
        }
        set {
            PlayerPrefs.SetInt("SpeachInterval", value);
        }
    }

    void OnEnable() {
        closeButton.OnClick += CloseButton_OnClick;
        joinGroupButton.OnClick += JoinGroupButton_OnClick;
        leaveGroupButton.OnClick += LeaveGroupButton_OnClick;
        voiceASetting.input.OnClick += VoiceSetting_OnClick;
        voiceBSetting.input.OnClick += VoiceSetting_OnClick;
        voiceCSetting.input.OnClick += VoiceSetting_OnClick;
    }

    void OnDisable() {
        closeButton.OnClick -= CloseButton_OnClick;
        joinGroupButton.OnClick -= JoinGroupButton_OnClick;
        leaveGroupButton.OnClick -= LeaveGroupButton_OnClick;
        voiceASetting.input.OnClick -= VoiceSetting_OnClick;
        voiceBSetting.input.OnClick -= VoiceSetting_OnClick;
        voiceCSetting.input.OnClick -= VoiceSetting_OnClick;
    }

    void LeaveGroupButton_OnClick(InputElement arg1, InputItem arg2) {
        // The group is only left in ConfirmLeave, after the overlay reports the player's answer.
        WindowManager.OpenOverlay("Leave your group?", false, ConfirmLeave);
    }

    void ConfirmLeave(bool leave) {
        if (leave) {
            ApiClient.LeaveGroup();
        }
    }

    void JoinGroupButton_OnClick(InputElement arg1, InputItem arg2) {
        // Hides this overlay first, then shows the multi-run window.
        gameObject.SetActive(false);
        WindowManager.ShowMultiRunWindow();
    }

    void CloseButton_OnClick(InputElement arg1, InputItem arg2) {
        gameObject.SetActive(false);
    }

    void VoiceSetting_OnClick(InputElement element, InputItem arg2) {
        // Option A sets 20000 and B sets 60000; any other element, including C, sets 0.
        if (element == voiceASetting.input) {
            SpeachInterval = 20000;
        } else if (element == voiceBSetting.input) {
            SpeachInterval = 60000;
        } else {
            SpeachInterval = 0;
        }
    }

    void Update() {
        // Only null counts as having no group; in that case the code label falls back to a
        // placeholder.
        inGroup.SetActive(ApiClient.Group != null);
        noGroup.SetActive(ApiClient.Group == null);
        codeText.text = ApiClient.Group ?? "XXXXXX";

        // A stored value other than 20000, 60000 or 0 leaves no option highlighted.
        voiceASetting.SetSelected(SpeachInterval == 20000);
        voiceBSetting.SetSelected(SpeachInterval == 60000);
        voiceCSetting.SetSelected(SpeachInterval == 0);
    }
}
