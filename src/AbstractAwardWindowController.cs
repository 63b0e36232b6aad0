/*
 * Base class for award window MonoBehaviours. It declares the hooks a concrete window must supply:
 * button presses, opening and closing with completion callbacks, save-data updates, and switching
 * all cameras on or off. It also keeps a shared list of touch buttons that can be enabled or
 * disabled together. Open and close take an Action so the caller can continue once the subclass
 * signals completion, and a nested type pairs one button with one logo entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// アワードウィンドウコントローラ用抽象クラス
/// </summary>
public abstract class AbstractAwardWindowController : MonoBehaviour {
    /// <summary>
    /// ロゴコントローラ
    /// </summary>
    public class LogoController{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_btn"></param>
        /// <param name="_logo"></param>
        public LogoController(AwardUIButton _btn, EventVoteWindowBase.Logo _logo){
            // Both references are stored as given and exposed only through read-only accessors, so
            // the pairing is fixed for the object's lifetime.
            m_uiButton = _btn;
            m_logo     = _logo;
        }
        #region Accessor
        public AwardUIButton UIButton
        {
            get { return m_uiButton; }
        }
        public EventVoteWindowBase.Logo Logo
        {
            get { return m_logo; }
        }
        #endregion

        #region MemberVariable
        /// <summary>
        /// ボタンデータ
        /// </summary>
        protected AwardUIButton      m_uiButton;
        /// <summary>
        /// ロゴデータ
        /// </summary>
        protected EventVoteWindowBase.Logo  m_logo;
        #endregion

    }

    #region MemberVariable
    /// <summary>
    /// Only buttons placed in this list are affected by SetAllButtonEnable and SetAllButtonDisable.
    /// It starts empty, so those calls do nothing until entries are added through AllUIButtons.
    /// </summary>
    private List<AwardUIButton>   m_allUIButtons  = new List<AwardUIButton>();

    protected AwardUIButton       m_backButton;
    protected AwardUIButton       m_currentInfoButton;

    /// <summary>
    /// -1 means no ranking id has been assigned. It stays -1 until a subclass writes the field, and
    /// MyRankingId exposes it read-only.
    /// </summary>
    protected int                 m_myRankingId   = -1;
    protected AssetFileData       m_myAssetFileData;

    #endregion

    #region Accessor
    protected AwardUIButton BackButton
    {
        get { return m_backButton; }
    }
    protected AwardUIButton CurrentInfoButton
    {
        get { return m_currentInfoButton; }
    }
    protected List<AwardUIButton> AllUIButtons
    {
        get { return m_allUIButtons; }
    }
    public int MyRankingId
    {
        get { return m_myRankingId; }
    }
    public AssetFileData MyAssetFileData
    {
        get { return m_myAssetFileData; }
    }
    #endregion
    #region MechanismMethod
    /// <summary>
    /// ボタン押下時処理メソッド
    /// </summary>
    /// <param name="_id"></param>
    public abstract void OnPressedButton(int _id);
    /// <summary>
    /// 戻るボタン押下時処理メソッド
    /// </summary>
    /// <param name="_id"></param>
    public abstract void OnPressedBackButton(int _id);
    /// <summary>
    /// 次ボタン押下時処理メソッド
    /// </summary>
    /// <param name="_id"></param>
    public abstract void OnPressedCurrentInfoButton(int _id);
    /// <summary>
    /// Windowクローズ処理メソッド
    /// </summary>
    protected abstract void OnClose(Action _callback);
    /// <summary>
    /// Windowクローズ時処理
    /// </summary>
    /// <param name="_callback"></param>
    protected abstract void OnCloseComplete(Action _callback);
    /// <summary>
    /// Windowオープン処理メソッド
    /// </summary>
    public abstract void OnOpen(Action _callback);
    /// <summary>
    /// Windowオープン時処理
    /// </summary>
    /// <param name="_callback"></param>
    protected abstract void OnOpenComplete(Action _callback);
    /// <summary>
    /// セーブデータ更新メソッド
    /// </summary>
    protected abstract void UpdateSaveData();
    /// <summary>
    /// 全てのカメラ有効メソッド
    /// </summary>
    public abstract void SetAllCameraEnable();
    /// <summary>
    /// 全てのカメラ無効メソッド
    /// </summary>
    public abstract void SetAllCameraDisable();
    #endregion


    #region Supporter Method
    /// <summary>
    /// 全てのUIボタンを有効にするメソッド
    /// </summary>
    public virtual void SetAllButtonEnable(){
        SwitchAllButtonEnable(true);
    }
    /// <summary>
    /// 全てのUIボタンを無効にするメソッド
    /// </summary>
    public virtual void SetAllButtonDisable(){
        SwitchAllButtonEnable(false);
    }
    /// <summary>
    /// 全てのUIボタンを切り替えるメソッド
    /// </summary>
    /// <param name="_enable"></param>
    protected void SwitchAllButtonEnable(bool _enable){
        // The count is read once before looping, and an empty list runs neither branch. Each
        // button gets EnableTouch or DisableTouch depending on _enable, so the two public wrappers
        // differ only in the flag they pass.
        for(int i=0, max=AllUIButtons.Count; i<max; i++){
            if(_enable){
                AllUIButtons[i].EnableTouch();
            }
            else{
                AllUIButtons[i].DisableTouch();
            }
        }
    }
    #endregion
}
