/*
 * Lets the player create a new group or join one by code, then shows the group code. Create and
 * join both go through ApiClient with callbacks. An isBusy flag blocks a second request until the
 * callback runs. On success, each callback swaps the input container for the created or joined
 * container; on failure, it opens an error overlay. Every continue button leads to the multi-run
 * window.
 */
using UnityEngine;

public class JoinCreateGroupWindow : MonoBehaviour {
    public InputElement createButton;
    public InputElement joinButton;
    public TextInputElement codeInput;
    public TextMesh[] groupCodes;
    public GameObject inputContainer;
    public GameObject createdContainer;
    public GameObject joinedContainer;
    public InputElement[] continueButtons;

    bool isBusy;

    /// <summary>
    /// Each enable starts again at the code-entry view and hides any result container left from a
    /// previous visit.
    /// </summary>
    void OnEnable() {
        createButton.OnClick += CreateButton_OnClick;
        joinButton.OnClick += JoinButton_OnClick;
        foreach (var c in continueButtons) {
            c.OnClick += CreatedContinueButton_OnClick;
        }
        createdContainer.SetActive(false);
        joinedContainer.SetActive(false);
        inputContainer.SetActive(true);
    }

    void OnDisable() {
        createButton.OnClick -= CreateButton_OnClick;
        joinButton.OnClick -= JoinButton_OnClick;
        foreach (var c in continueButtons) {
            c.OnClick -= CreatedContinueButton_OnClick;
        }
    }

    void JoinButton_OnClick(InputElement arg1, InputItem arg2) {
        if (isBusy) {
            return;
        }
        // A join request is only sent when the code field passes its own validation. An invalid
        // code sends nothing and leaves isBusy false.
        if (codeInput.Validate()) {
            isBusy = true;
            ApiClient.JoinGroup(codeInput.GetText(), OnJoin);
        }
    }

    void CreatedContinueButton_OnClick(InputElement arg1, InputItem arg2) {
        WindowManager.ShowMultiRunWindow();
    }

    void OnJoin(bool success) {
        isBusy = false;
        if (success) {
            SetCode();
            createdContainer.SetActive(false);
            inputContainer.SetActive(false);
            joinedContainer.SetActive(true);
        } else {
            WindowManager.OpenOverlay("Group not found.", true);
        }
    }

    void SetCode() {
        // Copies ApiClient.Group into every code label, so both result containers show the same
        // code.
        foreach (var c in groupCodes) {
            c.text = ApiClient.Group;
        }
    }

    void CreateButton_OnClick(InputElement arg1, InputItem arg2) {
        if (isBusy) {
            return;
        }
        isBusy = true;
        ApiClient.CreateGroup(OnCreate);
    }

    void OnCreate(bool success) {
        isBusy = false;
        if (success) {
            SetCode();
            createdContainer.SetActive(true);
            inputContainer.SetActive(false);
            joinedContainer.SetActive(false);
        } else {
            WindowManager.OpenOverlay("Failed to connect\ncannot create group.", true);
        }
    }
}
