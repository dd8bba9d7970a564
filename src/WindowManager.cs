/*
 * Static front for switching screens: Awake stores the single instance, and every static Show or
 * Open method goes through it, so none may run before Awake. Swap keeps one main window active and
 * opens the menu only for the solo, group-join, multi-run and trophy windows; menu buttons are
 * ignored while it is closed. Overlays are activated on top without Swap, and OpenOverlay stores a
 * one-shot callback that CloseOverlay clears before invoking.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WindowManager : MonoBehaviour
{

	public UsernameWindow usernameWindow;
	public LoadingWindow loadingWindow;
	public SoloRunWindow soloWindow;
	public RunWindow runWindow;
	public SoloResultsWindow soloResultsWindow;
	public JoinCreateGroupWindow joinCreateGroupWindow;
	public MultiRunWindow multiWindow;
	public MultiResultsWindow multiResultsWindow;
	public TrophyWindow trophyWindow;
	public RunResultOverlay runResultOverlay;
	public SettingsWindow settingsOverlay;
	public Overlay overlay;

	/// <summary>
	/// The main window now showing; Swap deactivates it before activating the next.
	/// </summary>
	private GameObject current;
	private static WindowManager instance;
	public Menu menu;
	public DistanceMenuItem singleButton;
	public DistanceMenuItem multiButton;
	public DistanceMenuItem trophyButton;
	/// <summary>
	/// One-shot callback for the message overlay, replaced by each OpenOverlay call.
	/// </summary>
	private Action<bool> OnCloseOverlay;

	void Awake()
	{
		instance = this;
		// The username window counts as showing at start, so the first Swap elsewhere hides it.
		current = usernameWindow.gameObject;
	}

	void OnEnable()
	{
		singleButton.input.OnClick += SingleButton_OnClick;
		multiButton.input.OnClick += MultiButton_OnClick;
		trophyButton.input.OnClick += TrophyButton_OnClick;
	}
	void OnDisable()
	{
		singleButton.input.OnClick -= SingleButton_OnClick;
		multiButton.input.OnClick -= MultiButton_OnClick;
		trophyButton.input.OnClick -= TrophyButton_OnClick;
	}

	void TrophyButton_OnClick(InputElement arg1, InputItem arg2)
	{
		// Ignored while the menu is closed, which Swap does for run, results and username screens.
		if (!menu.isOpen)
		{
			return;
		}
		ShowTrophyWindow();
	}

	void MultiButton_OnClick(InputElement arg1, InputItem arg2)
	{
		if (!menu.isOpen)
		{
			return;
		}
		ShowMultiRunWindow();
	}

	void SingleButton_OnClick(InputElement arg1, InputItem arg2)
	{
		if (!menu.isOpen)
		{
			return;
		}
		ShowSoloRunWindow();
	}
	public static void OpenOverlay(string message, bool acceptOnly, Action<bool> OnCloseOverlay = null)
	{
		instance.overlay.messageText.text = message;
		instance.OnCloseOverlay = OnCloseOverlay;
		instance.overlay.declineButton.gameObject.SetActive(!acceptOnly);
		Vector3 localPos = instance.overlay.acceptButton.transform.localPosition;
		// With only an accept button it is centred at x 0; with decline shown it moves to x 1.1,
		// keeping y and z.
		instance.overlay.acceptButton.transform.localPosition = new Vector3(acceptOnly ? 0 : 1.1f, localPos.y, localPos.z); ;
		instance.overlay.gameObject.SetActive(true);
	}

	public static void CloseOverlay(bool accept)
	{
		instance.overlay.gameObject.SetActive(false);
		// The callback is cleared before it runs, so a callback that opens another overlay keeps
		// the new handler.
		Action<bool> OnCloseOverlay = instance.OnCloseOverlay;
		instance.OnCloseOverlay = null;
		if (OnCloseOverlay != null)
		{
			OnCloseOverlay(accept);
		}
	}

	public static void OpenSettingsOverlay()
	{
		instance.settingsOverlay.gameObject.SetActive(true);
	}

	public static void OpenRunResultOverlay(float runTime, float previousRunTime)
	{
		instance.runResultOverlay.Set(runTime, previousRunTime);
		instance.runResultOverlay.gameObject.SetActive(true);
	}

	public static void ShowMultiRunWindow()
	{
		// Logs True when the user has no group yet.
		Debug.Log("ShowMultiRunWindow Group:" + (ApiClient.Group == null));
		instance.singleButton.SetSelected(false);
		instance.multiButton.SetSelected(true);
		instance.trophyButton.SetSelected(false);
		// Without a group the user is sent to join or create one instead of the multi-run window.
		if (ApiClient.Group == null)
		{
			instance.Swap(instance.joinCreateGroupWindow.gameObject);
		}
		else
		{
			instance.Swap(instance.multiWindow.gameObject);
		}
	}
	public static TrophyWindow ShowTrophyWindow()
	{
		instance.singleButton.SetSelected(false);
		instance.multiButton.SetSelected(false);
		instance.trophyButton.SetSelected(true);
		instance.Swap(instance.trophyWindow.gameObject);
		return instance.trophyWindow;
	}

	public static UsernameWindow ShowUsernameWindow()
	{
		instance.Swap(instance.usernameWindow.gameObject);
		return instance.usernameWindow;
	}

	public static SoloRunWindow ShowSoloRunWindow()
	{
		instance.singleButton.SetSelected(true);
		instance.multiButton.SetSelected(false);
		instance.trophyButton.SetSelected(false);
		instance.Swap(instance.soloWindow.gameObject);
		return instance.soloWindow;
	}

	public static RunWindow ShowRunWindow(List<Ghost> recordings, int distanceTarget, bool isMultiplayer)
	{
		// Run settings are assigned before Swap so they are in place when the window becomes
		// active.
		instance.runWindow.distanceTarget = distanceTarget;
		instance.runWindow.isMultiplayer = isMultiplayer;
		instance.runWindow.loadedRecordings = recordings;
		instance.Swap(instance.runWindow.gameObject);
		return instance.runWindow;
	}

	void Swap(GameObject target)
	{
		// Swapping to the window already shown does nothing, so its disable and enable handlers
		// don't rerun.
		if (current == target)
		{
			return;
		}
		if (current != null)
		{
			current.gameObject.SetActive(false);
		}
		current = target;
		current.gameObject.SetActive(true);
		// Only these four windows open the menu; any other window closes it.
		if (current == soloWindow.gameObject || current == joinCreateGroupWindow.gameObject || current == multiWindow.gameObject || current == trophyWindow.gameObject)
		{
			menu.isOpen = true;
		}
		else
		{
			menu.isOpen = false;
		}
	}

	public static MultiResultsWindow ShowMultiResultsWindow(Ghost current, List<Ghost> loadedRecordings)
	{
		// Results are set before the window is activated, as in ShowRunWindow.
		instance.multiResultsWindow.Set(current, loadedRecordings);
		instance.Swap(instance.multiResultsWindow.gameObject);
		return instance.multiResultsWindow;
	}

	public static SoloResultsWindow ShowSoloResultsWindow(Ghost current, List<Ghost> loadedRecordings)
	{
		instance.soloResultsWindow.Set(current, loadedRecordings);
		instance.Swap(instance.soloResultsWindow.gameObject);
		return instance.soloResultsWindow;
	}
}
