/*
 * Loads a talk effect bundle by file name and version and spawns a copy of its prefab on every
 * character object of each targeted position and layer. Then it waits the parsed time before the
 * script moves on. Control passes from Play to the resource manager's load and back through
 * OnLoadCompleted. An empty file name, a missing bundle or a resource that is not a GameObject
 * skips the effect and advances at once. ParseParameter must run before Play, because it sets the
 * file name that Play reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Cmd_DlOneShotEffect : Command {
    // 構文
    // [Cmd_DlOneShotEffect];[Target];[BundleVersion];[Filename];[WaitTime];[OffsetX];[OffsetY]

    // ターゲットデータ
    private CommandTargetData[] targetDataArray;

    // バンドルバージョン
    private int bundleVersion;

    // ファイル名
    private string fileName;

    // 待機時間
    private float waitTime;

    // オフセット
    private Vector3 offset;

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    /// <param name="_owner">オーナー.</param>
    public Cmd_DlOneShotEffect(TalkStoryManager _owner) : base(_owner) {
        // 処理なし
    }

    /// <summary>
    /// パラメータ解析.
    /// </summary>
    /// <param name="items">Items.</param>
    public void ParseParameter(String[] items) {
        // 引数最終位置を初期化
        int index = 1;

        // ターゲットデータ
        string targetData = TalkStoryUtil.GetParamString(items, index);
        this.targetDataArray = TalkStoryUtil.ParseTargetDatas(targetData);
        index++;

        // バンドルバージョン
        int.TryParse(TalkStoryUtil.GetParamString(items, index), out this.bundleVersion);
        index++;

        // ファイル名
        this.fileName = TalkStoryUtil.GetParamString(items, index);
        index++;

        // 待機時間を取得
        float.TryParse(TalkStoryUtil.GetParamString(items, index).Trim(), out waitTime);
        index++;

        // オフセットを取得
        float offsetX = 0f;
        float offsetY = 0f;
        float.TryParse(TalkStoryUtil.GetParamString(items, index).Trim(), out offsetX);
        index++;
        float.TryParse(TalkStoryUtil.GetParamString(items, index).Trim(), out offsetY);
        index++;
        this.offset = new Vector3(offsetX, offsetY, 0f);
    }


    /// <summary>
    /// 実行.
    /// </summary>
    public override void Play() {
        // With no file name there is nothing to load, so the script advances without any wait.
        if(fileName.Length <= 0) {
            owner.Next();
            return;
        }
        LoadAssetBundle(OnLoadCompleted);
    }

    /// <summary>
    /// The resource manager takes a list of requests; here the list holds one, and the loaded
    /// holders come back to onComplete keyed by bundle name.
    /// </summary>
    private void LoadAssetBundle(ResourceManager.DelegateComplete onComplete) {

        // ホルダー情報
        string bundleName = "eftalk_" + this.fileName;
        LoadCommand loadCommand = new LoadCommand(bundleName, this.bundleVersion, string.Empty);
        List<LoadCommand> loadCommnadList = new List<LoadCommand>();
        loadCommnadList.Add( loadCommand );

        // 読み込み
        ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
        resourceManager.Load( loadCommnadList, onComplete, null, null );
    }

    /// <summary>
    /// アセットバンドルの読み込み完了時.
    /// </summary>
    /// <param name="loadedResourceList">Loaded resource list.</param>
    private void OnLoadCompleted(Dictionary<string, ResourceHolder> loadedResourceList) {

        // ホルダー名
        string bundleName = "eftalk_" + this.fileName;

        // 有効性を確認
        if (!this.IsValidAssetBundle(bundleName, loadedResourceList)) {
            owner.Next();
            return;
        }

        // ファイルの読み込み
        GameObject prefab = loadedResourceList[bundleName].Resource as GameObject;
        // The prefab is read from the holder before the holder is disposed; the check below
        // catches a resource that is not a GameObject.
        loadedResourceList[bundleName].Dispose();

        if (prefab == null) {
            owner.Next();
            return;
        }

        // ターゲットにエフェクトを生成
        if (this.targetDataArray != null && this.targetDataArray.Length > 0) {
            int length = this.targetDataArray.Length;
            for (int i = 0; i < length; i++) {
                TalkTarget.TARGET target = this.targetDataArray[i].target;
                TalkTarget.Layer layer = this.targetDataArray[i].layer;

                // L
                if ((target & TalkTarget.TARGET.L) != TalkTarget.TARGET.NONE) {
                    AttachEffect(owner.TargetLeft, prefab, layer);
                }

                // R
                if ((target & TalkTarget.TARGET.R) != TalkTarget.TARGET.NONE) {
                    AttachEffect(owner.TargetRight, prefab, layer);
                }

                // C
                if ((target & TalkTarget.TARGET.C) != TalkTarget.TARGET.NONE) {
                    AttachEffect(owner.TargetCenter, prefab, layer);
                }
            }
        }

        // 1シーケンス待機
        owner.Wait(waitTime);
    }

    /// <summary>
    /// アセットバンドルの有効性を確認します.
    /// </summary>
    /// <returns>The valid asset bundle.</returns>
    /// <param name="bundleName">Bundle name.</param>
    /// <param name="loadedResourceList">Loaded resource list.</param>
    private bool IsValidAssetBundle(string bundleName, Dictionary<string, ResourceHolder> loadedResourceList) {

        // 読み込み結果を確認
        if (loadedResourceList == null || loadedResourceList.Count <= 0) {
            return false;
        }

        // バンドルが含まれていない
        if (loadedResourceList.ContainsKey(bundleName) == false) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// One clone is spawned for each character object the target returns for the layer, so an empty
    /// array spawns none.
    /// </summary>
    private void AttachEffect(TalkTarget TalkTarget, GameObject prefab, TalkTarget.Layer layer) {
        GameObject[] charaObjects = TalkTarget.GetCharaObjects(layer);
        foreach(GameObject chara in charaObjects) {
            AddEffect(chara, prefab);
        }
    }

    private void AddEffect(GameObject parent, GameObject prefab) {
        // 生成
        GameObject objClone = (GameObject)UnityEngine.Object.Instantiate(prefab);
        
        // 生成したエフェクトをエフェクトの親の下に置く
        Transform tra = objClone.transform;
        // SetParent keeps the clone's world transform by default, so the rotation read below is
        // still the prefab's own.
        tra.SetParent(owner.EffectParent);
        Vector3 pos = owner.GetEffectOffset(fileName);
        Vector3 euler = owner.GetEffectRotation(fileName);
        Vector3 scale = owner.GetEffectScale(fileName, objClone);

        // Placement is the character's world position plus the owner's per-file offset.
        tra.position = parent.transform.position + pos;
        Vector3 baseEuler = tra.rotation.eulerAngles;
        // The per-file Euler angles are added on top; for example, a prefab at (0, 90, 0) with a
        // per-file rotation of (0, 0, 10) ends at (0, 90, 10).
        tra.rotation = Quaternion.Euler(baseEuler.x + euler.x, baseEuler.y + euler.y, baseEuler.z + euler.z);
        tra.localScale = scale;
        
        // AEVListenerを登録
        this.AddAEVListener(objClone);
    }

    /// <summary>
    /// 生成したエフェクトにAEVListenerを登録 
    /// SE、ボイスの再生速度を調整する.
    /// </summary>
    /// <param name="effect">Effect.</param>
    private void AddAEVListener(GameObject effect) {
        // このエフェクトにのみSE、ボイスの再生速度を調整するAEVListenerを登録
        GameObject talkStoryListener = new GameObject();
        Transform tra = talkStoryListener.transform;
        tra.parent = effect.transform;
        tra.name = "AEVListener";
        TalkStoryEffectAEVListener aev = talkStoryListener.AddComponent<TalkStoryEffectAEVListener>();
        aev.Attach(effect);
        Utils.AttachNotifyObject(effect, talkStoryListener, false);

        // 音量を調整する
        VoteResultEffAudioCtrl ctrl = effect.AddComponent<VoteResultEffAudioCtrl>();
        if (ctrl != null) {
            ctrl.AdjustVolume();
        }
    }
}
