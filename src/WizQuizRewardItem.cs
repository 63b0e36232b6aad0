/*
 * Shows one reward tier as a spinning item that spawns an effect on its first frame and another
 * effect when something hits it. Setup shows the tier's first reward, either as a card icon or as
 * a reward-type sprite. Update then starts a looping rotation once, and a collision replaces the
 * item with a second effect and destroys it.
 */
using UnityEngine;

/// <summary>
/// 報酬一覧
/// </summary>
public class WizQuizRewardItem : MonoBehaviour
{
	public void Setup(WizQuizData.CorrectRewards rewards)
	{
		// A missing tier, a missing reward list or an empty list hides m_root; the controller's
		// unmatched slots pass null and end up here.
		if (rewards == null || rewards.rewards == null || rewards.rewards.Length <= 0)
		{
			m_root.SetActive(false);
			return;
		}

		// Only the first reward of the tier is shown; any others in the list are ignored here.
		WizQuizData.Reward reward = rewards.rewards[0];
		CardData card = reward.card;

		// キャラカード
		if (card != null)
		{
			m_presentIcon.gameObject.SetActive(false);
			var texDict = EL_Singleton<WizQuizManager>.GetInstance().Textures;
			Texture2D texSmall;
			texDict.TryGetValue(card.smallImg, out texSmall);

			UnityEngine.Object prefabIcon = Resources.Load("Prefabs/Card/Common/CardIcon");
			GameObject objIcon = (GameObject)GameObject.Instantiate(prefabIcon);
			CardIconBase CharaIcon = objIcon.GetComponent<CardIconBase>();

			CharaIcon.transform.parent = m_root.transform;
			CharaIcon.transform.localPosition = Vector3.zero;
			CharaIcon.transform.localScale = Vector3.one;

			SetupInfo cardInfo = new SetupInfo(card);
			CharaIcon.SetupCardIconParam(cardInfo, texSmall);

			UnityEngine.Object prefabIconApp = Resources.Load("Prefabs/Card/Common/CardIconAppend");
			GameObject objIconApp = (GameObject)GameObject.Instantiate(prefabIconApp);
			CardIconAppend CharaIconAppend = objIconApp.GetComponent<CardIconAppend>();

			CharaIconAppend.transform.parent = CharaIcon.transform;
			CharaIconAppend.transform.localPosition = new Vector3(0, 0, -1.0f);
			CharaIconAppend.transform.localScale = Vector3.one;

			CardIconAppend.OptionParam option = new CardIconAppend.OptionParam();
			option.isRarityIconEnabled = true;
			option.isManaPlusEnabled = true;
			option.manaPlus = card.plusStatus;
			option.manaPlusLimit = card.manaPlusLimit;
			CharaIconAppend.SetupOption(option, cardInfo.rarity, cardInfo.elem);
		}
		else
		{
			var iconName = Utils.GetSubMissionRewardIconName((Consts.SUBMISSION_REWARD_TYPE)reward.type);
			var idx = m_presentIcon.atlas.GetIndexByName(iconName);
			m_presentIcon.SetSprite(m_presentIcon.atlas, idx, false);
		}
	}
	void Update()
	{
		// The flag makes this run once: one LoginPT effect is spawned as a child at the item's
		// position, and then the rotation starts.
		if (IsRotationStart == false)
		{
			IsRotationStart = true;
			UnityEngine.Object prefab = Resources.Load("Prefabs/LoginBonus/LoginPT");
			InitPT = GameObject.Instantiate(prefab) as GameObject;
			InitPT.transform.parent = this.gameObject.transform;
			InitPT.transform.position = this.gameObject.transform.position;
			ItemRotation();
		}
	}

	void ItemRotation()
	{
		// When the tween completes, iTween calls ItemRotation on this object again, which starts
		// the next 3-second linear turn toward y -900 degrees.
		iTween.RotateTo(gameObject, iTween.Hash("y", -900f, "time", 3f, "easeType", iTween.EaseType.linear, "oncomplete", "ItemRotation", "oncompletetarget", gameObject));

	}

	void OnCollisionEnter(Collision collision)
	{
		UnityEngine.Object prefab = Resources.Load("Prefabs/LoginBonus/LoginPT2");
		// The second effect is not parented to the item, so it remains after the item is destroyed
		// on the next line.
		InitPT2 = GameObject.Instantiate(prefab) as GameObject;
		InitPT2.transform.position = this.gameObject.transform.position;
		Destroy(this.gameObject);
	}

	[SerializeField] private GameObject m_root;
	[SerializeField] private exSprite m_presentIcon;

	private bool IsRotationStart = false;
	private GameObject InitPT;
	private GameObject InitPT2;

}
