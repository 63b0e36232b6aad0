using UnityEngine;

/// <summary>
/// Fills one row of the first-card choice with a card's texture, name, hit points, attack and
/// description. When its background button is pressed, it reports its own index to the owner.
/// </summary>
public class ChooseFirstCardList : MonoBehaviour
{
	[SerializeField] private SysFontText text_name = null;
	[SerializeField] private SysFontText text_hp = null;
	[SerializeField] private SysFontText text_atk = null;
	[SerializeField] private exSpriteFont text_description = null;
	[SerializeField] private GameObject obj_card = null;

	public delegate void OnPressedDelegate( int _index );
	private OnPressedDelegate onPressedDelegate = null;

	// カード番号.
	private int index = 0;

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// カードの情報を設定.
	/// </summary>
	/// <param name="_index"></param>
	/// <param name="userCardData"></param>
	/// <param name="texture"></param>
	/// <param name="description"></param>
	/// <param name="handle"></param>
	public void Open( int _index, UserCardData userCardData, Texture2D texture, string description, OnPressedDelegate handle )
	{
		// Kept so the press callback can tell the owner which entry of its card list was chosen.
		index = _index;

		obj_card.renderer.material.mainTexture = texture;
		text_name.Text = userCardData.name;
		text_hp.Text = string.Format( GameString.GetString( "GACHA_HP" ), userCardData.health );
		text_atk.Text = string.Format( GameString.GetString( "GACHA_ATK" ), userCardData.attack );
		text_description.text = description;
		// Commit is called after the text is set so the sprite font rebuilds with it.
		text_description.Commit();

		onPressedDelegate = handle;
	}

	/// <summary>
	/// ボタンが押された.
	/// </summary>
	private void OnPressedBG( EX2D_Button button )
	{
		if( onPressedDelegate != null )
			onPressedDelegate( index );
	}
}
