/*
 * Holds the data for one item-collection screen, parsed from server JSON: asset names and versions
 * for the background and three effects, an optional BGM setting, a voice path, and the list of
 * CollectionItemData entries. json2Data must run first, because the other methods read m_items and
 * the asset fields it fills. Loaders then turn the bare asset names into "uip_"-prefixed paths and
 * hand loaded textures back through SetImageTexture. Screens read progress through
 * GetOpenItemCount and GetNewItemData, and Release makes each item free its own textures.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//--------------------------------
// アイテム図鑑データ
//--------------------------------
public class CollectionData : AbstractData
{

	public string bgAsset;
	/// <summary>
	/// Each asset version defaults to 1 when its key is missing from the JSON.
	/// </summary>
	public int bgAssetVer;

	public string effGetItemAsset;
	public int effGetItemAssetVer;

	public string effCompleteAsset;
	public int effCompleteAssetVer;

	public string effCompleteLoopAsset;
	public int effCompleteLoopAssetVer;

	// ボイスパス
	public string voicePath;

	// BGM
	public SoundManager.BgmParam BGMParam
	{
		get
		{
			// This is null unless json2Data found a bgmId key, so callers must check it before
			// use.
			return m_bgmParam;
		}
	}

	private SoundManager.BgmParam m_bgmParam;
	/// <summary>
	/// Only json2Data fills this list, in JSON order, and that order gives the index
	/// SetImageTexture expects.
	/// </summary>
	private List<CollectionItemData> m_items;

	public List<CollectionItemData> GetItems()
	{
		return m_items;
	}

	//--------------------------------
	// json2Data
	//--------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		if( null == jsonObject )
		{
			return;
		}

		bgAsset = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString( KEY_BG_ASSET_NAME, string.Empty ), false );
		bgAssetVer = jsonObject.GetInt( KEY_BG_ASSET_VER, 1 );

		// The base helper parses each element of the "list" array into a CollectionItemData.
		m_items = this.getJsonListField<CollectionItemData>( jsonObject, KEY_ITEM_DATA_LIST );

		effGetItemAsset = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString( KEY_EFFECT_GET_ITEM_NAME, string.Empty ), false );
		effGetItemAssetVer = jsonObject.GetInt( KEY_EFFECT_GET_ITEM_VER, 1 );

		effCompleteAsset = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString( KEY_EFFECT_COMPLETE_NAME, string.Empty ), false );
		effCompleteAssetVer = jsonObject.GetInt( KEY_EFFECT_COMPLETE_VER, 1 );

		effCompleteLoopAsset = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString( KEY_EFFECT_COMPLETE_LOOP_NAME, string.Empty ), false );
		effCompleteLoopAssetVer = jsonObject.GetInt( KEY_EFFECT_COMPLETE_LOOP_VER, 1 );

		// The BGM block is optional, and without bgmId m_bgmParam is not created. With it, bgmId
		// falls back to -1. The intro id (fallback -1) and length (fallback 0 seconds) are read
		// only when the nested bgmIntr object is present.
		if( jsonObject.HasField( KEY_BGM ) )
		{
			m_bgmParam = new SoundManager.BgmParam();
			m_bgmParam.bgmId = jsonObject.GetInt( KEY_BGM, -1 );
			if( jsonObject.HasField( KEY_BGM_INTRO ) )
			{
				JSONObject intro = jsonObject.GetField( KEY_BGM_INTRO );
				m_bgmParam.introBgmId = intro.GetInt( KEY_BGM_INTRO_ID, -1 );
				m_bgmParam.introSecLength = intro.GetFloat( KEY_BGM_INTRO_LENGTH, 0.0f );
			}
		}

		voicePath = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString( KEY_VOICE, string.Empty ), false );
	}

	//--------------------------------
	// validateData
	//--------------------------------
	public override bool validateData()
	{
		// アイテムのカウントが0だったら不正とする
		if( m_items.Count <= 0 )
		{
			// An empty collection is rejected before any item is checked.
			return false;
		}
		// データの要素が正常かのチェック
		int count = m_items.Count;
		for( int i = 0; i < count; i++ )
		{
			CollectionItemData itemData = m_items[ i ];
			// The first item that fails its own check makes the whole collection invalid.
			if( !itemData.validateData() )
			{
				return false;
			}
		}
		return true;
	}

	//--------------------------------
	// Member Keys
	//--------------------------------
	static readonly string KEY_BG_ASSET_NAME				= "uiAstName";
	static readonly string KEY_BG_ASSET_VER					= "uiAstVer";

	static readonly string KEY_EFFECT_GET_ITEM_NAME			= "getItemAstName";
	static readonly string KEY_EFFECT_GET_ITEM_VER			= "getItemAstVer";

	static readonly string KEY_EFFECT_COMPLETE_NAME			= "compNowAstName";
	static readonly string KEY_EFFECT_COMPLETE_VER			= "compNowAstVer";

	static readonly string KEY_EFFECT_COMPLETE_LOOP_NAME	= "compLoopAstName";
	static readonly string KEY_EFFECT_COMPLETE_LOOP_VER		= "compLoopAstVer";

	static readonly string KEY_BGM = "bgmId";
	static readonly string KEY_BGM_INTRO = "bgmIntr";
	static readonly string KEY_BGM_INTRO_ID = "id";
	static readonly string KEY_BGM_INTRO_LENGTH = "lngth";

	static readonly string KEY_VOICE				= "voice";
	static readonly string KEY_ITEM_DATA_LIST		= "list";

	public string GetBGAssetPath()
	{
		// Asset names are stored without a prefix, and "uip_" is added here, so a bgAsset of "abc"
		// gives "uip_abc". The three effect getters below follow the same pattern.
		return "uip_" + bgAsset;
	}
	public string GetEffGetItemPath()
	{
		return "uip_" + effGetItemAsset;
	}

	public string GetEffCompletePath()
	{
		return "uip_" + effCompleteAsset;
	}

	public string GetEffCompleteLoopPath()
	{
		return "uip_" + effCompleteLoopAsset;
	}

	// ロード完了した画像をデータに保存する
	public void SetImageTexture( int index, Texture2D _texture )
	{
		// A null texture, or an index outside 0 to Count-1, is ignored and the item keeps its
		// current texture.
		if( null == _texture )
		{
			return;
		}
		if( index < 0 || index >= m_items.Count )
		{
			return;
		}
		m_items[ index ].imageTexture = _texture;
	}

	public int GetOpenItemCount()
	{
		// A null or empty list counts as zero opened items.
		if( null == m_items || 0 == m_items.Count )
		{
			return 0;
		}
		int openCount = 0;
		int count = m_items.Count;
		for( int i = 0; i < count; i++ )
		{
			CollectionItemData itemData = m_items[ i ];
			// Both NEW and GET count as opened, so items with states 1, 2 and 0 give 2.
			if( (int)CollectionItemData.STATE.GET == itemData.state ||
			    (int)CollectionItemData.STATE.NEW == itemData.state )
			{
				openCount++;
			}
		}
		return openCount;
	}
	// 解放したてのアイテムのデータを返す
	public CollectionItemData GetNewItemData()
	{
		CollectionItemData ret = null;
		if( null == m_items )
		{
			return null;
		}
		int count = m_items.Count;
		for( int i = 0; i < count; i++ )
		{
			CollectionItemData itemData = m_items[ i ];
			// Only the first NEW item in list order is returned, and the result is null when there
			// is none.
			if( (int)CollectionItemData.STATE.NEW == itemData.state )
			{
				ret = itemData;
				break;
			}
		}
		return ret;
	}

	// アイテム画像等を解放する
	public void Release()
	{
		if( null != m_items && m_items.Count > 0 )
		{
			for( int i = 0; i < m_items.Count; i++ )
			{
				// Each item destroys its own textures, while the list and its text data stay
				// readable.
				m_items[ i ].Release();
			}
		}
	}
}
