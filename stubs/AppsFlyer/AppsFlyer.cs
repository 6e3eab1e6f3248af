// Stand-in for the AppsFlyer SDK's analytics call: it prints the event it would send.
using System;
using System.Collections.Generic;
using System.Linq;

public static class AFInAppEvents
{
	public const string CURRENCY = "af_currency";
	public const string REVENUE = "af_revenue";
	public const string QUANTITY = "af_quantity";
	public const string PURCHASE = "af_purchase";
}

public static class AppsFlyer
{
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Console.WriteLine("AppsFlyer " + eventName + " " + string.Join(",", eventValues.Select(p => p.Key + "=" + p.Value)));
	}
}
