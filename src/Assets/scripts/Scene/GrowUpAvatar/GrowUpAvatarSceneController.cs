/*
 * Runs the avatar growth screen: the player spends points to unlock growth nodes on the current
 * avatar's board. Start adds a GrowUpAvatarSceneViewer, hands it this class's handlers for growth
 * and avatar-change buttons, draws the board, then plays a random entry voice. A tap on a growth
 * node opens a dialog chosen by the node's status. A confirmed growth runs a chain of callbacks:
 * grow-up request, laboratory data refetch, growth animation, result dialog, then the completion
 * effect when the result says so. MasterData is looked up through GameManager on every access
 * rather than cached here, so each read sees whatever GameManager holds at that moment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// GROW_UP_AVATARシーンを管理するクラス。
/// </summary>
public class GrowUpAvatarSceneController : MonoBehaviour
{
    //data
    //メインのUIManager
    private GrowUpAvatarSceneViewer m_viewer;

    //現在のアバターの名前
    private AvatarData.AvatarId m_currentAvatarId = AvatarData.AvatarId.REGULU;

    /// <summary>
    /// 実験室のデータを返す
    /// </summary>
    /// <returns></returns>
    public Reloaded2LaboratoryData MasterData
    {
        get
        {
            // Nothing is stored in this class; every access goes back through GameManager.
            return GetMasterData();
        }
    }

    /// <summary>
    /// 実験室のデータを取得する
    /// </summary>
    /// <returns></returns>
    static private Reloaded2LaboratoryData GetMasterData()
    {
        GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
        return gameMgr.GetEventExpansionSceneData().reloaded2LaboratoryData;
    }

    /// <summary>
    /// 現在のアバターのデータを返す
    /// </summary>
    /// <returns></returns>
    private AvatarData GetCurrentAvatar()
    {
        // List.Find returns null when no avatar has m_currentAvatarId.
        // OnPushedGrowUpAvatarButtonDelegate checks for that, while UpdateViewer, PlayComplete and
        // OnPushedSkillButton use the result directly.
        return MasterData.avatarDataList.Find(avatar =>
            {
                return avatar.id == m_currentAvatarId;
            });
    }

    //--------------------------------------------------
    // unity functions
    //--------------------------------------------------
    void Start()
    {
        // The viewer must exist before anything else touches m_viewer, so initialization comes
        // first.
        Initialize();
        PlayRandomVoice();
    }

    //--------------------------------------------------
    // private functions
    //--------------------------------------------------
    /// <summary>
    /// 初期化
    /// </summary>
    private void Initialize()
    {
        CreateAndInitializeViewer();
    }

    /// <summary>
    /// ランダムにボイスを再生
    /// </summary>
    private void PlayRandomVoice()
    {
        string[] voiceList = MasterData.enterVoiceList;
        // A null or empty list means the screen opens silently.
        if (voiceList == null || voiceList.Length == 0)
        {
            return;
        }

        // The int overload of Random.Range excludes its maximum, so with three entries the index
        // is 0, 1 or 2.
        int rand = UnityEngine.Random.Range(0, voiceList.Length);
        string voiceName = voiceList[rand];

        if (string.IsNullOrEmpty(voiceName))
        {
            return;
        }

        // The cue name is the entry with a "voice_" prefix added.
        EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + voiceName, SoundManager.VOICE_PRIORITY.PLAYER, null);
    }

    /// <summary>
    /// viewerを作ってボタンの設定をする
    /// </summary>
    private void CreateAndInitializeViewer()
    {
        // The component is added at runtime, and this method is reached only through Initialize.
        m_viewer = gameObject.AddComponent<GrowUpAvatarSceneViewer>();

        //ボタンを押した時のdelegate
        m_viewer.SetDelegate2GrowUpButtons(OnPushedGrowUpAvatarButtonDelegate);
        //キャラクター変更ボタンの設定
        m_viewer.InitializeChangeCharaButton(MasterData.avatarDataList, OnPushedAvatarChangeButton);

        //アバターボードの設定
        AvatarData data = MasterData.avatarDataList.Find(avatar =>
            {
                // The board starts on REGULU, the same value m_currentAvatarId is initialised
                // with, so the board and the stored id agree.
                return avatar.id == AvatarData.AvatarId.REGULU;
            });
        m_viewer.InitializeAvatarBoard(data);

        // Fills growth buttons, score and avatar from the current data.
        UpdateViewer();
    }

    /// <summary>
    /// GrowUpAvatarButtonが押された
    /// </summary>
    /// <param name="growthId"></param>
    public void OnPushedGrowUpAvatarButtonDelegate(int growthId)
    {
        //現在のアバターデータ
        AvatarData avatarData = GetCurrentAvatar();
        // Ignores the tap when the current avatar id has no entry in the list.
        if (avatarData == null)
        {
            return;
        }

        //iDに含まれるインデックスを探す
        AvatarData.GrowthData data = avatarData.growthList.Find(d =>
            {
                return d.id == growthId;
            });

        //押されたボタンのstatusによって処理を分ける
        switch (data.status)
        {
            // Needs currentPoint at least requiredPoint: with 40 points and 50 required the
            // lack-point dialog opens, while with 50 the confirm dialog opens. Statuses not listed
            // here do nothing and leave buttons enabled.
            case AvatarData.GrowthData.Status.ACTIVE:
                //成長可能
                if (MasterData.currentPoint < data.requiredPoint)
                {
                    //ポイントが足りない
                    OpenAwakeInfoAndOkDialog(data, MasterData.lackPointMessage, MasterData.confirmDialogTitle);
                }
                else
                {
                    //成長の確認
                    OpenGrowUpAvatarConfirmDialog(m_currentAvatarId, data);
                }
                break;
            // A locked node shows its own message with only an OK button.
            case AvatarData.GrowthData.Status.LOCK:
                //上位の球が完成していない
                OpenAwakeInfoAndOkDialog(data, data.confirmDialogMessage, MasterData.confirmDialogTitle);
                break;
            // A completed node shows the same kind of OK dialog and cannot be grown again.
            case AvatarData.GrowthData.Status.COMPLETE:
                //覚醒情報だけ表示
                OpenAwakeInfoAndOkDialog(data, data.confirmDialogMessage, MasterData.confirmDialogTitle);
                break;
        }
    }

    /// <summary>
    /// 覚醒情報とOKダイアログを開く
    /// </summary>
    /// <param name="growthData"></param>
    /// <param name="text"></param>
    private void OpenAwakeInfoAndOkDialog(AvatarData.GrowthData growthData ,string text , string title)
    {
        // The dialog is opened first and the buttons are disabled right after; the callback
        // re-enables them whatever the result.
        GrowUpAvatarSceneViewer.ShowAwakeInfoDialog(growthData.growUpNodeData, text, title, result =>
        {
            //ボタンを押せるように戻す
            m_viewer.SetEnableAllButtons(true);
        },true, (int)DialogManager.DIALOG_TYPE.OK);

        //ボタンを押せなくする
        m_viewer.SetEnableAllButtons(false);
    }

    /// <summary>
    /// 成長するか否かの確認ダイアログを開く
    /// </summary>
    /// <param name="avatarId"></param>
    /// <param name="growthData"></param>
    private void OpenGrowUpAvatarConfirmDialog(AvatarData.AvatarId avatarId, AvatarData.GrowthData growthData)
    {
        // Without growth data there is nothing to confirm, so no dialog is opened and the buttons
        // stay as they were.
        if (growthData == null)
        {
            return;
        }

        // キャラクター変化ができるという文言を入れたダイアログへの変更
        GrowUpAvatarSceneViewer.ShowAwakeInfoDialog(growthData.growUpNodeData, growthData.confirmDialogMessage, MasterData.confirmDialogTitle ,
        result =>
        {
            // On YES the buttons stay disabled through the whole network and animation chain; they
            // come back in ShowResultDialog's callback or in ShowGrowUpAnimation's null path.
            if (result == DialogManager.RESULT_YES)
            {
                //成長
                InvokeGrowUp(avatarId, growthData);
            }
            else
            {
                //ボタンを押せるように戻す
                m_viewer.SetEnableAllButtons(true);
            }
        }, true, (int)DialogManager.DIALOG_TYPE.OK_CANCEL);

        //ボタンを押せなくする
        m_viewer.SetEnableAllButtons(false);
    }

    /// <summary>
    /// 成長
    /// </summary>
    /// <param name="info"></param>
    private void InvokeGrowUp(AvatarData.AvatarId avatarId, AvatarData.GrowthData info)
    {
        //成長
        List<DungeonData> dungeonDataList = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
        // The dungeon id comes from the entry at the current stage index in GameManager's dungeon
        // list.
        int nowStageIndex = EL_Singleton<GameManager>.GetInstance().getNowStageIndex();
        DungeonData dungeonData = dungeonDataList[nowStageIndex];

        int dungeonId = dungeonData.id;
        // The callback carries the dungeon, avatar and growth ids forward so a failure can resend
        // exactly the same request.
        NetworkRequestManager.GetInstance().requestGrowUpAvatar(dungeonId, (int)avatarId, info.id ,(result , data)=>
            {
                OnCompleteGrowUp(result , data ,dungeonId , avatarId , info);
            });
    }

    /// <summary>
    /// 成長の完了
    /// </summary>
    /// <param name="result"></param>
    /// <param name="resultData"></param>
    private void OnCompleteGrowUp(int result , GrowUpAvatarResultData resultData , int dungeonId , AvatarData.AvatarId avatarId , AvatarData.GrowthData growthData)
    {
        // A negative result is an error. The dialog's NO answer moves to the FATAL scene; any
        // other answer resends the same request and re-enters this method, so retries repeat until
        // success or NO.
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                 DialogManager.TYPE_YESNO,
                 result,
                 (_result) =>
                 {
                     if (_result == DialogManager.RESULT_NO)
                     {
                         EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                     }
                     else
                     {
                         //退避しておいて値を使いまわすより引数に持たせて再度実行したほうが無難だと思うので再実行
                         NetworkRequestManager.GetInstance().requestGrowUpAvatar(dungeonId, (int)avatarId, growthData.id, (retry_result, retry_data) =>
                         {
                             OnCompleteGrowUp(retry_result, retry_data, dungeonId, avatarId, growthData);
                         });
                     }
                 });
            // Stops here so the laboratory data is not refetched after a failed growth.
            return;
        }


        //ラボデータの再取得 //省いて演出に入りたくないという話も来そうなので消さない
        RequestLaboData((laboResult) =>
        {
            // Laboratory data is fetched again before the animation so the later UpdateViewer call
            // reads the new points and growth statuses.
            OnCompleteLaboDataNetworkRequest(laboResult, resultData);
        });

    }

    /// <summary>
    /// データの再取得
    /// </summary>
    /// <param name="result"></param>
    /// <param name="growUpResultData"></param>
    private void OnCompleteLaboDataNetworkRequest(int result , GrowUpAvatarResultData growUpResultData)
    {
        // Same retry pattern as OnCompleteGrowUp: NO goes to FATAL, anything else refetches and
        // comes back here with the same growth result.
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                DialogManager.TYPE_YESNO,
                 result,
                 (_result) =>
                 {
                     if (_result == DialogManager.RESULT_NO)
                     {
                         EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                     }
                     else
                     {
                         //退避しておいて値を使いまわすより引数に持たせて再度実行したほうが無難だと思うので再実行
                         RequestLaboData((laboResult) =>
                         {
                             OnCompleteLaboDataNetworkRequest(laboResult, growUpResultData);
                         });
                     }
                 });
            return;
        }

        // Reached only after the refetch succeeds.
        ShowGrowUpAnimation(growUpResultData);
    }

    /// <summary>
    /// 成長の演出を再生する
    /// </summary>
    /// <param name="growUpResultData"></param>
    private void ShowGrowUpAnimation(GrowUpAvatarResultData growUpResultData)
    {
        // Without result data the animation and dialog are skipped; the screen is redrawn and the
        // buttons are re-enabled so input is not left locked.
        if (growUpResultData == null)
        {
            UpdateViewer();

            //ボタンを押せるように戻す
            m_viewer.SetEnableAllButtons(true);

            return;
        }

        //viewerの演出
        m_viewer.PlayGrowUpAnimation(growUpResultData.growthData.id, () =>
        {
            // The result dialog waits until the viewer reports the animation has finished.
            ShowResultDialog(growUpResultData);
        });
    }

    /// <summary>
    /// 結果のダイアログを表示させる
    /// </summary>
    /// <param name="data"></param>
    private void ShowResultDialog(GrowUpAvatarResultData data)
    {
        // Redraws from the refetched data before the dialog covers the screen.
        UpdateViewer();

        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll);
        // The growth voice plays only when the node names one; the sound effect plays in every
        // case.
        if (!string.IsNullOrEmpty(data.growthData.voice))
        {
            EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + data.growthData.voice, SoundManager.VOICE_GROUP.UI, SoundManager.VOICE_PRIORITY.PLAYER, null);
        }

        //ダイアログの表示
        GrowUpAvatarSceneViewer.ShowAwakeInfoDialog(data.growthData.growUpNodeData, data.dialogText, data.dialogTitle, res =>
        {
            //ボタンを押せるように戻す
            m_viewer.SetEnableAllButtons(true);

            // isComplete comes from the "isComp" JSON field and is 0 when that field is absent, so
            // only a positive value triggers the completion effect. The buttons are re-enabled
            // before it starts.
            if (data.isComplete > 0)
            {
                //成長の完了
                PlayComplete();
            }
        }, true, (int)DialogManager.DIALOG_TYPE.OK);
    }

    /// <summary>
    /// 成長完了時の演出をする
    /// </summary>
    private void PlayComplete()
    {
        // A completeSeId of 0 or more plays that sound effect with completeSeSub; a negative
        // value, such as -1, plays the jingle completeJingleId instead.
        if (MasterData.completeSeId >= 0)
        {
            // CRIキューの指定をした場合はそちらを優先
            EL_Singleton<SoundManager>.GetInstance().PlaySE((SoundManager.SE)MasterData.completeSeId, MasterData.completeSeSub);
        }
        else
        {
            EL_Singleton<SoundManager>.GetInstance().PlayJingle((SoundManager.JINGLE)MasterData.completeJingleId);
        }
        // Uses the completion voice of the avatar current at this moment, prefixed with "voice_".
        EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + GetCurrentAvatar().completeVoice, SoundManager.VOICE_GROUP.UI, SoundManager.VOICE_PRIORITY.PLAYER, null);
        m_viewer.PlayCompleteEffect();
    }

    /// <summary>
    /// 実験室の情報をもう一度取得する
    /// </summary>
    static private void RequestLaboData(NetworkRequestManager.EventExpansionSceneDelegate onComplete)
    {
        //ネットワーク
        List<DungeonData> dungeonDataList = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
        // The dungeon is found the same way as in InvokeGrowUp.
        int nowStageIndex = EL_Singleton<GameManager>.GetInstance().getNowStageIndex();
        DungeonData dungeonData = dungeonDataList[nowStageIndex];
        int dungeonId = dungeonData.id;

        // onComplete gets the int result, which OnCompleteLaboDataNetworkRequest treats as an
        // error when negative.
        NetworkRequestManager.GetInstance().RequestEventExpansionSeceneData(dungeonId, onComplete);
    }

    /// <param name="result"></param>
    private void OnCompleteChangeSceneNetworkRequest(int result)
    {
        //エラーハンドラはsendGetに一括して入れているので、何かしなければならない場合ここに記述
    }

    /// <summary>
    /// viewer内の情報を更新する
    /// </summary>
    private void UpdateViewer()
    { 
        //成長度に応じて成長ボタンを設定する
        m_viewer.SetGrowUpData2Buttons(GetCurrentAvatar().growthList);

        //必要なポイントを設定する
        m_viewer.SetScore(MasterData.currentPoint);

        //アバターを変更する
        m_viewer.SetAvatar(m_currentAvatarId);
    }

    //--------------------------------------------------
    // callback function
    //--------------------------------------------------
    /// <summary>
    /// アバターの変更ボタンが押されたときのcallback
    /// </summary>
    /// <param name="id"></param>
    public void OnPushedAvatarChangeButton(AvatarData.AvatarId id)
    {
        // Tapping the avatar already shown does nothing.
        if (id == m_currentAvatarId)
        {
            //同じなので処理しなくていい
            return;
        }

        //アバターデータ
        AvatarData avatarData = MasterData.avatarDataList.Find(avatar =>
            {
                // The target avatar is found by the tapped id in the same list.
                return avatar.id == id;
            });


        // 未開放
        if (avatarData.isActive < 0)
        {
            // AvatarData.AvatarData.openRequireText がからだったら何のメッセージも出さないように設計で決定
            Utils.ShowSimpleOkDialog(avatarData.openRequireText, delegate () { });
            // A locked avatar (isActive below 0) only shows its openRequireText, and
            // m_currentAvatarId stays unchanged.
            return;
        }
        //変更前後の色を変える
        m_viewer.ChangeAvatar(avatarData);

        //アバターのIDを保持
        m_currentAvatarId = id;
    }

    /// <summary>
    /// 覚醒ボタンのcallback
    /// </summary>
    public void OnPushedSkillButton()
    {
        // The skill dialog shows the current avatar's skill name as its title.
        AvatarData currentAvatar = GetCurrentAvatar();

        // The body is skillInfo, a line break, then a label followed by skillTiming. The buttons
        // are disabled once the dialog is shown and come back when it closes.
        Utils.ShowSimpleOkDialog(currentAvatar.skillName, currentAvatar.skillInfo + "\n必要正解数：" + currentAvatar.skillTiming,delegate()
            {
                //ボタンを押せるように戻す
                m_viewer.SetEnableAllButtons(true);
            });

        //ボタンを押せなくする
        m_viewer.SetEnableAllButtons(false);
    }

    /// <summary>
    /// 覚醒のWebViewを開く
    /// </summary>
    private void OnPushedRuleButton()
    {
        // The page address is AbstractNetworkAction.HOST with ruleUrl appended directly.
        Utils.ShowWebView(AbstractNetworkAction.HOST + MasterData.ruleUrl, MasterData.ruleTitle , null );
    }
}
