/*
 * Runs battle screen effects from script strings: sounds, jingles, background colour tweens,
 * voices and camera shakes. Each string is split on '|' into commands, and each command is split
 * on '-' into a name and arguments. AEVCommon holds the shared tokens and constants. AEVCommonFunc
 * parses the stateless commands, and AEVListenerBase dispatches each command by prefix, playing
 * child audio sources and driving camera and background effects. AnimAutoDestroy removes its
 * object once its animation clip stops.
 */
using UnityEngine;
using System.Collections;

//============================================================

/// <summary>
/// スクリーンエフェクト画面効果 共通クラス
/// </summary>
public class AEVCommon
{
    /// <summary>
    /// パラメータを区切るトークン
    /// </summary>
    public const char TOKENMAIN = '-';
    /// <summary>
    /// Second separator, not used in this file.
    /// </summary>
    public const char TOKENSUB = ',';

    /// <summary>
    /// ボイスタイプ
    /// </summary>
    public enum VOICE_TARGET
    {
        /// <summary>
        /// Commands give the target as an int; EventVoice compares against these values.
        /// </summary>
        NONE = 0,   //味方全員
        ENEMY,      //敵全員
        MAX
    }

    // プレハブのファイルパス
    public const string LOCAL_EFFECT_PREFAB_PATH = "Prefabs/Battle/RaidBattle/";


    // ヌル用
    public const string EMPTY_NAME = "Empty";

    /// <summary>
    /// Exact, case-sensitive match against "Empty"; a null argument returns false.
    /// </summary>
    public static bool IsEmptyObject(string target)
    {
        return (target == EMPTY_NAME);
    }

    // スクリプトでしていしなかった時のSEのサブインデックスの定数
    public const int IGNORE_SE_SUB_INDEX = 999;
}

/// <summary>
/// Parses command strings whose fields are split by TOKENMAIN, with field 0 as the command name.
/// </summary>
public static class AEVCommonFunc
{
    // SEを再生する共通化処理
    public static void PlaySE(string scriptText)
    {
        // Example: "SE-12-3-0" gives SE 12, sub-index 3 and loop flag 0. The call is dropped if
        // the index is missing or any present field is not an integer.
        string[] datas = scriptText.Split(AEVCommon.TOKENMAIN);
        if (datas.Length < 2)
            return;

        // インデックス
        int seIndex = -1;
        if (datas.Length > 1 && !int.TryParse(datas[1], out seIndex))
            return;

        // Stays -1 when the command has no sub-index.
        int subIndex = -1;
        if (datas.Length > 2 && !int.TryParse(datas[2], out subIndex))
            return;

        // 0以下ならループ再生
        int roopFlag = 1;
        // When omitted the flag stays 1, so the sound plays once; any value of 0 or below loops.
        if (datas.Length > 3 && !int.TryParse(datas[3], out roopFlag))
            return;

        // Indices outside 0 to 181 are ignored without any error.
        if (seIndex >= 0 && seIndex < 182)
        {
            bool isLoop = roopFlag <= 0;
            EL_Singleton<SoundManager>.GetInstance().PlaySE((SoundManager.SE)seIndex, subIndex, isLoop, false, false, OneShotSE.SE_TYPE.NORMAL);
        }
    }

    // Jingle再生操作の共通化
    public static void PlayJingle(string scriptText)
    {
        string[] datas = scriptText.Split(AEVCommon.TOKENMAIN);
        if (datas.Length < 2)
            return;

        // インデックス
        int jingleIndex = -1;
        if (datas.Length > 1 && !int.TryParse(datas[1], out jingleIndex))
            return;

        // Only indices 0 to 31 reach the sound manager.
        if (jingleIndex >= 0 && jingleIndex < 32)
        {
            EL_Singleton<SoundManager>.GetInstance().PlayJingle((SoundManager.JINGLE)jingleIndex, false);
        }
    }

    // 背景色を変化させる機能
    public static void ChangeBgColor(string scriptText)
    {
        // The Split result always has at least one item, so indices 1 to 6 must be present or the
        // indexing throws.
        string[] datas = scriptText.Split(AEVCommon.TOKENMAIN);
        if (datas.Length <= 0) { return; }

        // クラス（シングルトン）が必要なので、存在してるかどうかをチェック
        if (!EL_Singleton<BGColorTweener>.IsValid()) { return; }

        // 値の取得
        float colorChangeTime = float.Parse(datas[1]) * (1.0f / Application.targetFrameRate);
        float colorChangeDelay = float.Parse(datas[2]) * (1.0f / Application.targetFrameRate);
        float colorReturnTime = float.Parse(datas[3]) * (1.0f / Application.targetFrameRate);

        // 色情報をスクリプトから抜き出し、0-1に調整
        Color changeColor = Color.black;
        // Channels are given on a 0 to 255 scale; 255 maps to 1.0. Alpha stays 1 from Color.black.
        changeColor.r = float.Parse(datas[4]) / 255.0f;
        changeColor.g = float.Parse(datas[5]) / 255.0f;
        changeColor.b = float.Parse(datas[6]) / 255.0f;

        // 背景色の高速演出
        EL_Singleton<BGColorTweener>.I.TweenMulBGColorFromDefault(changeColor, colorChangeTime, 0.0f);
        // The return tween starts after the change time plus the delay, so the colour is held for
        // the delay before fading back over the return time.
        EL_Singleton<BGColorTweener>.I.TweenMulBGColorToDefault(changeColor, colorChangeTime + colorChangeDelay, colorReturnTime);
    }

}

//============================================================
/// <summary>
/// 画面効果 共通クラス
/// </summary>
public class AEVListenerBase : MonoBehaviour
{
    #region protected/privateメンバ

    // 自身がもっているサウンド（隠しボイス用）
    protected AudioSource[] m_Audios = null;

    // カメラ
    protected Camera m_Camera = null;

    /// <summary>
    /// Set once a BGCOLOR command asks to keep its colour; OnDestroy then restores the default
    /// background.
    /// </summary>
    private bool m_keepFlagColorBG = false;     // 背景色を一時的に変えているか

    #endregion
    #region ユーザーメソッド

    //値をフックする関数
    protected virtual void OnRecvValueString(string value)
    {
        // Example: "SE-5|CAMSHAKE-50-10" runs EventFuncPlaySE, then EventCameraShake with level
        // 0.5 and 10/30 s.
        if (string.IsNullOrEmpty(value))
            return;

        string[] values = value.Split('|');

        foreach (string functionScriptText in values)
        {
            // Each piece is matched by prefix at index 0, and the first matching branch wins.
            // Pieces with no known prefix are skipped.
            if (functionScriptText.IndexOf("OSE") == 0)
                PlayOwnAudioSource(functionScriptText);
            else if (functionScriptText.IndexOf("SE") == 0)
                EventFuncPlaySE(functionScriptText);
            else if (functionScriptText.IndexOf("USE") == 0)
                EventFuncPlayUniqueSE(functionScriptText);
            else if (functionScriptText.IndexOf("BGCOLOR") == 0)
                EventFuncBgColor(functionScriptText);
            else if (functionScriptText.IndexOf("VOICE") == 0)
                EventVoice(functionScriptText);
            else if (functionScriptText.IndexOf("CAMSHAKE") == 0)
                EventCameraShake(functionScriptText);
            else if (functionScriptText.IndexOf("ACTOBJ") == 0)
                EventActiveObject(functionScriptText);
            else if (functionScriptText.IndexOf("ASYSDATA") == 0)
                EventAppSySData(functionScriptText);
            else if (functionScriptText.IndexOf("SPACTION") == 0)
                EventSpAction(functionScriptText);
            else if (functionScriptText.IndexOf("CAMROTSHAKE") == 0)
                EventCameraShakeRotate(functionScriptText);
        }
    }
    #endregion

    // 自身のサウンドを鳴らす
    private void PlayOwnAudioSource(string scriptText)
    {
        // Field 1 is the child object name; a missing field 1 throws when the array is indexed.
        string[] datas = scriptText.Split(AEVCommon.TOKENMAIN);

        // Only the first source whose object name matches is handled, because of the break.
        foreach (AudioSource _as in m_Audios)
        {
            // 名前に合致するものがいたら再生
            if (datas[1] == _as.gameObject.name)
            {
                // Volume is a percentage; 100 keeps the manager's volume unchanged.
                float volume = 100;
                bool isLoop = false;
                bool isStop = false;

                if (datas.Length > 2)
                {
                    volume = float.Parse(datas[2]);
                }
                if (datas.Length > 3)
                {
                    isLoop = (int.Parse(datas[3]) == 1);
                }
                if (datas.Length > 4)
                {
                    isStop = (int.Parse(datas[4]) == 1);
                }

                if (isStop)
                {
                    _as.Stop();
                }
                else
                {
                    if (EL_Singleton<SoundManager>.GetInstance() != null)
                    {
                        // Names starting with "Voice_" scale by the voice volume, and all others
                        // scale by the SE volume. Example: SE volume 0.8 and field 2 set to 50
                        // give 0.4.
                        if (datas[1].StartsWith("Voice_"))
                        {
                            _as.volume = EL_Singleton<SoundManager>.GetInstance().GetVoiceVolume() * volume / 100.0f;
                        }
                        else
                        {
                            _as.volume = EL_Singleton<SoundManager>.GetInstance().GetSEVolume() * volume / 100.0f;
                        }
                    }

                    // 再生中でなければ再生する
                    if (!_as.isPlaying)
                    {
                        _as.loop = isLoop;
                        // With a volume of 0 the clip is not started at all.
                        if (_as.volume > 0)
                        {
                            _as.Play();
                        }
                    }
                }
                break;
            }
        }
    }


    // SE再生処理
    protected virtual void EventFuncPlaySE(string scriptText)
    {
        // Delegates to the shared parser so subclasses can override this command.
        AEVCommonFunc.PlaySE(scriptText);
    }

    // 背景色を変える処理
    private void EventFuncBgColor(string scriptText)
    {
        string[] datas = scriptText.Split(AEVCommon.TOKENMAIN);
        if (datas.Length <= 0) { return; }

        // 値の取得
        float colorChangeTime = float.Parse(datas[1]) * (1.0f / 30.0f);
        float colorChangeDelay = float.Parse(datas[2]) * (1.0f / 30.0f);
        float colorReturnTime = float.Parse(datas[3]) * (1.0f / 30.0f);

        // 色情報をスクリプトから抜き出し、0-1に調整
        Color changeColor = Color.black;
        changeColor.r = float.Parse(datas[4]) / 255.0f;
        changeColor.g = float.Parse(datas[5]) / 255.0f;
        changeColor.b = float.Parse(datas[6]) / 255.0f;

        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
        if ( gameManager == null ) { return; }

        // 背景色の高速演出
        Hashtable tweenParam = iTween.Hash(
            "from",         gameManager.defaultMulBGColor,
            "to",           changeColor,
            "time",         colorChangeTime,
            "onupdate",     "OnUpdateSendMulBGColor"
        );
        // Tweens from the manager's default colour to the target, writing each step through
        // OnUpdateSendMulBGColor by name.
        iTween.ValueTo(this.gameObject, tweenParam);

        // The literal "0000" in the delay field means the colour is kept: no return tween is
        // queued, and the flag makes OnDestroy restore it. Other values such as "0" still return.
        bool isKeep = (datas[2] == "0000");
        m_keepFlagColorBG |= isKeep;
        if (!isKeep)
        {
            tweenParam = iTween.Hash(
                "from",         changeColor,
                "to",           gameManager.defaultMulBGColor,
                "delay",        colorChangeDelay + colorChangeTime,
                "time",         colorReturnTime,
                "onupdate",     "OnUpdateSendMulBGColor"
            );
            iTween.ValueTo(this.gameObject, tweenParam);
        }
    }

    /// <summary>
    /// Receives each colour value from iTween through the "onupdate" name string, so renaming it
    /// silently breaks the tween.
    /// </summary>
    private void OnUpdateSendMulBGColor(Color col)
    {
        EL_Singleton<GameManager>.GetInstance().mulBGColor = col;
    }

    // ボイス再生
    private void EventVoice(string scriptText)
    {
        string[] datas = scriptText.Split(AEVCommon.TOKENMAIN);
        if (datas.Length <= 0) { return; }
        // Field 1 picks the target and field 2 the voice kind; both must parse as integers.
        int target = int.Parse(datas[1]);
        int kind = int.Parse(datas[2]);
        // Both target values iterate over the enemy list, and enemies whose param is null are
        // skipped.
        if (target == (int)AEVCommon.VOICE_TARGET.NONE)
        {
            // 現存する敵でループ.
            Enemy[] enemyObjectArr = EL_Singleton<EnemyManager>.GetInstance().enemys;
            foreach (Enemy enemy in enemyObjectArr)
            {
                if (enemy.param != null)
                {
                    enemy.Speak((CardVoiceConsts.Kind)kind, true, 0, null);
                }
            }
        }
        //敵
        else if (target == (int)AEVCommon.VOICE_TARGET.ENEMY)
        {
            // 現存する敵でループ.
            Enemy[] enemyObjectArr = EL_Singleton<EnemyManager>.GetInstance().enemys;
            foreach (Enemy enemy in enemyObjectArr)
            {
                if (enemy.param != null)
                {
                    enemy.Speak((CardVoiceConsts.Kind)kind, true, 0, null);
                }
            }
        }
    }

    // ユニークSE再生のテスト
    protected virtual void EventFuncPlayUniqueSE(string scriptText)
    {
        string[] datas = scriptText.Split(AEVCommon.TOKENMAIN);
        if (datas.Length < 2)
            return;

        // Zero or negative IDs are ignored.
        int seid = int.Parse(datas[1]);
        if (seid <= 0)
            return;

        // Pads the ID to four digits, so ID 7 gives "RSE_0007".
        string resourceName = string.Format("RSE_{0,0:D4}", seid);

        AudioClip uniqueSEAudio = null;
        // 未取得の場合
        if (uniqueSEAudio == null)
        {
            // リソースハルダーを確認し、なければ何もしない
            ResourceHolder resourceSeHolder = EL_Singleton<GameManager>.GetInstance().ResourceHolderSe;
            // The command is skipped when there is no holder or it lacks the clip.
            if (resourceSeHolder == null) { return; }  // ワールロードがありえないので

            // ないなら何もしない
            if (!resourceSeHolder.IsContains(resourceName)) { return; }

            // リソースハルダーから取得
            uniqueSEAudio = (AudioClip)resourceSeHolder.Load(resourceName);
        }

        if (uniqueSEAudio != null)
        {
            // Plays the loaded clip once, without looping.
            EL_Singleton<SoundManager>.GetInstance().PlaySE(uniqueSEAudio, false, false, OneShotSE.SE_TYPE.NORMAL);
        }
    }

    // カメラを揺らす
    protected virtual void EventCameraShake(string scriptText)
    {
        string[] datas = scriptText.Split(AEVCommon.TOKENMAIN);
        // Level and time are both required; shorter commands are ignored.
        if (datas.Length < 3)
            return;

        // 大きさ
        float level = float.Parse(datas[1]) / 100.0f;

        // 時間
        float time = float.Parse(datas[2]) * (1.0f / 30.0f);

        // カメラを揺らすテスト
        if (m_Camera != null)
            iTween.ShakePosition(m_Camera.gameObject, iTween.Hash("x", level, "y", level, "islocal", true, "time", time));
    }

    // カメラを揺らす(Rotate版)
    protected virtual void EventCameraShakeRotate(string scriptText)
    {
        string[] splittedScript = scriptText.Split(AEVCommon.TOKENMAIN);

        // Each field is optional and falls back to the default given here when absent. Present
        // fields must parse, or an exception is thrown.
        float timeOut = 0.3f;
        if (splittedScript.Length > 1) { timeOut = float.Parse(splittedScript[1]); }

        float timeIn = 0.3f;
        if (splittedScript.Length > 2) { timeIn = float.Parse(splittedScript[2]); }

        float radian = 0.0f;
        if (splittedScript.Length > 3) { radian = float.Parse(splittedScript[3]); }
        // For example, "CAMROTSHAKE-0.5-0.5-0" still shakes at 15, because 0 falls back to the
        // default.
        if (radian <= 0.0f) { radian = 15.0f; }      // 0以下ならデフォルト値に上書きする

        float uSpeed = 1.0f;
        if (splittedScript.Length > 4) { uSpeed = float.Parse(splittedScript[4]); }

        float vSpeed = 1.0f;
        if (splittedScript.Length > 5) { vSpeed = float.Parse(splittedScript[5]); }

        int loop = 5;
        if (splittedScript.Length > 6) { loop = int.Parse(splittedScript[6]); }

        BattleCameraShaker.EASING easeType = BattleCameraShaker.EASING.Linner;
        // Field 7 is cast straight to the easing enum.
        if (splittedScript.Length > 7) { easeType = (BattleCameraShaker.EASING)int.Parse(splittedScript[7]); }

        QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
        // Without a quiz manager or its battle camera controller, the shake is skipped.
        if (quizManager == null) { return; }

        CameraController cameraController = quizManager.GetBattleCameraController();
        if (cameraController != null)
        {
            cameraController.RequestShakeRotate(timeOut, timeIn, radian, uSpeed, vSpeed, loop, easeType);
        }
    }

    /// <summary>
    /// Empty hook; subclasses can override it to handle "ACTOBJ" commands.
    /// </summary>
    protected virtual void EventActiveObject(string str)
    {

    }

    /// <summary>
    /// Empty hook for "ASYSDATA" commands.
    /// </summary>
    protected virtual void EventAppSySData(string str)
    {

    }

    /// <summary>
    /// Empty hook for "SPACTION" commands.
    /// </summary>
    protected virtual void EventSpAction(string str)
    {

    }

    #region unity methods

    void Start()
    {
        // 自身がもっているサウンド
        if (m_Audios == null)
        {
            // Includes inactive children, so sources on hidden objects can still be matched by
            // name.
            m_Audios = GetComponentsInChildren<AudioSource>(true);
        }

        // カメラ代入
        if (m_Camera == null && EL_Singleton<GameManager>.GetInstance() != null)
        {
            // If GameManager is missing at Start, m_Camera stays null and EventCameraShake does
            // nothing.
            m_Camera = EL_Singleton<GameManager>.GetInstance().BattleCamera;
        }
    }

    // 破棄時の処理
    protected virtual void OnDestroy()
    {
        // 一時的に背景色を変えている場合は戻しておく
        if (EL_Singleton<GameManager>.GetInstance() != null && m_keepFlagColorBG)
        {
            // Restores the default only when a kept colour was set. Colours that tween back on
            // their own need no restore.
            EL_Singleton<GameManager>.GetInstance().mulBGColor = EL_Singleton<GameManager>.GetInstance().defaultMulBGColor;
        }


    }
    #endregion
}

/// <summary>
/// Destroys its own GameObject once the animation clip it started with has finished.
/// </summary>
public class AnimAutoDestroy : MonoBehaviour
{
    string m_clipName = "";

    void Start() {
        // The clip name is cached once, so changing the animation's clip later is not tracked.
        m_clipName = animation.clip.name;
    }

    void Update()
    {
        // Destroys the object when the clip is no longer playing or its time has reached the clip
        // length, whichever comes first.
        if( !animation.IsPlaying(m_clipName) || animation[m_clipName].time >= animation[m_clipName].length )
            Destroy(gameObject);
    }
}
