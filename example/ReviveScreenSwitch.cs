using UnityEngine;

/// <summary>
/// Plays the part of the UI animator controller's clips, which this host does not have: the revive
/// node is active only while the UI shows the revive screen, so ReviveController's OnEnable and
/// OnDisable run each time that screen comes and goes.
/// </summary>
public class ReviveScreenSwitch : MonoBehaviour
{
	public Animator uiAnimator;
	public GameObject reviveNode;

	void Update()
	{
		bool show = uiAnimator.GetInteger("State") == 3;
		if (reviveNode.activeSelf != show)
		{
			reviveNode.SetActive(show);
		}
	}
}
