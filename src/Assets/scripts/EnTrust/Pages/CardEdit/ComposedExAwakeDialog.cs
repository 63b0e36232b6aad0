/*
 * Shows a dialog listing the skills gained through composition and sizes its window to fit them.
 * SetIsExAwake and SetComposedExAwakes only store state, which SetDialogInfo then reads, so both
 * must be called before SetDialogInfo for the list to appear. SetDialogInfo fills the header and
 * body text and creates one ExAwakeItem prefab per skill under m_exAwakeRoot. It adds up a window
 * height, then places the title at the top and the OK button at the bottom of that height.
 * Pressing OK shrinks the window with iTween and destroys the dialog object when the tween
 * completes.
 */
using UnityEngine;

/// <summary>
/// 合成で付いた強化わざ・得意技を表示するダイアログ
/// </summary>
public class ComposedExAwakeDialog : DialogBase
{
	/// <summary>
	/// Layout sizes in the window's local units; SetDialogInfo adds them into the window height and
	/// uses them as vertical gaps between the title, items, text and button.
	/// </summary>
	private const float EXAWAKE_HEIGHT = 300f;
	private const float EXAWAKE_ITEM_HEIGHT = 80f;
	private const float MERGIN_EXAWAKE_TITLE_AND_ITEM = 50f;
	private const float MERGIN_EXAWAKE_ITEM_AND_TEXT = 10f;

	private const float MERGIN_EX_AND_AWAKE = 90f;
	private const float AWAKE_HEIGHT = 120f;

	private const float MERGIN_TEXT_EX_AND_AWAKE = 130f;

	private const float MERGIN_BOTTOMTEXT_AND_BUTTON = 30f;
	private const float OFFSET_AWAKE = 50f;

	/// <summary>
	/// 肯定ボタン用オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_buttonOK;
	/// <summary>
	/// 得意技文言用オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_awakeTitleObj;
	/// <summary>
	/// 得意技文言用
	/// </summary>
	[SerializeField]
	private SysFontText m_awakeTitleText;
	/// <summary>
	/// 得意技文言用オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_awakeTextObj;
	/// <summary>
	/// 得意技文言用
	/// </summary>
	[SerializeField]
	private SysFontText m_awakeText;
	/// <summary>
	/// 強化わざ文言用オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_exAwakeTitleObj;
	/// <summary>
	/// 強化わざ文言用
	/// </summary>
	[SerializeField]
	private SysFontText m_exAwakeTitleText;
	/// <summary>
	/// 強化わざ文言用オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_exAwakeTextObj;
	/// <summary>
	/// 強化わざ文言用
	/// </summary>
	[SerializeField]
	private SysFontText m_exAwakeText;
	/// <summary>
	/// 強化わざ表示オブジェクト用親
	/// </summary>
	[SerializeField]
	private GameObject m_exAwakeRoot;
	/// <summary>
	/// ウインドウ
	/// </summary>
	[SerializeField]
	private exSpriteBorder m_windowSprite;
	/// <summary>
	/// 出す得意技
	/// </summary>
	private SkillData[] m_composedExAwakes;
	/// <summary>
	/// 出すのが強化わざか得意技か
	/// </summary>
	private bool m_isExAwake;

	private void Awake()
	{
		Initialize ();
	}
	
	/// <summary>
	/// ダイアログ情報をセットする
	/// </summary>
	/// <param name='dialogInfo'>
	/// ダイアログ情報
	/// </param>
	public override void SetDialogInfo(DialogInfo dialogInfo)
	{
		m_awakeTitleText.Text = dialogInfo.Header;
		m_awakeText.Text = dialogInfo.Text;
		m_exAwakeTitleText.Text = string.Empty;
		m_exAwakeText.Text = string.Empty;

		float height = 0f;
		float height2 = 0f;
		float mergin = 0f;
		// With both header and body present, 120 is reserved for that block and the skill list is
		// pushed up by 50.
		if( !string.IsNullOrEmpty(m_awakeTitleText.Text)
			&& !string.IsNullOrEmpty(m_awakeText.Text))
		{
			mergin = 50f;
			height += AWAKE_HEIGHT;
		}

		if( m_isExAwake)
		{
			m_exAwakeText.Text = GameString.GetString("CARD_EX_AWAKE_DIALOG_DESCRIPTION");
			m_exAwakeTitleText.Text = GameString.GetString("CARD_EXAWAKE_DIALOG_TITLE");
			if( m_composedExAwakes != null
				&& m_composedExAwakes.Length > 0)
			{
				// Raises the list so it grows upward as items are added; for example, 2 skills
				// with both texts give 40*1 + 50 + 50 = 140.
				float offset = 40f * (m_composedExAwakes.Length - 1) + MERGIN_EXAWAKE_TITLE_AND_ITEM + mergin;
				m_exAwakeRoot.transform.localPosition = new Vector3(0, offset, -1f);
				for(int i=0;i<m_composedExAwakes.Length;++i)
				{
					GameObject itemObj = Instantiate( Resources.Load("Prefabs/Card/ExAwakeItem"))as GameObject;
					
					// 配置
					float ofsPos = -EXAWAKE_ITEM_HEIGHT * i;
					// Each item sits 80 below the previous one under the root, so the item at
					// index 2 is at y = -160.
					itemObj.transform.parent = m_exAwakeRoot.transform;
					itemObj.transform.localPosition = new Vector3(0, ofsPos, -5f);
					itemObj.transform.localScale = Vector3.one;
					
					// 得意技リストアイテムの初期化
					CardExAwakeItem item = itemObj.GetComponent<CardExAwakeItem>();
					item.ActivateCostUI(false);
					item.ActivateButtonUI(false);
					item.SetItem(m_composedExAwakes[i], true);
				}
				// Places the description text 10 below the last item, measured from the root: 2
				// skills put it 170 under the root.
				float awakeMergin = EXAWAKE_ITEM_HEIGHT * m_composedExAwakes.Length + MERGIN_EXAWAKE_ITEM_AND_TEXT;
				m_exAwakeTextObj.transform.localPosition = m_exAwakeRoot.transform.localPosition;
				m_exAwakeTextObj.transform.localPosition -= new Vector3(0, awakeMergin, 0);
				height2 += 64f * m_composedExAwakes.Length + EXAWAKE_HEIGHT;
			}
		}

		if( !string.IsNullOrEmpty(m_awakeTitleText.Text))
		{
			m_awakeTitleObj.SetActive(true);
			// The header and body are both placed relative to the ex-skill description text, 90
			// and 130 below it.
			m_awakeTitleObj.transform.localPosition = m_exAwakeText.transform.localPosition;
			m_awakeTitleObj.transform.localPosition -= new Vector3(0, MERGIN_EX_AND_AWAKE, 0);
		}

		if( !string.IsNullOrEmpty(m_awakeText.Text))
		{
			m_awakeTextObj.SetActive(true);
			m_awakeTextObj.transform.localPosition = m_exAwakeText.transform.localPosition;
			m_awakeTextObj.transform.localPosition -= new Vector3(0, MERGIN_TEXT_EX_AND_AWAKE, 0);
		}

		height2 += MERGIN_BOTTOMTEXT_AND_BUTTON;
		height += height2;
		// Total height example: both texts and 2 skills give 120 + 64*2 + 300 + 30 = 578; with no
		// skill list it is 120 + 30 = 150.
		m_windowSprite.height = height;
		m_windowSprite.Commit();

		Vector3 pos = m_exAwakeTitleObj.transform.localPosition;
		// The title and OK button are anchored from the window centre: for a height of 578 the
		// title sits at 229 and the button at -239.
		pos.y = height / 2f - 60f;
		m_exAwakeTitleObj.transform.localPosition = pos;

		pos = m_buttonOK.transform.localPosition;
		pos.y = -height / 2f + OFFSET_AWAKE;
		m_buttonOK.transform.localPosition = pos;
	}

	/// <summary>
	/// 出すのが強化わざか得意技かをセットする
	/// </summary>
	/// <param name='isExAwake'>
	/// 出すのが強化わざか
	/// </param>
	public void SetIsExAwake(bool isExAwake)
	{
		m_isExAwake = isExAwake;
	}

	/// <summary>
	/// 出す得意技は
	/// </summary>
	/// <param name='skillData'>
	/// 出す得意技.
	/// </param>
	public void SetComposedExAwakes(SkillData[] skillData)
	{
		m_composedExAwakes = skillData;
	}

	/// <summary>
	/// ＯＫボタンコールバック
	/// </summary>
	private void OnOKButtonPressed( )
	{
		Close();
	}
	
	/// <summary>
	/// ダイアログを閉じる
	/// </summary>
	private void Close()
	{
		// Shrinks the window to zero over CLOSE_TIME; the tween then calls OnCloseComplete on this
		// object, which destroys the whole dialog.
		iTween.ScaleTo (window, iTween.Hash (
			"scale", Vector3.zero,
			"islocal", true,
			"time", CLOSE_TIME,
			"oncomplete", "OnCloseComplete",
			"oncompletetarget", gameObject
			));
	}

	void OnCloseComplete()
	{
		Destroy (this.gameObject);
	}
}
