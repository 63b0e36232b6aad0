/*
 * Shows or hides decorative overlays on a card icon according to rarity, main attribute and an
 * optional sub attribute. InitCardIconOption first hides every overlay, then turns on the legend
 * or SS effect that matches the rarity, then places, scales and skins the sub-attribute icon.
 * Positions, scales and names come from virtual getters and hooks, so a subclass can change the
 * layout while the call order stays the same.
 */
using UnityEngine;

[System.Serializable]
public class CardIconOption
{
	// サブ属性に関する情報
	protected const string SUB_ATTR_FRAME_FOR_HIGH_RARITY = "mini_frame";
	/// <summary>
	/// The base sprite names stay private here and are reached through the virtual
	/// GetBaseIconName_* getters, while the icon names below are protected and used directly by
	/// SetSubAttrIcon.
	/// </summary>
	const string SUB_ATTR_F_BASE_NANE = "base_s_fire";
	protected const string SUB_ATTR_F_ICON_NANE = "sub_fire";
	const string SUB_ATTR_W_BASE_NANE = "base_s_water";
	protected const string SUB_ATTR_W_ICON_NANE = "sub_water";
	const string SUB_ATTR_T_BASE_NANE = "base_s_thunder";
	protected const string SUB_ATTR_T_ICON_NANE = "sub_thunder";

	// 演出１：スーパーSSは背が金で光る
	[SerializeField]protected exSprite m_CardIconEfect_SS;
	// 演出２：レジェンドは金６つ星のエフェクトが出る
	[SerializeField]protected exSprite m_CardIconEfect_Legend;
	// 演出３：サブ属性カード
	[SerializeField]protected exSprite m_SubAttrIconObject;

	////ここから↓カードアイコンに関する位置設定///////////////////////////////////////////////////////////
	/// <summary>
	/// 「レジェンド用」アイコンの座標取得
	/// </summary>
	/// <returns>「レジェンド用」アイコンの座標</returns>
	protected virtual Vector3 GetLegendRarityPos(){
		// All three layout positions share z = -3.2; only the normal-rarity position gets a
		// further z shift.
		return new Vector3(-24.725f, 28.49f, -3.2f); // レジェンドのアイコン
	}

	/// <summary>
	/// 「ハイレア用」アイコンの座標取得
	/// </summary>
	/// <returns>「ハイレア用」アイコンの座標</returns>
	protected virtual Vector3 GetHighRarityPos(){
		return new Vector3(-24.462f, 28.61f, -3.2f); // SS ~ SSPのアイコン
	}

	/// <summary>
	/// 「ノーマルレア用」アイコンの座標取得
	/// </summary>
	/// <returns>「ノーマルレア用」アイコンの座標</returns>
	protected virtual Vector3 GetNormalRarityPos(){
		return new Vector3(-24.207f, 28.882f, -3.2f); // それ以外はこっち
	}
	////ここまで↑カードアイコンに関する位置設定///////////////////////////////////////////////////////////

	////ここから↓カードアイコンに関するScale設定///////////////////////////////////////////////////////////
	/// <summary>
	/// 「レジェンド用」アイコン倍率取得
	/// </summary>
	/// <returns>「レジェンド用」アイコン倍率</returns>
	protected virtual Vector3 GetLegendIconScale(){
		return Vector3.one; // レジェンドのアイコン
	}

	/// <summary>
	/// 「ハイレア用」アイコン倍率取得
	/// </summary>
	/// <returns>「ハイレア用」アイコン倍率</returns>
	protected virtual Vector3 GetHighRarityIconScale(){
		// The high-rarity and normal scales are the same 0.9 in x and y, leaving z at 1.
		return new Vector3( 0.9f, 0.9f, 1.0f ); // SS ~ SSPのアイコン
	}

	/// <summary>
	/// 「ノーマルレア用」アイコン倍率取得
	/// </summary>
	/// <returns>「ノーマルレア用」アイコン倍率</returns>
	protected virtual Vector3 GetNormalIconScale(){
		return new Vector3( 0.9f, 0.9f, 1.0f ); // それ以外はこっち
	}
	////ここまで↑カードアイコンに関するScale設定///////////////////////////////////////////////////////////

	////ここから↓属性別のサブ属性アイコン///////////////////////////////////////////////////////////
	protected virtual string GetBaseIconName_F(){
		return SUB_ATTR_F_BASE_NANE;
	}
	protected virtual string GetBaseIconName_W(){
		return SUB_ATTR_W_BASE_NANE;
	}
	protected virtual string GetBaseIconName_T(){
		return SUB_ATTR_T_BASE_NANE;
	}
	////ここまで↑属性別のサブ属性アイコン///////////////////////////////////////////////////////////


	/// <summary>
	/// テンプレートメソッド⇒引数の情報を元に、カードアイコン周りの情報を設定する。
	/// 演出ある場合は採用して、無い場合は代替。
	/// </summary>
	/// <param name="rarity">Rarity.</param>
	/// <param name="mainAttr">Main attr.</param>
	/// <param name="subAttr">Sub attr.</param>
	public void InitCardIconOption(int rarity, int mainAttr, int? subAttr=null){

		// 余計に出ないようにまずは初期化
		SetForceDeactiveAllObjects();


		// フェイスアイコン変更に絡むやつはここ
		if (rarity != 0) SetFaceIconEffect(rarity);

		// サブ属性に絡むやつはここ
		if( subAttr != null ){
			// The cast is valid because subAttr was just checked for null; a value of -1 is still
			// rejected inside SetSubAttrIcon.
			SetSubAttrIcon(rarity, mainAttr, (int) subAttr);	
		}
	}

	/// <summary>
	/// フェイスアイコンに何か有ればここで設定
	/// </summary>
	/// <param name="rarity">Rarity.</param>
	protected void SetFaceIconEffect(int rarity)
	{
		// If either effect reference is unassigned, neither effect is toggled, so both stay hidden
		// from the reset in InitCardIconOption.
		if( m_CardIconEfect_Legend == null || m_CardIconEfect_SS == null )
		{
			return;
		}

		// Rarity values other than L, SS and SS_PLUS fall to default and hide both effects.
		switch((Consts.RARITY)rarity)
		{
		case Consts.RARITY.L:{
			m_CardIconEfect_Legend.gameObject.SetActive( true );
			m_CardIconEfect_SS.gameObject.SetActive( false );
			break;
		}
		case Consts.RARITY.SS:
		case Consts.RARITY.SS_PLUS:{
			m_CardIconEfect_Legend.gameObject.SetActive( false );
			m_CardIconEfect_SS.gameObject.SetActive( true );
			break;
		}
		default:{
			m_CardIconEfect_SS.gameObject.SetActive( false );
			m_CardIconEfect_Legend.gameObject.SetActive( false );
			break;
		}
		}
	}

	protected virtual void SetSubAttrIcon(int rarity, int mainAttr, int subAttr){
		// -1 in either attribute means there is nothing to show, so the icon stays hidden.
		if( subAttr == -1 || mainAttr == -1 ){
			return;
		}
		if(m_SubAttrIconObject == null){
			return;
		}

		// レア度に合わせた座標に配置
		this.m_SubAttrIconObject.gameObject.SetActive(false);

		// 演出 for レジェンド
		if(rarity > (int)Consts.RARITY.SS_PLUS){
			// This branch is chosen by numeric order, so every rarity value above SS_PLUS gets the
			// legend layout, not only L.
			m_SubAttrIconObject.transform.localPosition = GetLegendRarityPos();
			m_SubAttrIconObject.transform.localScale = GetLegendIconScale();
		}
		// 演出 for SS&SSP
		else if(rarity == (int)Consts.RARITY.SS || rarity == (int)Consts.RARITY.SS_PLUS) {
			m_SubAttrIconObject.transform.localPosition = GetHighRarityPos();
			m_SubAttrIconObject.transform.localScale = GetHighRarityIconScale();
		}
		else
		{
			//演出 それ以外
			m_SubAttrIconObject.transform.localPosition = SetSubAttrIconPosInNormalRarity(SetZ_indexFront(GetNormalRarityPos()));
			m_SubAttrIconObject.transform.localScale = GetNormalIconScale();
		}

		// 属性アイコンを割り当て
		switch( subAttr )
		{
			// Each known attribute swaps the sprite by name and then shows the icon; default keeps
			// the icon hidden.
			case (int)Consts.ATTRIBUTE.FIRE:
				Utils.ReplaceSpriteByName(m_SubAttrIconObject,SUB_ATTR_F_ICON_NANE , true , true);
				this.m_SubAttrIconObject.gameObject.SetActive(true);
				break;
			case (int)Consts.ATTRIBUTE.WATER:
				Utils.ReplaceSpriteByName(m_SubAttrIconObject,SUB_ATTR_W_ICON_NANE, true , true);
				this.m_SubAttrIconObject.gameObject.SetActive(true);
				break;
			case (int)Consts.ATTRIBUTE.THUNDER:
				Utils.ReplaceSpriteByName(m_SubAttrIconObject,SUB_ATTR_T_ICON_NANE , true , true);
				this.m_SubAttrIconObject.gameObject.SetActive(true);
				break;
			default:
				this.m_SubAttrIconObject.gameObject.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Each field is null-checked, so this works on a prefab where only some overlays are assigned.
	/// </summary>
	public void SetForceDeactiveAllObjects(){
		if(m_SubAttrIconObject != null) m_SubAttrIconObject.gameObject.SetActive(false);
		if(m_CardIconEfect_SS != null) m_CardIconEfect_SS.gameObject.SetActive(false);
		if(m_CardIconEfect_Legend != null) m_CardIconEfect_Legend.gameObject.SetActive(false);
	}

	//***************************************************************
	//***************************************************************
	// UTIL
	//***************************************************************
	//***************************************************************
	protected Vector3 SetZ_indexFront(Vector3 vec){
		// Shifts z by -0.1, for example from -3.2 to -3.3; the vector is a copy, so the caller's
		// value is not changed.
		vec.z = vec.z - 0.1f;
		return vec;
	}

	/// <summary>
	/// Extension hook that returns the input unchanged; a subclass can override it to adjust only
	/// the normal-rarity position.
	/// </summary>
	protected virtual Vector3 SetSubAttrIconPosInNormalRarity(Vector3 vec){
		return vec;
	}
}
