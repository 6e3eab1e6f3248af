// Stand-in for TextMeshPro's UI text component: it keeps the text it is given.
using UnityEngine;

namespace TMPro
{
	public class TextMeshProUGUI : Behaviour
	{
		public string text = string.Empty;
	}
}
