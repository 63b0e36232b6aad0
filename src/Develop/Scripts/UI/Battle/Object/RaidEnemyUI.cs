/*
 * Drives the overhead display for one raid enemy. It shows an element icon, an HP bar, an inverted
 * stun bar, a 0–99 countdown drawn with digit sprites, and a row of state-buff icons. Awake hides
 * the digit and stun-text sprites and fills the stun bar. Callers then push values through the
 * setters, which rescale or swap exSprite frames and call Commit so the change is drawn. Element
 * changes and buff icons are animated through coroutines and iTween, so their visuals land after a
 * delay. ChangeRaidEnemyPartsUI sets a parts flag that later changes HP bar scaling and where
 * Update places the buff row.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidEnemyUI : MonoBehaviour
{
	/// <summary>
	/// Exposes the buff anchor; Update moves the state-buff row depending on whether anything is
	/// parented under it.
	/// </summary>
	public Transform GetBuffRoot()
	{
		return m_buffRoot;
	}

	/// <summary>
	/// Turns off both the sprite component and its MeshRenderer for each digit and for the stun
	/// text, so nothing shows until SetTimer or SetStunMode turns them on; the stun bar starts at
	/// full width.
	/// </summary>
	void Awake()
	{
		digitSprite.enabled = false;
		doubleDigit1Sprite.enabled = false;
		doubleDigit10Sprite.enabled = false;
		digitSprite.GetComponent<MeshRenderer>().enabled = false;
		doubleDigit1Sprite.GetComponent<MeshRenderer>().enabled = false;
		doubleDigit10Sprite.GetComponent<MeshRenderer>().enabled = false;

		m_stunText.enabled = false;
		m_stunText.GetComponent<MeshRenderer>().enabled = false;

		stunGauge.scale = new Vector2(1f, 1f);
		stunGauge.Commit();
	}

	void Update()
	{
		// Runs every frame: the state-buff row sits further right when the buff anchor has
		// children. For a parts UI with children, x = 26 + (-38) = -12; without children, x = -8 +
		// (-38) = -46.
		if (m_buffRoot != null && m_stateBuffRoot != null)
		{
			float offset = !m_isParts ? 0f : PARTS_BUFF_OFFSET_X;

			if (m_buffRoot.childCount > 0)
			{
				m_stateBuffRoot.localPosition = new Vector3(26f + offset, 16f, -15f);
			}
			else
			{
				m_stateBuffRoot.localPosition = new Vector3(-8f + offset, 16f, -15f);
			}
		}
	}

	/// <summary>
	/// Stores the range used by UpdateStunValue and resets the bar to full width whatever stunValue
	/// is.
	/// </summary>
	public void InitStunValue(int stunValue, int maxStunValue)
	{
		m_stunValue = stunValue;
		m_maxStunValue = maxStunValue;

		stunGauge.scale = new Vector2(1f, 1f);
		stunGauge.Commit();
	}

	/// <summary>
	/// Hides all five element sprites first so only one stays visible; a value outside 0 to 4
	/// leaves every one hidden.
	/// </summary>
	public void SetAttr(int attr)
	{
		attrFSprite.gameObject.SetActive(false);
		attrWSprite.gameObject.SetActive(false);
		attrTSprite.gameObject.SetActive(false);
		attrDSprite.gameObject.SetActive(false);
		attrLSprite.gameObject.SetActive(false);
		switch (attr)
		{
			case 0:
				attrFSprite.gameObject.SetActive(true);
				break;
			case 1:
				attrWSprite.gameObject.SetActive(true);
				break;
			case 2:
				attrTSprite.gameObject.SetActive(true);
				break;
			case 3:
				attrDSprite.gameObject.SetActive(true);
				break;
			case 4:
				attrLSprite.gameObject.SetActive(true);
				break;
		}
	}

	public void ChangeAttr(int attr, float _time)
	{
		StartCoroutine(ShowChangeAttrEffect(attr, _time));
	}

	/// <summary>
	/// After the optional delay, spawns the change effect on the QuizUI layer and fades every
	/// element sprite toward transparent over 1.2 seconds. After 1 second it switches to the new
	/// element. The tweens are stopped before the new sprite fades back in, so the unfinished
	/// fade-outs do not run against the fade-in.
	/// </summary>
	System.Collections.IEnumerator ShowChangeAttrEffect(int attr, float _time)
	{
		if (_time > 0f)
		{
			yield return new WaitForSeconds(_time);
		}

		GameObject effect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_element_change"));
		effect.transform.parent = transform;
		effect.layer = LayerMask.NameToLayer("QuizUI");
		Utils.InitTransform(effect.transform);
		effect.transform.localPosition = new Vector3(-45f, 16f, -11f);

		iTween.ColorTo(attrFSprite.gameObject, iTween.Hash("a", 0, "time", 1.2f));
		iTween.ColorTo(attrWSprite.gameObject, iTween.Hash("a", 0, "time", 1.2f));
		iTween.ColorTo(attrTSprite.gameObject, iTween.Hash("a", 0, "time", 1.2f));
		iTween.ColorTo(attrDSprite.gameObject, iTween.Hash("a", 0, "time", 1.2f));
		iTween.ColorTo(attrLSprite.gameObject, iTween.Hash("a", 0, "time", 1.2f));

		yield return new WaitForSeconds(1f);

		SetAttr(attr);
		iTween.Stop(attrFSprite.gameObject);
		iTween.Stop(attrWSprite.gameObject);
		iTween.Stop(attrTSprite.gameObject);
		iTween.Stop(attrDSprite.gameObject);
		iTween.Stop(attrLSprite.gameObject);

		// Falls back to the F sprite when the value matches none of the cases below.
		GameObject newAttrGO = attrFSprite.gameObject;

		switch (attr)
		{
			case ((int)Consts.ELEMENT.FIRE): newAttrGO = attrFSprite.gameObject; break;
			case ((int)Consts.ELEMENT.THUNDER): newAttrGO = attrTSprite.gameObject; break;
			case ((int)Consts.ELEMENT.WATER): newAttrGO = attrWSprite.gameObject; break;
			case ((int)Consts.ELEMENT.DARK): newAttrGO = attrDSprite.gameObject; break;
			case ((int)Consts.ELEMENT.LIGHT): newAttrGO = attrLSprite.gameObject; break;
		}
		iTween.ColorTo(newAttrGO, iTween.Hash("a", 1, "time", 0.5f));

		// The whole element group starts at 5x scale and bounces back to 1x over 0.7 seconds.
		m_attr.transform.localScale = new Vector3(5f, 5f, 1f);
		iTween.ScaleTo(m_attr, iTween.Hash("x", 1, "y", 1, "time", 0.7f, "easetype", iTween.EaseType.easeOutBounce));
	}

	/// <summary>
	/// Clamps to 0..99 because only two digit sprites exist; for example 125 shows 99 and -3 shows
	/// 0.
	/// </summary>
	public void SetTimer(int time)
	{
		if (time > 99)
		{
			time = 99;
		}
		else if (time < 0)
		{
			time = 0;
		}

		// 時間描画
		if (time >= 10)
		{
			digitSprite.enabled = false;

			doubleDigit1Sprite.enabled = true;
			doubleDigit10Sprite.enabled = true;

			digitSprite.GetComponent<MeshRenderer>().enabled = false;
			doubleDigit1Sprite.GetComponent<MeshRenderer>().enabled = true;
			doubleDigit10Sprite.GetComponent<MeshRenderer>().enabled = true;

			// Two digits: 47 picks frame gd_font_4 for the tens sprite and gd_font_7 for the ones
			// sprite, both looked up in the ones sprite's atlas.
			exAtlas atlas = doubleDigit1Sprite.atlas;
			int spriteIndex = atlas.GetIndexByName("gd_font_" + (time / 10));
			doubleDigit10Sprite.SetSprite(atlas, spriteIndex, false);
			doubleDigit10Sprite.Commit();
			spriteIndex = atlas.GetIndexByName("gd_font_" + (time % 10));
			doubleDigit1Sprite.SetSprite(atlas, spriteIndex, false);
			doubleDigit1Sprite.Commit();
		}
		else
		{
			digitSprite.enabled = true;
			doubleDigit1Sprite.enabled = false;
			doubleDigit10Sprite.enabled = false;

			digitSprite.GetComponent<MeshRenderer>().enabled = true;
			doubleDigit1Sprite.GetComponent<MeshRenderer>().enabled = false;
			doubleDigit10Sprite.GetComponent<MeshRenderer>().enabled = false;

			// A single digit uses one sprite, so 7 picks gd_font_7.
			exAtlas atlas = digitSprite.atlas;
			int spriteIndex = atlas.GetIndexByName("gd_font_" + time);
			digitSprite.SetSprite(atlas, spriteIndex, false);
			digitSprite.Commit();
		}
	}



	/// <summary>
	/// Width follows the ratio directly. For a parts UI it is multiplied by 0.54 to fit the shorter
	/// backing, so a ratio of 0.5 gives 0.27.
	/// </summary>
	public void SetHpGauge(float hpRatio)
	{
		// ※パーツHPゲージは、下地のサイズが違うので補正をかける
		float scaleOffset = 1f;
		if (m_isParts) scaleOffset = PARTS_UI_GAUGE_SCALE;

		hpGauge.scale = new Vector2(hpRatio * scaleOffset, 1f);
		hpGauge.Commit();
	}



	/// <summary>
	/// Returns early when the value is unchanged. The bar shows the gap to the maximum: 250 of 1000
	/// gives a rate of 0.25 and a width of 0.75, so the bar empties as stun builds.
	/// </summary>
	public void UpdateStunValue(int stunValue)
	{
		// 値が同じ場合は何もしない
		if (m_stunValue == stunValue) return;

		m_stunValue = stunValue;

		// スタンゲージ切り出し(0.0-1.0)
		float rate = (float)m_stunValue / (float)m_maxStunValue;
		
		// 0.0-1.0のレートチェック
		if (rate < 0f) rate = 0f;
		else if (rate > 1f) rate = 1f;
		
		// スタンゲージ量は逆に
		stunGauge.scale = new Vector2(1f - rate, 1f);
		stunGauge.Commit();
	}

	/// <summary>
	/// Unlike UpdateStunValue, this neither clamps the ratio nor updates m_stunValue.
	/// </summary>
	public void SetStunGauge(float stunRatio)
	{
		// スタンゲージ量は逆に
		stunGauge.scale = new Vector2(1f - stunRatio, 1f);
		stunGauge.Commit();
	}

	/// <summary>
	/// Swaps the HP bar frame between the red and normal sprites from the same atlas without
	/// changing its width.
	/// </summary>
	public void SetAngryMode(bool isAngry)
	{
		if (isAngry)
		{
			exAtlas atlas = hpGauge.atlas;
			int spriteIndex = atlas.GetIndexByName("enemy_hpgauge_r");
			hpGauge.SetSprite(atlas, spriteIndex, false);
			hpGauge.Commit();
		}
		else
		{
			exAtlas atlas = hpGauge.atlas;
			int spriteIndex = atlas.GetIndexByName("enemy_hpgauge");
			hpGauge.SetSprite(atlas, spriteIndex, false);
			hpGauge.Commit();
		}
	}

	/// <summary>
	/// Entering stun shows the pulsing stun text and spawns a shield icon under the state-buff
	/// anchor. Leaving stun resets the stun bar colour, hides the text and destroys the icon stored
	/// in m_downShieldIcon, which holds only the most recently spawned one.
	/// </summary>
	public void SetStunMode(bool isStun)
	{
		if (isStun)
		{
			iTween.Stop(m_stunText.gameObject);

			m_stunText.enabled = true;
			m_stunText.GetComponent<MeshRenderer>().enabled = true;

			m_downShieldIcon = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/DownShieldIcon"));
			m_downShieldIcon.transform.parent = m_stateBuffRoot;
			m_downShieldIcon.transform.localPosition = Vector3.zero;
			m_downShieldIcon.transform.localRotation = Quaternion.identity;
			m_downShieldIcon.transform.localScale = Vector3.one;
			m_downShieldIcon.GetComponent<DownShieldIcon>().SetAttribute(7);

			iTween.ColorTo(m_stunText.gameObject, iTween.Hash("a", 0.5f, "time", 1f, "looptype", iTween.LoopType.pingPong));
			iTween.ColorTo(m_downShieldIcon, iTween.Hash("a", 0.5f, "time", 1f, "looptype", iTween.LoopType.pingPong));
		}
		else
		{
			iTween.Stop(stunGauge.gameObject);

			stunGauge.gameObject.renderer.material.color = Color.white;
			stunGauge.color = Color.white;
			stunGauge.Commit();

			m_stunText.enabled = false;
			m_stunText.GetComponent<MeshRenderer>().enabled = false;

			Destroy(m_downShieldIcon);
		}
	}

	/// <summary>
	/// Destroys only icons already registered; CreateStateBuff coroutines that are still waiting
	/// add their icons afterwards.
	/// </summary>
	public void ClearStateBuff()
	{
		foreach (RaidBuffIcon icon in m_stateBuffList)
		{
			Destroy(icon.gameObject);
		}
		m_stateBuffList.Clear();
	}

	/// <summary>
	/// A null enemy leaves the current icons in place.
	/// </summary>
	public void SetStateBuffByEnemy( Enemy raidEnemy )
	{
		if( raidEnemy == null ) {	return; }
		SetStateBuff( raidEnemy.GetCurStateBuffNameList(), raidEnemy.GetCurStateRestTurn(true), raidEnemy.IsShowCurStateRestTurn());
	}

	/// <summary>
	/// Replaces the row. Icon i is placed i * 34 units to the right and appears after i * 0.5
	/// seconds plus _time, so the third icon (i = 2) sits at 68 and waits 1.0 + _time seconds.
	/// </summary>
	public void SetStateBuff(List<string> _iconList, int _rest, bool _isShowTurn, float _time = 0f)
	{
		ClearStateBuff();
		if (_iconList != null)
		{
			int i = 0;
			foreach (string name in _iconList)
			{
				StartCoroutine(CreateStateBuff(name, _rest, _isShowTurn, i * 34f, i * 0.5f + _time));
				++i;
			}
		}
	}

	public void SetStateBuffTurn(int _turn)
	{
		foreach (RaidBuffIcon icon in m_stateBuffList)
		{
			icon.SetTurn(_turn);
		}
	}

	/// <summary>
	/// Builds one icon at zero scale with a pulsing alpha and registers it in m_stateBuffList. It
	/// then spawns the change effect, whose TimerCallback scales the icon up to full size.
	/// </summary>
	System.Collections.IEnumerator CreateStateBuff(string _name, int _turn, bool _isShowTurn, float _offset, float _wait)
	{
		if (_wait > 0)
		{
			yield return new WaitForSeconds(_wait);
		}
		
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidStateBuff"));
		obj.transform.parent = m_stateBuffRoot;
		obj.transform.localPosition = Vector3.right * _offset;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.zero;
		iTween.ColorTo(obj, iTween.Hash("a", 0.5f, "time", 1f, "looptype", iTween.LoopType.pingPong));

		RaidBuffIcon buff = obj.GetComponent<RaidBuffIcon>();
		buff.Initialize(_isShowTurn);
		buff.SetIcon(_name);
		buff.SetTurn(_turn);
		m_stateBuffList.Add(buff);

		GameObject effObj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_element_change"));
		effObj.transform.parent = m_stateBuffRoot;
		effObj.transform.localPosition = Vector3.right * _offset;
		effObj.transform.localRotation = Quaternion.identity;
		effObj.transform.localScale = Vector3.one;
		effObj.GetComponent<TimerCallback>().Initialize(obj, ((_obj) =>
		{
			iTween.ScaleTo((GameObject)_obj, iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));
		}));
	}

	/// <summary>
	/// Disabling always hides the UI. Enabling skips NPC supporters that are not attack targets;
	/// otherwise it shows the UI when no enemy exists at that index or the enemy is still alive.
	/// </summary>
	public void SetEnable(bool isEnable, int index)
	{
		if (isEnable)
		{
			Enemy enemyObj = EnemyManager.I.GetRaidEnemyByIndex(index);

			// フレンズのサポート相方の場合はスルー
			bool isSummonElem = false;
			if (enemyObj != null && enemyObj.RaidEnemyCtrl != null && enemyObj.RaidEnemyCtrl.IsNpcSupporterNonAttackTarget())
			{
				isSummonElem = true;
			}
			if (isSummonElem) { return; }

			if (enemyObj == null || enemyObj.IsRaidEnemyDead() == false)
			{
				gameObject.SetActive(isEnable);			
			}
		}
		else
		{
			gameObject.SetActive(isEnable);
		}
	}

	/// <summary>
	/// The null checks let a prefab omit any of these objects; the no-stun background is shown
	/// exactly when the stun parts are hidden.
	/// </summary>
	public void SetStunGaugeActive(bool flag)
	{
		if (m_stunText != null)
		{
			m_stunText.gameObject.SetActive(flag);
		}
		
		if (stunGauge != null)
		{
			stunGauge.gameObject.SetActive(flag);
		}
		
		if (m_bg != null)
		{
			m_bg.SetActive(flag);
		}
		
		if (m_bgNoStunGauge != null)
		{
			m_bgNoStunGauge.SetActive(!flag);
		}
	}

	/// <summary>
	/// Switches to the parts layout. It sets m_isParts, which Update and SetHpGauge read; hides the
	/// stun, timer and normal background; and moves the element and buff anchors. The final
	/// SetHpGauge(1f) redraws the bar with the parts scale.
	/// </summary>
	public void ChangeRaidEnemyPartsUI()
	{
		m_isParts = true;
		m_bg.SetActive(false);
		m_bgPartsGauge.SetActive(true);
		m_stunText.gameObject.SetActive(false);
		stunGauge.gameObject.SetActive(false);
		timer.SetActive(false);

		// 属性変更
		m_attr.transform.localPosition = new Vector3(-78f, -1.2f, -10f);

		// Buff
		m_buffRoot.transform.localPosition = new Vector3(-46, 16f, -14f);

		// パーツHPグレー再描画
		SetHpGauge(1f);
	}

	// 敵全員共通のアクション
	public void StartTargetAnimation()
	{
		// スケールPunch
		iTween.PunchScale(m_root, iTween.Hash("x", 1.3f, "y", 1.3f, "time", 1.5f));
	}

	[SerializeField]
	GameObject	m_attr;				// エネミーの属性

	// エネミー属性関連
	[SerializeField]
	exSprite	attrFSprite;		// 属性：F
	[SerializeField]
	exSprite	attrTSprite;		// 属性：T
	[SerializeField]
	exSprite	attrWSprite;		// 属性：w
	[SerializeField]
	exSprite	attrDSprite;		// 属性：D
	[SerializeField]
	exSprite	attrLSprite;		// 属性：L

	[SerializeField]
	exSprite	digitSprite;		// 数値表示用
	[SerializeField]
	exSprite	doubleDigit1Sprite;		// 2桁数値表示用(1桁目にあたる)
	[SerializeField]
	exSprite	doubleDigit10Sprite;		// 2桁数値表示用(10桁目にあたる)
	[SerializeField]
	GameObject	timer;

	[SerializeField]
	exSprite	stunGauge;
	[SerializeField]
	exSprite	m_stunText;

	// フレンズバトルの微修正
	[SerializeField]
	Transform	m_buffRoot;
	[SerializeField]
	Transform	m_stateBuffRoot;
	[SerializeField]
	GameObject	m_bg;
	[SerializeField]
	GameObject	m_bgNoStunGauge;

	// パーツ化用
	[SerializeField]
	GameObject m_bgPartsGauge;

	[SerializeField]
	GameObject	m_root;

	// ============================================================
	// 調整用固定値
	// ============================================================
	private const float PARTS_UI_GAUGE_SCALE = 0.54f;// パーツUIの場合、HPゲージのバーの下地のサイズが違うので数値補正をかける
	private const float PARTS_BUFF_OFFSET_X = -38f;// パーツUIの場合、バフの位置調整

	// スタン値の最大値
	private int m_maxStunValue = 9999999;
	[SerializeField]
	protected exSprite			hpGauge;		// 現在HP
	/// <summary>
	/// Last value passed to InitStunValue or UpdateStunValue; UpdateStunValue compares against it
	/// to skip repeats.
	/// </summary>
	private int m_stunValue;

	// フレンズバトルのバフアイコン物
	private List<RaidBuffIcon>	m_stateBuffList = new List<RaidBuffIcon>();
	private bool				isPenaltyAnimating;

	private GameObject			m_downShieldIcon;

	/// <summary>
	/// Set only by ChangeRaidEnemyPartsUI; nothing here clears it.
	/// </summary>
	private bool				m_isParts;
}
