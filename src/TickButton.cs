/*
 * Flashes a sprite on click: the click sets it to white at 0.2 alpha, and each frame Update lerps
 * it back toward opaque white by deltaTime times 5.
 */
using UnityEngine;
public class TickButton : MonoBehaviour
{
	public SpriteRenderer target;

	public InputElement input
	{
		get
		{
			return GetComponent<InputElement>();
		}
	}

	void OnEnable()
	{
		input.OnClick += Input_OnClick;
	}
	void OnDisable()
	{
		input.OnClick -= Input_OnClick;
	}

	void Input_OnClick(InputElement arg1, InputItem arg2)
	{
		target.color = new Color(1, 1, 1, 0.2f) ;
	}

	void Update()
	{
		target.color = Color.Lerp(target.color, Color.white, Time.deltaTime*5.0f);
	}

}
