// Stands in for the WebViewObject plug-in (a native web view laid over the game), written from the calls that
// src/ makes. A plain stand-in for a device without a web view: it keeps the page, cookie, margins and visibility
// that are set and logs them; no page is shown, so no message comes back to the callback.
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public delegate void Callback(string msg);

	Callback callback;
	string url;
	bool visibility;
	int marginLeft, marginTop, marginRight, marginBottom;
	readonly Dictionary<string, string> cookies = new Dictionary<string, string>();

	public void Init(Callback cb, string err, string ld, string ua)
	{
		callback = cb;
	}

	public void SetCookie(string domain, string name, string value)
	{
		cookies[domain + "/" + name] = value;
	}

	public void LoadURL(string url)
	{
		this.url = url;
		Debug.Log("WebViewObject: LoadURL " + url + " (no web view on this device)");
	}

	public void SetVisibility(bool v)
	{
		visibility = v;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		marginLeft = left;
		marginTop = top;
		marginRight = right;
		marginBottom = bottom;
	}

	public void Refresh()
	{
		Debug.Log("WebViewObject: Refresh " + url);
	}
}
