// Stand-in for the Facebook SDK's analytics call: it prints the purchase it would log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public static class FB
	{
		public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
		{
			Console.WriteLine("FB.LogPurchase " + logPurchase + " " + currency + " " + string.Join(",", parameters.Select(p => p.Key + "=" + p.Value)));
		}
	}
}
