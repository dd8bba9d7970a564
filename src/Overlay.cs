using UnityEngine;

public class Overlay : MonoBehaviour {
    public TextMesh messageText;
    public InputElement acceptButton;
    public InputElement declineButton;

    void OnEnable() {
        acceptButton.OnClick += AcceptButton_OnClick;
        declineButton.OnClick += DeclineButton_OnClick;
    }

    void OnDisable() {
        acceptButton.OnClick -= AcceptButton_OnClick;
        declineButton.OnClick -= DeclineButton_OnClick;
    }

    void AcceptButton_OnClick(InputElement arg1, InputItem arg2) {
        WindowManager.CloseOverlay(true);
    }

    void DeclineButton_OnClick(InputElement arg1, InputItem arg2) {
        WindowManager.CloseOverlay(false);
    }
}
