/*
 * Parses the common layout of these screens. It picks the first child whose name contains ROOT,
 * then runs ParseUIObject, GenerateBackButton and ParseTopInfo in that order, and stops at the
 * first failure. Subclasses extend the two virtual steps and call the base version first.
 */
using UnityEngine;

// 進化フェスターキケン
public class EvolFestivalWindowBase : AbstractAwardWindow
{
	#region ▽ Declaration

	private GameObject m_infoObj;
	private exSpriteFont m_ticketCounter;

	// 各キケン画面のトップ情報表示Displayのルート.
	public GameObject TopInfoObjRoot{ get{ return m_infoObj; } }

	// その他.
	private static readonly string NAME_ROOT					= "ROOT";
	private static readonly string NAME_TOP_INFO				= "UI_TOP_INFO";

	// 進化素材所持数表示.
	public exSpriteFont TicketCounter{ get{ return m_ticketCounter; } }

	// 所持数表示.
	private static readonly string NAME_TOP_INFO_TEXT_COUNT	= "UI_INFO_TEXT_COUNT";

	#endregion ▲ Declaration

	#region ▽ Function

	public override bool Parse()
	{
		// キケン画面の構成は.
		// 親（ルートオブジェクト）
		//  └ 子（共通UI）
		//  └ 子（画面固有）
		//
		// 上記のようになっているので、まずはルートオブジェクトの取得.
		if (transform.childCount < 1)
		{
			return false;
		}

		// 子オブジェクトのうちルートオブジェクトを取得.
		foreach (Transform child in transform)
		{
			if (child.name.Contains(NAME_ROOT))
			{
				m_rootObject = child.gameObject;
				break;
			}
		}

		// ルートオブジェクト以下の各要素の解析.
		if (!ParseUIObject())
		{
			return false;
		}

		// ルートオブジェクトが取得できていないと、TopInfoObjRoot 取得に失敗するため、ここから処理する
		if (!GenerateBackButton())
		{
			return false;
		}

		// トップ情報表示部の解析.
		ParseTopInfo();

		return true;
	}

	protected virtual bool ParseUIObject()
	{
		if (m_rootObject == null)
		{
			return false;
		}

		// If several children contain UI_TOP_INFO, the last one becomes TopInfoObjRoot.
		foreach (Transform child in m_rootObject.transform)
		{
			if (child.name.Contains(NAME_TOP_INFO))
			{
				m_infoObj = child.gameObject;
			}
		}

		return true;
	}

	protected virtual void ParseTopInfo()
	{
		if (TopInfoObjRoot == null)
		{
			return;
		}

		foreach (Transform child in TopInfoObjRoot.transform)
		{
			if (child.name.Contains(NAME_TOP_INFO_TEXT_COUNT))
		    {
				// If several children match, the counter created for the last one is kept.
				m_ticketCounter = GenerateExSpriteFontObj(child.gameObject);
			}
		}
	}

	/// <summary>
	/// 閉じる時に呼ばれる。
	/// </summary>
	public virtual void OnClose()
	{
		return;
	}
	
	#endregion ▲ Function
}
