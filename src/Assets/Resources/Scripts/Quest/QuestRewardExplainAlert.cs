/*
 * Shows the reward notice text with each @@ turned into a line break and the ends trimmed, and
 * records the text object's y scale at that moment for GetTextScaleY.
 */
using UnityEngine;

public class QuestRewardExplainAlert : MonoBehaviour
{
	[SerializeField]
	public SysFontText textRewardAlert = null;			//報酬数テキスト情報
			
	float textScaleY;									//テキストの高さぶん

	public float GetTextScaleY() { return textScaleY; }

	// Use this for initialization
	void Start ()
	{		
	}

	public void Open(string rewardAlert)
	{
		textRewardAlert.Text = rewardAlert.Replace("@@", "\n").Trim();
		textScaleY = textRewardAlert.transform.localScale.y;
	}
}
