/*
 * Lets the user set a name: the field is prefilled with ApiClient.Username or a default, and start
 * stores a valid name and opens the solo run window.
 */
using UnityEngine;

public class UsernameWindow : MonoBehaviour
{
	public TextInputElement username;
	public InputElement startButton;

	void Awake()
	{
		username.SetText(ApiClient.Username ?? "Username", false);
	}


	void OnEnable()
	{
		startButton.OnClick += StartButton_OnClick;
	}
	void OnDisable()
	{
		startButton.OnClick -= StartButton_OnClick;
	}

	void StartButton_OnClick(InputElement arg1, InputItem arg2)
	{
		// Invalid input leaves the user on this window with nothing stored.
		if (username.Validate())
		{
			UnityEngine.Analytics.Analytics.CustomEvent("usernameEntered");
			ApiClient.Username = username.GetText();
			WindowManager.ShowSoloRunWindow();
		}
	}
}
