/*
 * Runs web transfers and a connection check as coroutines on the shared CoroutineExecutor instance
 * and reports through callbacks: uploads PUT a PNG, string and texture downloads use WWW, and the
 * check pings a target with a timeout.
 */
using UnityEngine;
using System.Collections;
using System;
using FENLEREN.Debugging;
using UnityEngine.Networking;

namespace FENLEREN.Utils
{	
	public static class Web
	{
		public static void UploadTexture(string url, Texture2D tex, Action callback)
		{
			CoroutineExecutor.Instance.StartCoroutine(UploadTextureEnumerator(url,tex,callback));
		}

		public static IEnumerator UploadTextureEnumerator(string url, Texture2D tex, Action callback)
		{
			// Encodes the whole texture as PNG and sends those bytes as the raw PUT body.
			byte[] bytes = tex.EncodeToPNG();

			UnityWebRequest www = UnityWebRequest.Put(url, bytes);

			yield return www.SendWebRequest();

			if (www.isNetworkError)
			{
				M.Log("WebUtils",www.error);
			}
			else
			{
				M.Log("WebUtils", "Upload complete!");
			}

			// The callback runs after both outcomes, so it signals completion, not success.
			if (callback != null)
				callback();
		}

		public static void LoadTexture(string url, Action<Texture> callback)
		{

            CoroutineExecutor.Instance.StartRoutine(LoadTextureEnumerator(url, callback));
		}

		public static void Get(string url, Action<string> callback)
		{
            CoroutineExecutor.Instance.StartRoutine(GetRequestEnumerator(url, callback));
		}

		public static IEnumerator GetRequestEnumerator(string url, Action<string> callback)
		{
			WWW request = new WWW(url);

			yield return request;

			if (string.IsNullOrEmpty(request.error))
			{
				callback(request.text);
			}
			else
			{
				M.LogWarningF("WebUtils", "Url '{0}' returned error: '{1}'", url, request.error);
				// On error the callback still runs, with an empty string, so an empty body and a
				// failure look the same to callers.
				callback(string.Empty);
				
				yield break;
			}
		}

		public static IEnumerator LoadTextureEnumerator(string url, Action<Texture> callback)
		{
			WWW request = new WWW(url);

			yield return request;

			if (string.IsNullOrEmpty(request.error))
			{
				Texture2D texture = request.texture;
				// A zero-width texture counts as failure, and on any failure the callback is never
				// invoked, so callers waiting on it get no signal.
				if(texture!=null && texture.width>0)
					callback(texture);
				else
				{
					M.LogErrorF("WebUtils", "{0} did not return a valid texture", url);
					yield break;
				}
			}
			else
			{
				M.LogErrorF("WebUtils", "{0} returned error: {1}", url, request.error);
				yield break;
			}
		}

		/// <summary>
		/// Pings the given target (a public DNS server by default) to check if there's a valid connection.
		/// </summary>
		public static void CheckConnection(Action<bool> callback, string pingTarget = "8.8.8.8", float timeout = 2f)
		{
			CoroutineExecutor.Instance.StartRoutine(PingGoogleEnumerator(callback, pingTarget, timeout));
		}

		public static IEnumerator PingGoogleEnumerator(Action<bool> callback, string pingTarget, float timeout)
		{
			// Skips the ping when the device reports no network and answers false at once.
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				Ping ping = new Ping(pingTarget);
				float waited = 0;
				float checkInterval = 0.1f;

				// Waited counts polling intervals rather than measured time, so the default 2 s
				// timeout allows about 20 checks of 0.1 s each.
				while (waited < timeout && !ping.isDone)
				{
					waited += checkInterval;
					yield return new WaitForSeconds(checkInterval);
				}

				// A negative ping time counts as failure even if the ping finished.
				if (ping.isDone && ping.time >= 0)
				{
					callback(true);
				}
				else
				{
					callback(false);
				}
			}
			else
			{
				callback(false);
			}
		}
	}

}
