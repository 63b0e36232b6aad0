/*
 * Builds and drives the gold dungeon screen as a singleton manager. Initialize starts
 * SceneProcess, which plays the area BGM, creates the map prefab and then may play a one-off
 * opening animation, locking swipe and menus until that animation object is destroyed. The field
 * m_map is shared by the opening animation, the legend toggle and the map view updates, and each
 * of these needs CreateMap to have run first. The download coroutines wrap callback-based
 * SoundManager and ResourceManager requests in a polled completion flag, and failed sound requests
 * retry through a network error dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 金箱迷宮を制御するクラス.
/// </summary>
public class GoldDungeonManager : EL_Singleton<GoldDungeonManager>
{
    /// <summary>
    /// マップ位置.
    /// </summary>
    private static readonly Vector3 MAP_POSITION = Vector3.zero;

    /// <summary>
    /// クエストダイアログ位置.
    /// </summary>
    private static readonly Vector3 QUEST_DIALOG_POSITION = new Vector3(0, 0, -400);

    public static readonly string BEGINNER_BUY_BUTTON = "btn_puest_open_beginner";

    /// <summary>
    /// 金箱迷宮マップ.
    /// </summary>
    private GoldDungeonMap m_map;

    /// <summary>
    /// どのBuyボタンを表示中か判定.
    /// </summary>
    public enum BuyButtonType
    {
        /// <summary>
        /// Default and Beginner follow on from -1, so Default is 0 and Beginner is 1.
        /// </summary>
        Failed = -1,
        Default,
        Beginner,
    }

    /// <summary>
    /// 自分でリソースをロードする場合はこの関数にInitializeを書く.
    /// </summary>
    protected override void Initialize()
    {
        // StartCoroutine runs SceneProcess right away up to its first yield, so BGM and map
        // creation finish before Initialize returns.
        StartCoroutine(this.SceneProcess());
    }

    /// <summary>
    /// シーン全体の制御.
    /// </summary>
    /// <returns>ロード.</returns>
    private IEnumerator SceneProcess()
    {
        this.PlayDefaultBGM();
        // The map must exist before PlayOpeningAnime, which parents the animation under it and
        // toggles its script UI.
        this.m_map = this.CreateMap();

        yield return StartCoroutine(this.PlayOpeningAnime());
    }

    /// <summary>
    /// 開放アニメーションの再生処理.
    /// </summary>
    /// <returns>コルーチン.</returns>
    private IEnumerator PlayOpeningAnime()
    {
        var goldDungeonData = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonGroupList();
        // With the first-animation flag off or no asset name, the coroutine ends without touching
        // controls.
        if (!goldDungeonData.gldD.fstAnm || string.IsNullOrEmpty(goldDungeonData.gldD.opAnmAst))
        {
            yield break;
        }

        var goldDungeonResources = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonAssets();
        ResourceHolder resourceHolder;
        // Asset keys carry a "gdb_" prefix, so an asset name "abc" is looked up as "gdb_abc".
        var path = "gdb_" + goldDungeonData.gldD.opAnmAst;
        // If the asset was not loaded, the animation is skipped silently and controls are never
        // disabled.
        if (!goldDungeonResources.TryGetValue(path, out resourceHolder))
        {
            yield break;
        }

        var holder = (GameObject)Instantiate(resourceHolder.Resource);
        holder.transform.parent = this.m_map.transform;
        // Assigning transform.parent keeps the world transform, so local position and scale are
        // set again relative to the map.
        holder.transform.localPosition = new Vector3(2000, 2000, 0);
        holder.transform.localScale = Vector3.one;

        // 操作を無効化.
        this.PlayOpeningAnimeActive(false);

        // Waits one frame at a time until the instance is destroyed, since Unity's null check
        // becomes true then; if it is never destroyed, controls stay locked.
        while (holder != null)
        {
            yield return null;
        }

        // Controls come back only after the animation object is gone.
        this.PlayOpeningAnimeActive(true);
    }

    /// <summary>
    /// 開放アニメーション中の操作制御.
    /// </summary>
    /// <param name="flag">使用可能かどうか.</param>
    private void PlayOpeningAnimeActive(bool flag)
    {
        // スワイプを無効
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(flag, this.gameObject);
        EL_Singleton<GameManager>.GetInstance().ActiveTopMenu(flag);
        EL_Singleton<GameManager>.GetInstance().ActiveBottomMenu(flag);
        // m_map is used without a null check; the only caller runs after CreateMap.
        this.m_map.SetScriptUI(flag);
    }

    /// <summary>
    /// スクリプトイベント制御.
    /// </summary>
    /// <param name="isActive">イベント制御を使用するかどうか判定.</param>
    private void SetScriptUI(bool isActive)
    {
        EL_Singleton<GameManager>.GetInstance().ActiveTopMenu(isActive);
        EL_Singleton<GameManager>.GetInstance().ActiveBottomMenu(isActive);

        // Guards against calls made before the map is created.
        if (this.m_map != null)
        {
            this.m_map.SetScriptUI(isActive);
        }
    }

    /// <summary>
    /// デフォルトのBGMを再生.
    /// </summary>
    public void PlayDefaultBGM()
    {
        var goldDungeonData = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonGroupList();
        // With no data, no BGM plays and the last area BGM is left unchanged.
        if (goldDungeonData == null || goldDungeonData.gldD == null)
        {
            return;
        }

        // The stored int id is cast straight to the BGM enum and played with zero fade.
        EL_Singleton<SoundManager>.GetInstance().PlayBgm((SoundManager.BGM)goldDungeonData.gldD.bgm, 0f, null, 0, false);

        var bgmParam = new SoundManager.BgmParam();
        bgmParam.bgmId = goldDungeonData.gldD.bgm;
        // Records the id as the last area BGM so it can be looked up later.
        EL_Singleton<GameManager>.GetInstance().SetLastPlayAreaBgmParam(bgmParam);
    }

    /// <summary>
    /// 金箱迷宮のマップを作成.
    /// </summary>
    /// <returns>インスタンス.</returns>
    public GoldDungeonMap CreateMap()
    {
        var map = (GameObject)Instantiate(Resources.Load("Prefabs/GoldDungeon/GoldDungeonMap"));
        map.transform.parent = this.transform;
        map.transform.localPosition = MAP_POSITION;
        // GetComponent returns null if the prefab has no GoldDungeonMap.
        return map.GetComponent<GoldDungeonMap>();
    }

    /// <summary>
    /// 金箱迷宮のクエストダイアログを作成.
    /// </summary>
    /// <returns>インスタンス.</returns>
    public GoldDungeonQuestDialog CreateQuestDialog()
    {
        var dialog = (GameObject)Instantiate(Resources.Load("Prefabs/GoldDungeon/GoldDungeonQuestDialog"));
        dialog.transform.parent = this.transform;
        dialog.transform.localPosition = QUEST_DIALOG_POSITION;
        // The dialog is parented to the manager and placed at the fixed local offset.
        return dialog.GetComponent<GoldDungeonQuestDialog>();
    }

    /// <summary>
    /// 伝説の扉アクティブ状態の変化処理.
    /// </summary>
    /// <param name="isLegend">判定値.</param>
    public void OnLegendActive(bool isLegend)
    {
        var isMapViewer = !isLegend;
        // The map is hidden while the legend view is active and shown again when it is off.
        this.m_map.gameObject.SetActive(isMapViewer);

        // The dialog is notified only if its singleton currently exists.
        if (EL_Singleton<GoldDungeonQuestDialog>.IsValid())
        {
            EL_Singleton<GoldDungeonQuestDialog>.GetInstance().OnLegenButtonPressed(isLegend);
        }
    }

    /// <summary>
    /// BGMのダウンロード.
    /// </summary>
    /// <param name="paths">パスリスト.</param>
    /// <returns>コルーチン.</returns>
    public IEnumerator DownloadBGM(List<SoundManager.BGM> paths)
    {
        // A null or empty list finishes at once without a request.
        if (paths == null || paths.Count <= 0)
        {
            yield break;
        }

        var isComplete = false;
        // The flag is set only on success, because failures retry inside RequestDownloadBGM and
        // never call back here.
        this.RequestDownloadBGM(paths, () =>
        {
            isComplete = true;
        });

        // リクエスト完了待ち.
        while (!isComplete)
        {
            yield return null;
        }
    }

    /// <summary>
    /// リソースのダウンロード処理のリクエスト.
    /// </summary>
    /// <param name="commandList">ロードコマンドリスト.</param>
    /// <param name="loadedResourceComplete">リソースを引数に取るデリゲート.</param>
    /// <returns>実行結果.</returns>
    public IEnumerator DownloadResource(List<LoadCommand> commandList, ResourceManager.DelegateComplete loadedResourceComplete)
    {
        if (commandList == null || commandList.Count <= 0)
        {
            yield break;
        }

        var isComplete = false;

        // The callback always sets the flag, but loadedResourceComplete runs only for a non-null,
        // non-empty dictionary.
        EL_Singleton<ResourceManager>.GetInstance().Load(commandList, delegate(Dictionary<string, ResourceHolder> loadedResourceDictionary)
        {
            if (loadedResourceDictionary == null || loadedResourceDictionary.Count == 0)
            {
                isComplete = true;
                return;
            }

            isComplete = true;

            loadedResourceComplete(loadedResourceDictionary);
        }, null, null);

        // Polls each frame until the load callback fires.
        while (!isComplete)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 声データのダウンロード.
    /// </summary>
    /// <param name="paths">パスリスト.</param>
    /// <returns>コルーチン.</returns>
    public IEnumerator DownloadVoice(List<string> paths)
    {
        if (paths == null || paths.Count <= 0)
        {
            yield break;
        }

        var isComplete = false;
        // Same flag pattern as DownloadBGM; the flag is set only after a successful voice
        // download.
        this.RequestDownloadVoice(paths, () =>
        {
            isComplete = true;
        });

        // リクエスト完了待ち.
        while (!isComplete)
        {
            yield return null;
        }
    }

    /// <summary>
    /// ロードのリクエスト BGM.
    /// </summary>
    /// <param name="paths">BGMのパスリスト.</param>
    /// <param name="onComplete">完了コールバック.</param>
    private void RequestDownloadBGM(List<SoundManager.BGM> paths, Action onComplete)
    {
        EL_Singleton<SoundManager>.GetInstance().RequestDownloadBGM(
            paths, (int result) =>
            {
                // A negative result is a failure; the error dialog's retry action calls this
                // method again with the same paths and callback, so onComplete runs once, after
                // the first success.
                if (result < 0)
                {
                    EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                        DialogManager.NetworkErrorType.RETRY_TITLE,
                        result,
                        (_result) =>
                        {
                            this.RequestDownloadBGM(paths, onComplete);
                        },
                        0);
                    return;
                }

                onComplete();
            });
    }

    /// <summary>
    /// ロードのリクエスト VOICE.
    /// </summary>
    /// <param name="paths">ボイスのパスリスト.</param>
    /// <param name="onComplete">完了コールバック.</param>
    private void RequestDownloadVoice(List<string> paths, Action onComplete)
    {
        EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(
            paths, SoundManager.VOICE_GROUP.GoldDungeon, (int result) =>
            {
                if (result < 0)
                {
                    EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                        DialogManager.NetworkErrorType.RETRY_TITLE,
                        result,
                        (_result) =>
                        {
                            this.RequestDownloadVoice(paths, onComplete);
                        },
                        0);
                    return;
                }

                onComplete();
            }, false);
    }

    /// <summary>
    /// マップの表示状態を変更.
    /// </summary>
    /// <param name="groupViewState">グループ情報.</param>
    public void ChangeMapViewState(GoldDungeonAcceptReward.Group[] groupViewState)
    {
        // Before the map exists, view state changes are dropped.
        if (this.m_map == null)
        {
            return;
        }

        this.m_map.ChangeMapViewState(groupViewState);
    }
}
