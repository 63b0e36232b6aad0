/*
 * Builds the raid quest level list from the first boss group in RaidAreaDataHolder, with one
 * prefab button per quest, and slides the buttons in from the right. Touch on the scroll list, the
 * back button and every level button stays off until the last slide tween calls
 * OnFinishEnterAnimation. That callback also clears m_IsAnimation, and back and view switching are
 * ignored while that flag is set. Selecting a level writes the chosen quest id into the shared
 * data holder, after a confirmation dialog when quality is low. The switch button flips all
 * buttons between normal and sub-mission views, and OnDestroy removes the buttons this list
 * created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// レイドクエスト選択UI制御クラス.
/// </summary>
public class RaidAreaLevelList : MonoBehaviour,RaidAreaUIInterface
{
	/// <summary>スクロールリスト用UI表示オブジェクト.</summary>
	[SerializeField]	private GameObject m_RaidLevelButton;
	/// <summary>雛形となる表示オブジェクト.</summary>
	[SerializeField]	private GameObject m_RaidLevelButtonBasis;
	/// <summary>サブミッションビュー切り替えボタン.</summary>
	[SerializeField]	private EX2D_Button m_RaidLevelSwitchButton;
	/// <summary>サブミッションビュー切り替えボタン通常表示用アイコン.</summary>
	[SerializeField]	private GameObject m_RaidLevelSwitchIconNormal;
	/// <summary>サブミッションビュー切り替えボタン表示用アイコン.</summary>
	[SerializeField]	private GameObject m_RaidLevelSwitchIconSubMission;
	/// <summary>スクロールリストスクリプト.</summary>
	[SerializeField]	private RaidScrollList m_RaidScrollList = null;
	/// <summary>レベルボタンのを親として配置します.</summary>
	[SerializeField]	private GameObject m_LevelListRoot = null;
	/// <summary>戻るボタン.</summary>
	[SerializeField]	private EX2D_Button m_BackBotton = null;
	/// <summary>表示先カメラ.</summary>
	[SerializeField]	private Camera m_ScrollViewCamera = null;
	/// <summary>ルート.</summary>
	[SerializeField]	private GameObject m_Root = null;


    /// <summary>
    /// Boss group title text. It is hidden when no boss group is found; otherwise its font size is
    /// reduced until it fits MAX_WIDTH_TITLE.
    /// </summary>
    [SerializeField] private SysFontText m_BossTitle;

    /// <summary>
    /// Area icon quad. Its texture and scale come from the boss group's icon, and it is hidden when
    /// either the group or the texture is missing.
    /// </summary>
    [SerializeField] private Renderer m_AreaIcon;

	/// <summary>1エントリーの高さ.</summary>
	private const int LEVEL_BUTTON_HEIGH = 97;
	/// <summary>ボタンのアイテム移動先X座標.</summary>
	private const float LEVEL_BUTTON_POS_X = -40f;
	/// <summary>レベルボタンリスト.</summary>
	private List<RaidAreaLevelButtonNew> m_LevelButtonList = new List<RaidAreaLevelButtonNew>();
	/// <summary>アニメーション中.</summary>
	private bool m_IsAnimation = true;

    /// <summary>現在サブミッションビューか？.</summary>
    private bool m_IsShowingSubMission = false;

    /// <summary>
    /// Width limit passed to the font-size fitting of m_BossTitle.
    /// </summary>
    private const int MAX_WIDTH_TITLE = 310;

	/// <summary>
	/// リストを初期化
	/// </summary>
	/// <param name="uniqueId">Unique id.</param>
    public void InitializeList(int uniqueId)
	{
		RaidAreaDataHolder raidAreaData = EL_Singleton<RaidAreaDataHolder>.GetInstance();
        // Only the first group of RaidBossInfo is read, so the info must hold at least one group.
        // That group's quest list decides how many buttons are built.
        QuestData[] questDataArray = raidAreaData.RaidBossInfo.groups[0].quests.ToArray();

		// With no quests the method returns before any UI change, so m_IsAnimation keeps its
		// initial true and back and switch presses stay ignored.
		if( questDataArray.Length <= 0 )
		{
			return;
		}

        // The boss group supplies the icon, the title and the per-quest label values. A null
        // result hides the icon and title, but the buttons are still built.
        RaidAreaData.BossGroup bossGroup = raidAreaData.GetBossGroupByID(raidAreaData.RaidBossInfo.groups[0].id);

        if (bossGroup == null)
        {
            m_AreaIcon.gameObject.SetActive(false);
            m_BossTitle.gameObject.SetActive(false);
        }
        else
        {
            Texture2D texture = raidAreaData.GetAreaIcon(bossGroup.iconName);
            if (texture != null)
            {
                m_AreaIcon.material.mainTexture = texture;
                m_AreaIcon.material.mainTexture.wrapMode = TextureWrapMode.Clamp;

                // Texture pixels become scale at 100 per unit, then both sides are divided by
                // 1.24. A 248x124 icon gives 2.48/1.24 = 2 by 1.24/1.24 = 1, so the scale is (2,
                // 1, 1).
                float width = texture.width / 100f;
                float height = texture.height / 100f;
                width /= 1.24f;
                height /= 1.24f;

                m_AreaIcon.transform.localScale = new Vector3(width, height, 1f);

                m_AreaIcon.gameObject.SetActive(true);
            }
            else
            {
                m_AreaIcon.gameObject.SetActive(false);
            }
            

            m_BossTitle.Text = bossGroup.title;
            Utils.AdjustWidthSysFontTextByChangeFontSize(m_BossTitle, m_BossTitle.Text, MAX_WIDTH_TITLE);
        }

        // Becomes true at the first button that reports a sub-mission and then stays true. It
        // decides whether the switch button is grayed out.
        bool hasSubMission = false;

        // Each button starts at x 600, off to the right, one LEVEL_BUTTON_HEIGH row below the
        // previous one: y is -70 for i = 0, -167 for i = 1 and -264 for i = 2.
        for (int i = 0; i < questDataArray.Length; ++i)
        {
            // ボタンのアイテム作成
            GameObject NowDrawItemObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Area/Raid/RaidAreaLevelButtonNew"));
            // 親オブジェクトの登録
            NowDrawItemObj.transform.parent = m_LevelListRoot.transform;
            // アイテム作成時のX座標初期位置
            NowDrawItemObj.transform.localPosition = new Vector3(600, (-70) - LEVEL_BUTTON_HEIGH * i, -50);
            //１倍で表示する
            NowDrawItemObj.transform.localScale = Vector3.one;
            NowDrawItemObj.transform.localRotation = Quaternion.identity;
            RaidAreaLevelButtonNew DrawItemObj = NowDrawItemObj.GetComponent<RaidAreaLevelButtonNew>();

            RaidAreaData.BossGroup.SimpleQuestData questData = raidAreaData.GetSimpleQuestDataByQuestID(bossGroup, questDataArray[i].id);

            // -1 is passed when the quest has no simple quest data in the boss group.
            int labelDif = -1;

            if (questData != null)
            {
                labelDif = questData.lblDif;
            }

            // OnSelectQuestLevel is handed to each button as its selection callback.
            DrawItemObj.SetData(labelDif, questDataArray[i], OnSelectQuestLevel);

            if( !hasSubMission )
            {
                hasSubMission = DrawItemObj.HasSubMission();
            }

            m_LevelButtonList.Add(DrawItemObj);
        }
        
		// The scroll list is sized from the final button count, after every button is parented
		// under m_LevelListRoot.
		m_RaidScrollList.Initialize(m_LevelButtonList.Count,m_LevelListRoot);

        if( !hasSubMission )
        {
            Utils.SetButtonEnableWithGrayScale(m_RaidLevelSwitchButton);
        }
        else
        {
            Utils.SetButtonEnableFromGrayScale(m_RaidLevelSwitchButton);
        }
        
		//作成中はクリックイベントが発火しないように
		m_RaidScrollList.DisableTouch();
        // Touch stays off from here until the enter animation ends, when OnFinishEnterAnimation
        // turns it back on.
        m_BackBotton.ButtonEnable = false;

		m_IsAnimation = true;

		//生成時にリストの内容を左から流し込むアニメーション開始.
		for (int i = 0; i < m_LevelButtonList.Count; i++)
		{
			//作成中はクリックイベントが発火しないように
			m_LevelButtonList[i].DisableTouch();
			// Each button slides to x -40 in 0.2 s, starting 0.1 s after the previous one. With
			// five buttons the last starts at 0.4 s and ends at 0.6 s.
			Hashtable ht = new Hashtable();
			ht.Add ("x",LEVEL_BUTTON_POS_X);
			ht.Add ("time",0.2f);
			ht.Add ("islocal",true);
			ht.Add ("delay",i * 0.1f);
			ht.Add ("easetype",iTween.EaseType.linear);

			// Only the last tween, which finishes latest, carries the completion callback, so
			// OnFinishEnterAnimation runs once. iTween calls it by name on this gameObject, so
			// renaming the method breaks it.
			if( i == m_LevelButtonList.Count -1 )
			{
				ht.Add ("oncomplete","OnFinishEnterAnimation");
				ht.Add ("oncompletetarget",this.gameObject);
			}
			iTween.MoveTo(m_LevelButtonList[i].gameObject,ht);
		}
	}

	/// <summary>
	/// 状態変更時
	/// </summary>
	/// <param name="currentType">Current type.</param>
	/// <param name="prevType">Previous type.</param>
	public void OnChangeAreaState(Type currentType, Type prevType)
	{
		//ここでは特に何もしなかった
	}

	/// <summary>
	/// タッチイベント開始
	/// </summary>
	public void OnEnableTouch()
	{
		m_RaidScrollList.EnableTouch();
		m_BackBotton.ButtonEnable = true;
		// Enabling touch raises the scroll camera depth to 1; OnDisableTouch lowers it to -1.
		ChangeScrollCameraDepth(1);
        foreach(RaidAreaLevelButtonNew raidAreaLevelButtonNew in m_LevelButtonList)
        {
            raidAreaLevelButtonNew.EnableTouch();
        }
    }

	/// <summary>
	/// タッチイベント停止
	/// </summary>
	public void OnDisableTouch()
	{
		m_RaidScrollList.DisableTouch();
		m_BackBotton.ButtonEnable = false;
		ChangeScrollCameraDepth(-1);
		foreach(RaidAreaLevelButtonNew raidAreaLevelButtonNew in m_LevelButtonList)
		{
			raidAreaLevelButtonNew.DisableTouch();
		}
	}

	/// <summary>
	/// 戻るボタン押下
	/// </summary>
	private void OnClickBack()
	{
		// Ignored until the enter animation has finished.
		if( m_IsAnimation )
		{
			return;
		}

		// Back only resets the selected boss id and boss info in the shared RaidAreaDataHolder.
		// This method does not hide or destroy the list itself.
		EL_Singleton<RaidAreaDataHolder>.I.SelectBossId = 0;
		EL_Singleton<RaidAreaDataHolder>.I.SetRaidBossInfo(null);
	}

	/// <summary>
	/// レベルボタン押下した時
	/// </summary>
	/// <param name="questId">Quest id.</param>
	private void OnSelectQuestLevel(int questId)
	{
        // When quality is low, a two-button confirmation dialog is shown first and the quest id is
        // stored only when its result is 1. Otherwise the id is stored immediately.
        bool isLowQuality = RaidQualitySetting.IsLowQuality(RaidQualitySetting.Default, false);
        if (isLowQuality)
        {
            EL_Singleton<RaidAreaUIController>.I.OpenDialog(RaidAreaUIController.RaidAreaDialogType.TWO_BUTTON, GameString.GetString("RAID_AREA_LOW_MEMORY_MESSAGE"), null, delegate(int result) 
            {
                if (result == 1)
                {
                    EL_Singleton<RaidAreaDataHolder>.I.SelectEnemyId = questId;
                }
            });
        }
        else
        {
            EL_Singleton<RaidAreaDataHolder>.I.SelectEnemyId = questId;
        }
	}

    /// <summary>
    /// サブミッション選択ダイアログ表示
    /// </summary>
    private void OnRequestOpenSubmissionDialog(int questId)
    {
        // The dialog is built from the quest's submission data and parented under
        // RaidAreaUIController with its local transform kept. It is registered there so
        // OnCloseSubmissionDialog can destroy it by type.
        QuestData questData = EL_Singleton<RaidAreaDataHolder>.I.GetQuestDataFromId(questId);

        GameObject NowDrawItemObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Area/Raid/RaidAreaSubmissionDialog"));
        RaidAreaSubmissionDialog submissionDialog = NowDrawItemObj.GetComponent<RaidAreaSubmissionDialog>();
        submissionDialog.transform.SetParent(EL_Singleton<RaidAreaUIController>.I.transform, false);
        submissionDialog.Open(questData.raidSubmissionRecvData, OnCloseSubmissionDialog);

        EL_Singleton<RaidAreaUIController>.I.RegisterUI(submissionDialog);
    }

    /// <summary>
    /// サブミッション詳細ダイアログを閉じる
    /// </summary>
    private void OnCloseSubmissionDialog()
    {
        EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaSubmissionDialog>();
    }

    /// <summary>
    /// サブミッションボタン押下.
    /// </summary>
    private void OnPressSwitchButton()
    {
        // Ignored during the enter animation. Otherwise it toggles m_IsShowingSubMission and sets
        // both icons and every non-null button to match.
        if (m_IsAnimation == true)
        {
            return;
        }

        if (!this.m_IsShowingSubMission)
        {
            this.m_IsShowingSubMission = true;
        }
        else
        {
            this.m_IsShowingSubMission = false;
        }

        if (this.m_IsShowingSubMission)
        {
            m_RaidLevelSwitchIconNormal.SetActive(false);
            m_RaidLevelSwitchIconSubMission.SetActive(true);
        }
        else
        {
            m_RaidLevelSwitchIconNormal.SetActive(true);
            m_RaidLevelSwitchIconSubMission.SetActive(false);
        }

        m_RaidLevelSwitchIconNormal.SetActive(!m_IsShowingSubMission);
        m_RaidLevelSwitchIconSubMission.SetActive(m_IsShowingSubMission);

        for(int i = 0; i < m_LevelButtonList.Count; ++i)
        {
            if (m_LevelButtonList[i] != null)
            {
                m_LevelButtonList[i].ChangeView(m_IsShowingSubMission);
            }
        }
    }

	/// <summary>
	/// 生成時のアニメーションが完了した時に呼ばれる
	/// </summary>
	private void OnFinishEnterAnimation()
	{
		// Runs once, through the last button's tween. Clearing m_IsAnimation here is what unlocks
		// back and view switching.
		m_RaidScrollList.EnableTouch();
		m_BackBotton.ButtonEnable = true;
		m_IsAnimation = false;
		foreach(RaidAreaLevelButtonNew raidAreaLevelButtonNew in m_LevelButtonList)
		{
			raidAreaLevelButtonNew.EnableTouch();
		}
	}

	/// <summary>
	/// 表示先カメラの表示順を変更する
	/// </summary>
	/// <param name="depth">Depth.</param>
	private void ChangeScrollCameraDepth(int depth)
	{
		m_ScrollViewCamera.depth = depth;
	}

	/// <summary>
	/// オブジェクト破棄
	/// </summary>
	void OnDestroy()
	{
		// Destroys the button objects this list instantiated. Null entries are skipped because a
		// destroyed Unity object compares equal to null.
		if( m_LevelButtonList != null )
		{
			foreach(RaidAreaLevelButtonNew item in m_LevelButtonList)
			{
				if( item != null )
				{
					UnityEngine.Object.Destroy(item.gameObject);
				}
			}

			m_LevelButtonList.Clear();
		}
	}
}
