/*
 * Sends a dictionary as a JSON body and hands the parsed reply to a callback. JsonWebRequest is a
 * coroutine, so it must be run with StartCoroutine, and it disposes the request once the callback
 * returns. ParseJson gives null for a request error or for text that JsonData cannot parse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Text;
using System;

public static class UnityWebRequestExtensions
{
	
	public static IEnumerator JsonWebRequest(this UnityWebRequest request, Dictionary<string, object> post, Action<JsonData> OnLoad)
	{
		UploadHandlerRaw uH = new UploadHandlerRaw(Encoding.UTF8.GetBytes(MiniJSON.Serialize(post)));
		uH.contentType = "application/json";
		request.uploadHandler = uH;
		request.SetRequestHeader("Content-Type", "application/json");
		request.downloadHandler = new DownloadHandlerBuffer();

		using(request)
		{
			yield return request.Send();
			// OnLoad is called even on failure, receiving null.
			OnLoad(ParseJson(request));
		}
	}

	public static JsonData ParseJson(this UnityWebRequest request)
	{
		if (request.isError)
		{
			return null;
		}
		JsonData json = null;
		try
		{

			Debug.Log(request.downloadHandler.text);
			json = new JsonData(request.downloadHandler.text);	
		}
		catch (Exception)
		{
			json = null;
		}
		return json;
	}
}
