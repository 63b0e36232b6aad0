/*
 * Plays a multi-attribute power-up skill. During summon it builds an effect from an asset bundle
 * and shows, on a timed sequence, a magic circle, one icon per distinct attribute among living
 * deck cards, and the card image. It then applies attack buffs scaled by how many attributes were
 * found. m_attrList is the shared state: it sets the number of icon steps, the summon duration and
 * the scaling ratio used in OnApplyParams.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class SpecialSkill_MultiAttrPowerUp : SpecialSkill_Recover
{
	// パワーアップエフェクトのルートオブジェクト
	private GameObject m_effRoot = null;
	// カードのキャラクター画像のルートオブジェクト
	private GameObject m_charaImageRoot = null;
	// 魔法陣オブジェクト
	private GameObject m_magicSquare = null;
	// 実行済みフラグ
	private bool m_isAlreadyAction;
	// 補正のエフェクトを出力する属性アイコン群
	private GameObject[] m_attrIconList = null;
	// 所持している属性値のリスト
	private List<int> m_attrList = new List<int>();
	// 補正するためのデータ
	private AbpData m_abpData = new AbpData();
	// ABP管理クラス
	private ABPController m_abpController;
	// 最終的に乗算する割合リスト
	private readonly ReadOnlyCollection<float> MULTIATTRPOWERUP_EFFECT_VALUE_RATIO = Array.AsReadOnly(new[]
	{
		0f,
		0.1f,
		0.15f,
		0.25f,
		0.35f,
		1f
	});

	// ASResourceARバンドルのアセット名
	private static readonly string EF_SS_MULTIPOWERUP_ROOT = "In";
	/// <summary>
	/// Child paths under the instantiated root; the five icon names are stored in Fire, Water,
	/// Thunder, Dark, Light order so an attribute value from 0 to 4 indexes its icon.
	/// </summary>
	private static readonly string EF_SS_MULTIPOWERUP_CHARA_IMAGE = "Effect/Card";
	private static readonly string EF_SS_MULTIPOWERUP_CHARA_IMAGE_ADD = "Effect/Card/Card_Add";
	private static readonly string EF_SS_MULTIPOWERUP_CHARA_IMAGE_ROOT = "Effect";
	private static readonly string EF_SS_MULTIPOWERUP_MAGIC_SQUARE = "mhg";
	private static readonly string EF_SS_MULTIPOWERUP_FIRE_ICON = "Fire";
	private static readonly string EF_SS_MULTIPOWERUP_WATER_ICON = "Water";
	private static readonly string EF_SS_MULTIPOWERUP_THUNDER_ICON = "Thunder";
	private static readonly string EF_SS_MULTIPOWERUP_DARK_ICON = "Dark";
	private static readonly string EF_SS_MULTIPOWERUP_LIGHT_ICON = "Light";
	// ABPファイルの属性情報
	private static readonly string EF_SS_ABP_ATTR_ICON_START = "iconStart";
	/// <summary>
	/// Keys read from the ABPController on the effect root; each read passes its own fallback
	/// value.
	/// </summary>
	private static readonly string EF_SS_ABP_ATTR_ICON_DELAT = "iconDelay";
	private static readonly string EF_SS_ABP_MAGIC_SQUARE_START = "magicSquareStart";
	private static readonly string EF_SS_ABP_CHARA_IMAGE_START = "charaImageStart";
	private static readonly string EF_SS_ABP_ICON_DESTROY_START = "iconDestroyStart";
	private static readonly string EF_SS_ABP_EFFECT_DESTROY_TIME = "effectDestroyTime";
	private static readonly string EF_SS_ABP_LINE_START_TIME = "lineStartTime";
	private static readonly string EF_SS_ABP_LINE_START_Y = "lineStartY";
	private static readonly string EF_SS_ABP_LINE_END_WAIT = "lineEndWait";

	// 必要なエフェクトの再生時間
	private float m_summonTotalTime = 5.0f;

	/// <summary>
	/// 補助データ構造体
	/// </summary>
	private class AbpData
	{
		// ライン更新待ち時間
		public float lineEndWait = 0.0f;
		// 属性アイコンの遅延時間
		public float attrIconDelayTime = 0.5f;
		// 属性アイコンのエフェクトを実行するまでの時間
		public float attrIconStartWait = 0.5f;
		// 魔法陣のエフェクトを実行するまでの時間
		public float magicSquareStartWait = 0.5f;
		// キャラクター画像のエフェクトを実行するまでの時間
		public float charaImageStartWait = 0.5f;
		// 全ての属性アイコンを消すまでの時間
		public float iconDestroyWait = 5f;
		// エフェクト全体の破棄時間
		public float effectDestroyWait = 5f;
		// ライン生成を実行する時間
		public float lineStartWait = 5f;
		// ラインの出現位置Y
		public float addLineStartPosY = 200f;
	}

	public SpecialSkill_MultiAttrPowerUp(Card card) : base(card)
	{

	}

	/// <summary>
	/// Sets the state countdown from m_summonTotalTime as it stands after OnYieldActionInCard
	/// returns; the value stays 5.0 until ConvertAssetBundleParam recomputes it.
	/// </summary>
	protected override void SetupSummon()
	{
		SetState(State.Summon);
		OnYieldActionInCard();
		_counter = m_summonTotalTime;
	}

	public override IEnumerator OnYieldAction()
	{
		// Order matters: ConvertAssetBundleParam returns early without an effect root, and its
		// duration sum counts m_attrList, so both must be built first.
		CreateEffect();
		CreateAttrList();
		ConvertAssetBundleParam();

		yield return new WaitForSeconds(m_abpData.magicSquareStartWait);

		if (null != m_magicSquare)
		{
			m_magicSquare.SetActive(true);
		}

		yield return new WaitForSeconds(m_abpData.attrIconStartWait);

		// Icons appear in ascending attribute order, and the attribute value is the array index,
		// so 2 shows Thunder; a missing icon is skipped but still costs its delay, matching the
		// per-attribute term in m_summonTotalTime.
		int max = m_attrList.Count;
		for (int i = 0; i < max; i++)
		{
			if (null != m_attrIconList && m_attrIconList.Length > m_attrList[i])
			{
				var obj = m_attrIconList[m_attrList[i]];

				if (null != obj)
				{
					obj.SetActive(true);
				}
			}

			yield return new WaitForSeconds(m_abpData.attrIconDelayTime);
		}

		yield return new WaitForSeconds(m_abpData.charaImageStartWait);

		if (null != m_charaImageRoot)
		{
			m_charaImageRoot.SetActive(true);
		}

		// Icons stay up for iconDestroyWait after the card image appears; then each found icon is
		// hidden, whether it was shown or not.
		yield return new WaitForSeconds(m_abpData.iconDestroyWait);

		SetInactiveAttrIcon();
	}

	protected override void SetupHealLine()
	{
		// lineEndWait is 0 until ConvertAssetBundleParam reads it, with a fallback of 0.5.
		_counter = m_abpData.lineEndWait;
		SkillData param = _card.param.spSkillData;
		// Target 0 only plays the effect on this card; otherwise a line starts at addLineStartPosY
		// toward each other living card whose attribute bit is in the skill's mask.
		if (0 == param.target)
		{
			_card.AttackUpEffectOnCardChara();
		}
		else
		{
			DeckManager dm = EL_Singleton<DeckManager>.GetInstance();
			List<Card> cardList = dm.GetCardList();
			int attackAlternativeFlags = MakeAttributeBit();

			// 攻撃力ブーストルート
			for (int i = 0; i < cardList.Count; i++)
			{
				if (null == cardList[i] ||
					cardList[i] == _card ||
					true == cardList[i].IsDead())
				{
					continue;
				}
				if (Utils.IsContainAttrBit((1 << cardList[i].GetAttr()), attackAlternativeFlags) == true)
				{
					_heals.Add(CreateHealLine(cardList[i], attackAlternativeFlags, m_abpData.addLineStartPosY));
				}
			}
		}
	}

	protected override void OnApplyParams()
	{
		// Applies at most once per instance; the flag is set even when target matches neither
		// branch.
		if (true == m_isAlreadyAction)
		{
			return;
		}

		DeckManager dm = EL_Singleton<DeckManager>.GetInstance();
		SkillData param = _card.param.spSkillData;

		int attackAlternativeFlags = MakeAttributeBit();
		int type = param.paramType;
		int powerUpValue, times, attackValue, attackBitAttr;
		powerUpValue = SSParam;
		times = SSParam2;
		attackValue = SSParam3;
		attackBitAttr = SSParam4;
		int animNo = SSParam7;
		bool isDispAtk = true;
		int list_count = m_attrList.Count;

		// 属性数に応じて補正値を計算
		powerUpValue = CalcMultiAttrPowerUpValue(powerUpValue, list_count);
		times = CalcMultiAttrPowerUpValue(times, list_count);
		attackBitAttr = CalcMultiAttrPowerUpValue(attackBitAttr, list_count);
		attackValue = CalcMultiAttrPowerUpValue(attackValue, list_count);

		// パワーアップルート
		if (0 == param.target)
		{
			// Target 0 buffs only this card, using all five attribute bits.
			dm.SetupSpecialPowerUp(_card, type, powerUpValue, times, attackValue, Consts.CARD_ATTR_BIT_FWTDL, -1, isDispAtk);
			// The boost is skipped when scaling floors it to 0, e.g. 9 with 1 attribute gives 0.9,
			// floored to 0.
			if (0 < attackBitAttr)
			{
				dm.SetupSpecialAttackBoost(_card, attackBitAttr, 1, Consts.CARD_ATTR_BIT_FWTDL, animNo);
			}
		}
		else if (1 == param.target)
		{
			// Target 1 passes the attribute mask instead of a card, both as the party filter and
			// as the boost's attribute bits.
			dm.SetupSpecialPowerUpParty(attackAlternativeFlags, type, powerUpValue, times, attackValue, -1, isDispAtk, false);
			if (0 < attackBitAttr) {
				dm.SetupSpecialAttackBoost(attackAlternativeFlags, attackBitAttr, 1, attackAlternativeFlags, animNo, false);
			}
		}

		m_isAlreadyAction = true;
	}

	/// <summary>
	/// エフェクトの生成
	/// </summary>
	private void CreateEffect()
	{
		// If the manager or the root is missing, every effect field stays null and the later steps
		// skip their visuals.
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (null != skillManager)
		{
			skillManager.ClearBundleResourceList();
			// ASResourceARバンドルからのエフェクト作成
			skillManager.MakeBundleResourceList(
				"EF_SubAttrPowerUp_cunass4r", false);
			m_effRoot = skillManager.SearchAndInstantiate(EF_SS_MULTIPOWERUP_ROOT);
			if (null != m_effRoot)
			{
				m_effRoot.transform.localScale = Vector3.one;
				m_effRoot.transform.localRotation = Quaternion.identity;

				// テクスチャの差し替え
				var charaImage = _card.param.bigTexture;
				if (null != charaImage)
				{
					// The card's big texture replaces _MainTex on both card image nodes; without
					// one the bundle's texture stays.
					Utils.SetTexture(m_effRoot, EF_SS_MULTIPOWERUP_CHARA_IMAGE, charaImage, "_MainTex");
					Utils.SetTexture(m_effRoot, EF_SS_MULTIPOWERUP_CHARA_IMAGE_ADD, charaImage, "_MainTex");
				}

				var root = m_effRoot.transform;
				// Children are fetched inactive so OnYieldAction can reveal each in turn.
				m_charaImageRoot = GetChildObject(root, EF_SS_MULTIPOWERUP_CHARA_IMAGE_ROOT, false);
				m_magicSquare = GetChildObject(root, EF_SS_MULTIPOWERUP_MAGIC_SQUARE, false);
				m_attrIconList = new[]
				{
					GetChildObject(root, EF_SS_MULTIPOWERUP_FIRE_ICON, false),
					GetChildObject(root, EF_SS_MULTIPOWERUP_WATER_ICON, false),
					GetChildObject(root, EF_SS_MULTIPOWERUP_THUNDER_ICON, false),
					GetChildObject(root, EF_SS_MULTIPOWERUP_DARK_ICON, false),
					GetChildObject(root, EF_SS_MULTIPOWERUP_LIGHT_ICON, false),
				};
			}
		}
	}

	/// <summary>
	/// エフェクトのオブジェクトを取得
	/// </summary>
	private GameObject GetChildObject(Transform root, string objName, bool isActive = true)
	{
		// Find takes a path relative to root, so slash-separated names reach nested nodes; a
		// missing node gives null.
		var effectRoot = root.Find(objName);
		if (null != effectRoot)
		{
			effectRoot.gameObject.SetActive(isActive);
			return effectRoot.gameObject;
		}

		return null;
	}

	/// <summary>
	/// エフェクトに使用する属性リストを作成
	/// </summary>
	private void CreateAttrList()
	{
		m_attrList.Clear();

		var dm = EL_Singleton<DeckManager>.GetInstance();
		var cardList = dm.GetCardList();
		var attrSet = new HashSet<int>();

		// Keeps only attributes 0 to 4 so each can index m_attrIconList; the set drops duplicates
		// and the sort fixes display order. Example: cards with (0, sub 2) and (2, sub -1) give
		// [0, 2].
		for (int i = 0; i < cardList.Count; ++i)
		{
			if (cardList[i].IsDead())
			{
				continue;
			}

			// 属性
			if (cardList[i].param.BasisAttr >= 0 &&
				cardList[i].param.BasisAttr <= 4)
			{
				attrSet.Add(cardList[i].param.BasisAttr);
			}
			// 副属性
			if (cardList[i].param.BasisSubAttr >= 0 &&
				cardList[i].param.BasisSubAttr <= 4)
			{
				attrSet.Add(cardList[i].param.BasisSubAttr);
			}
		}

		m_attrList = attrSet.OrderBy(x => x).ToList();
	}

	/// <summary>
	/// 属性アイコンを非表示にする
	/// </summary>
	private void SetInactiveAttrIcon()
	{
		if (null != m_attrIconList)
		{
			int max = m_attrIconList.Length;
			for (int i = 0; i < max; i++)
			{
				if (null == m_attrIconList[i])
				{
					continue;
				}

				m_attrIconList[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// ABPファイルのパラメータを変換
	/// </summary>
	private void ConvertAssetBundleParam()
	{
		// Without a root every timing keeps its field default and m_summonTotalTime is not
		// recomputed.
		if (null == m_effRoot)
		{
			return;
		}

		m_abpController = m_effRoot.AddComponent<ABPController>();
		m_abpController.Initialize();

		m_abpData.attrIconStartWait = m_abpController.GetFloat(EF_SS_ABP_ATTR_ICON_START, 0.5f);
		m_abpData.attrIconDelayTime = m_abpController.GetFloat(EF_SS_ABP_ATTR_ICON_DELAT, 0.5f);
		m_abpData.magicSquareStartWait = m_abpController.GetFloat(EF_SS_ABP_MAGIC_SQUARE_START, 0.5f);
		m_abpData.charaImageStartWait = m_abpController.GetFloat(EF_SS_ABP_CHARA_IMAGE_START, 0.5f);
		m_abpData.iconDestroyWait = m_abpController.GetFloat(EF_SS_ABP_ICON_DESTROY_START, 5.0f);
		m_abpData.effectDestroyWait = m_abpController.GetFloat(EF_SS_ABP_EFFECT_DESTROY_TIME, 5.0f);
		m_abpData.lineStartWait = m_abpController.GetFloat(EF_SS_ABP_LINE_START_TIME, 5.0f);
		m_abpData.addLineStartPosY = m_abpController.GetFloat(EF_SS_ABP_LINE_START_Y, 200f);
		m_abpData.lineEndWait = m_abpController.GetFloat(EF_SS_ABP_LINE_END_WAIT, 0.5f);

		// Summon time sums the waits in OnYieldAction plus lineStartWait, one icon delay per
		// attribute; with fallbacks and 3 attributes: 0.5 + 0.5 + 1.5 + 0.5 + 5 + 5 = 13.0
		// seconds.
		m_summonTotalTime = m_abpData.magicSquareStartWait;
		m_summonTotalTime += m_abpData.attrIconStartWait;
		for (int i = 0, max = m_attrList.Count; i < max; ++i)
		{
			m_summonTotalTime += m_abpData.attrIconDelayTime;
		}
		m_summonTotalTime += m_abpData.charaImageStartWait;
		m_summonTotalTime += m_abpData.iconDestroyWait;
		// 「lineEndWait」は処理しない
		m_summonTotalTime += m_abpData.lineStartWait;
	}

	/// <summary>
	/// 属性数に応じた補正値を計算
	/// </summary>
	/// <returns>割合を乗算した値（対象外なら元の値）</returns>
	public int CalcMultiAttrPowerUpValue(int baseValue, int matchedCount)
	{
		// Negative bases and counts past the table are returned unchanged; CreateAttrList yields
		// at most 5 attributes, so the index stays in range. For example, 7 with 2 attributes
		// gives floor(1.05) = 1.
		if(baseValue < 0 || MULTIATTRPOWERUP_EFFECT_VALUE_RATIO.Count <= matchedCount)
		{
			return baseValue;
		}
	    return Mathf.FloorToInt(baseValue * MULTIATTRPOWERUP_EFFECT_VALUE_RATIO[matchedCount]);
	}
}
