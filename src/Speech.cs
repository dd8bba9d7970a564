/*
 * Bridges to an Android Java speech class: Init, also run on Awake, passes it the current Unity
 * activity, and Speek forwards text, needing Init first.
 */
using UnityEngine;

public class Speech : MonoBehaviour
{
	private static AndroidJavaClass jc = null;
	private static AndroidJavaObject ajo = null;

	void Awake()
	{
		Init();
	}
	public static void Init()
	{
		Debug.Log("Init");
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		ajo = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		jc = new AndroidJavaClass("com.renrorel.running.Speech");
		jc.CallStatic("Init", ajo);
	}

	public static void Speek(string text)
	{
		jc.CallStatic("Speek", text);
	}
}
