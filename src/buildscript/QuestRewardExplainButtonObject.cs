/*
 * Sets up one button: it puts the title on the label, attaches the button to the given parent at a
 * local position and stores its id on the button component. Longer titles get a smaller font size.
 * ChangeButtonScaleX narrows the sprite and its touch collider together.
 */
using UnityEngine;

public class QuestRewardExplainButtonObject : MonoBehaviour
{
	[SerializeField]
	private SysFontText buttonText;

	public const float TEXT_RESIZE_SATART_LENGTH = 6.0f;	//この文字数から1行分計算する
	public const float TEXT_RESIZE_SIZE = 2.0f;				//この文字数ごとに文字を小さくする
	public const float TEXT_RESIZE_SATART_LENGTH_2 = 9.0f;	//この文字数から２分計算する
	public const float TEXT_RESIZE_SIZE_2 = 1.0f;				//この文字数ごとに文字を小さくする

	public void Open( Transform _parent, Vector3 localPos ,int buttonId,string title  )
	{
		buttonText.Text = title;

		transform.parent = _parent;
		transform.localPosition = localPos;
		GetComponent<EX2D_Button>().ButtonID = buttonId;
		// The font shrinks by 2 for each character from the sixth on, offset by 1 per character
		// from the ninth on. For example, a title of 10 characters gives (10-5)*2 = 10, less
		// (10-8) = 2, so the size drops by 8. A title of 6 drops by 2, and one of 5 or fewer is
		// unchanged.
		float titleCount = title.Length;
		float startLineStrCount = 0;	//何文字目から改行するか
		float resizeStrCount = 0;		//何文字減らしていくか
		float lineCount = 0;			//何文字改行後に減らすか
		if(titleCount >= TEXT_RESIZE_SATART_LENGTH)
		{
			startLineStrCount = TEXT_RESIZE_SATART_LENGTH;
			resizeStrCount = TEXT_RESIZE_SIZE;
			if(titleCount >= TEXT_RESIZE_SATART_LENGTH_2)
			{
				lineCount = titleCount-(TEXT_RESIZE_SATART_LENGTH_2-1);
			}
			float resizeCount = (titleCount-(startLineStrCount-1))*resizeStrCount;
			buttonText.FontSize -= (int)Mathf.Ceil(resizeCount-lineCount);
		}
		buttonText.UpdateText();
	}

	public void ChangeButtonScaleX( float scaleX )
	{
		var sp = GetComponent<exSprite>();

		if ( null != sp )
		{
			sp.scale = new Vector2 ( scaleX, 1.0f );
		}

		// The collider's x size is multiplied, not set, so repeated calls compound.
		var collider = GetComponent<BoxCollider>();
		
		if ( null != collider )
		{
			var size = collider.size;
			size.x *= scaleX;
			collider.size = size;
		}
	}
}
