/*
 * Pop-up that compares a run's time with the previous best for the challenge and says whether the
 * new time will be submitted. Closing only deactivates it.
 */
using System;
using UnityEngine;

public class RunResultOverlay : MonoBehaviour {
    public InputElement closeButton;
    public TextMesh messageText;
    public TextMesh runTimeText;
    public GameObject previousRunContainer;
    public TextMesh previousRunText;

    void OnEnable() {
        closeButton.OnClick += CloseButton_OnClick;
    }

    void OnDisable() {
        closeButton.OnClick -= CloseButton_OnClick;
    }

    void CloseButton_OnClick(InputElement arg1, InputItem arg2) {
        gameObject.SetActive(false);
    }

    public void Set(float runTime, float previousRunTime) {
        runTimeText.text = TextTools.ToTime(TimeSpan.FromSeconds(runTime));
        // A previous time of zero or below means there is none, so only the run time and a plain
        // message are shown.
        if (previousRunTime > 0) {
            // Only a strictly slower run gets the not-submitted text. For example, 300 s against
            // 280 s is rejected, while an equal time takes the faster branch.
            if (runTime > previousRunTime) {
                messageText.text = "Your time will not be submitted,\nit was slower than your previous\nrun for this challenge.";
            } else {
                messageText.text = "Well done!\nYour time will be submitted,\nit was faster than your previous\nrun for this challenge.";
            }
            previousRunText.text = TextTools.ToTime(TimeSpan.FromSeconds(previousRunTime));
            previousRunContainer.SetActive(true);
        } else {
            messageText.text = "Well done!";
            previousRunContainer.SetActive(false);
        }
    }
}
