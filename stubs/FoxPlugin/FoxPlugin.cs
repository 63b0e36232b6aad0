// Stands in for the F.O.X ad-tracking SDK (FoxPlugin), written from the calls that src/ makes. A plain stand-in
// for a device without the tracking service: each call is logged and nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class FoxPlugin
{
	static readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

	public static void sendConversion(string url)
	{
		Debug.Log("FoxPlugin: sendConversion " + url + " (no tracking service)");
	}

	public static void sendStartSession()
	{
		Debug.Log("FoxPlugin: sendStartSession (no tracking service)");
	}

	// a parameter for the next LTV send
	public static void addParameter(string name, string value)
	{
		parameters[name] = value;
	}

	public static void sendLtv(int cvId, string buid)
	{
		Debug.Log("FoxPlugin: sendLtv " + cvId + " " + buid + " " + parameters.Count + " parameters (no tracking service)");
		parameters.Clear();
	}

	public static void sendEvent(string eventName, string action, string label, int value)
	{
		Debug.Log("FoxPlugin: sendEvent " + eventName + " (no tracking service)");
	}

	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku, string itemName, double price, int quantity, string currency)
	{
		Debug.Log("FoxPlugin: sendEventPurchase " + eventName + " " + sku + " (no tracking service)");
	}
}
