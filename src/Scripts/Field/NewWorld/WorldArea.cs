/*
 * Drives one area button on the world map through a fixed set of exSprite children. Setup places
 * the button at the area's x and y with a fixed z. It hides the button for an index outside
 * area_name or a worldId above 1, and otherwise calls UpdateParts with the saved state.
 * UpdateParts uses the progress state and the release-all conditions to decide which parts show,
 * which icon sprite is used and whether the button is enabled. ChangeStateAnimationStart plays an
 * iTween scale for NEW or JUST_CLEARD, applies the new state as the tween starts, and reports
 * through the completion delegate.
 */
using System;
using UnityEngine;

// エリアマップ内にある、エリア解放する場所に配置するボタンのスクリプト。
public class WorldArea : IWorldArea
{
    // Area の Z 座標は変更しない。
    // AREA_POS_Z の値を変えると Z の表示順が入れ替わってしまうので、
    // それを防ぐため、下記の値に固定している。
    private const float AREA_POS_Z = -50.0f;

	public exSprite sprite_icon;
	public exSprite sprite_name;
    public exSprite sprite_fukidashi;
    public exSprite sprite_state;
	public EX2D_Button button_icon;
	int area_index;
	AreaData area_data;

	/// <summary>
	/// Sprite name prefixes indexed by area index: icons are looked up as prefix_on or prefix_off,
	/// names as prefix_name.
	/// </summary>
	string[] area_name = new string[]{
        "harbor",
        "royal_capital",
        "forest",
        "water",
        "thunder",
        "church",
		"orlandi",
		"ayutara",
		"velta",
		"noctniapolis"
	};

    // エリア解放演出用
    public float event_anim_in_scale;
    /// <summary>
    /// The state tweens wait event_anim_delay seconds, then grow from event_anim_in_scale to 1 over
    /// event_anim_time seconds.
    /// </summary>
    public float event_anim_time;
    public float event_anim_delay;

    #region Delegate
    // エリアボタンが押された時のdelegate
    OnPressDelegate onPressDelegate;
    /// <summary>
    /// Kept until the state tween finishes, then called from OnChangeStateAnimationComplete.
    /// </summary>
    OnChangeStateAnimationCompleteDelegate onChangeStateAnimationCompleteDelegate;
    #endregion Delegate

    // Area の座標を設定したり、エリアの解放・未解放に応じて画像を変更したりするメソッド
    public override void Setup(int _index, AreaData _data, OnPressDelegate _onPressDelegate) 
    {
        area_index = _index;
        area_data = _data;
        onPressDelegate = _onPressDelegate;

        // 絶対座標の指定のため、 base.gameObject.transform.localPosition ではなく、こちらを使用している。
        gameObject.transform.localPosition =
            new Vector3(area_data.x,
                        area_data.y,
                        AREA_POS_Z);

        // The position is set before this check, so hidden buttons still keep their coordinates.
        // Indices 0 to 9 match area_name, and worldId 2 and above are hidden.
        if (_index < 0 || area_name.Length <= _index || 1 < _data.worldId) {
            gameObject.SetActive(false);
            return;
        }

        UpdateParts((Consts.PROGRESS)area_data.state);
    }

    // ワールドマップアトラスの main_01ボタンのスプライトを選択するメソッド
    // (未開放の時は、エリアボタンがグレーで表示される。初期化時に行う。)
    public override void UpdateParts(Consts.PROGRESS state)
    {
        bool isIconObjActive = false;
        bool isNameObjActive = false;
        bool isNewObjActive = false;
        var playerStatus = EL_Singleton<PlayersStatus>.GetInstance();

        // A locked area still shows as open when the tutorial has reached ALL_RELEASE_AREA and the
        // release-all status is ON; both must hold.
        var allReleaseTutorial = (playerStatus.GetTutorialId() >= Consts.TUTORIAL_ID.ALL_RELEASE_AREA);
        var allReleaseFlag     = (UserStatusData.RELEASE_ALLAREA_STATUS.ON == playerStatus.releaseAllAreaStatus);
        var isExceptionAreaOpen = (allReleaseTutorial && allReleaseFlag);

        // States outside the listed cases leave all three flags false.
        switch (state)
        {
            case Consts.PROGRESS.LOCKED:
                isIconObjActive = isExceptionAreaOpen;
				isNewObjActive = false;
				isNameObjActive = isExceptionAreaOpen;
                break;
            case Consts.PROGRESS.NEW:
				isIconObjActive = true;
				isNewObjActive = true;
				isNameObjActive = true;
                break;
            case Consts.PROGRESS.NORMAL:
			case Consts.PROGRESS.JUST_CLEARD:
			case Consts.PROGRESS.CLEARD:
				isIconObjActive = true;
				isNewObjActive = false;
				isNameObjActive = true;
                break;
        }


		// The icon button object is always shown and sprite_fukidashi is always hidden here; only
		// the name and NEW badge follow the flags.
		Utils.DeactivateChildren( button_icon.gameObject, true );
        Utils.DeactivateChildren( sprite_name.gameObject, isNameObjActive );
        Utils.DeactivateChildren( sprite_fukidashi.gameObject, false );
        Utils.DeactivateChildren( sprite_state.gameObject, isNewObjActive );


		// アイコン設定
		string icon_name = area_name[area_index] + "_" + (isIconObjActive ? "on" : "off");

		// The flag picks between the on and off icon, e.g. index 2 in an open state gives
		// forest_on.
		sprite_icon.SetSprite(
			sprite_icon.atlas,
			sprite_icon.atlas.GetIndexByName(icon_name),
			false );

		// Commit applies the new sprite. The button is then enabled only when the icon is in its
		// on form and a press delegate exists.
		sprite_icon.Commit();

		// ボタンの有効・無効設定
		SetButtonEnable (isIconObjActive, state);

		// 名前設定
		if (isNameObjActive)
		{
			// The name sprite is only written while the name is visible, so a hidden name keeps
			// its previous sprite.
			string name = area_name[area_index] + "_name";
			sprite_name.SetSprite(
				sprite_name.atlas,
				sprite_name.atlas.GetIndexByName(name),
				false );

			sprite_name.Commit();
		}
    }

    // ボタンの操作( Buttonプレハブのコンポーネント EX2D_Button の有効／無効状態を切り替える)
    // isEnable : true ( 表示する ユーザーの好きなタイミングで操作できる状態 ( 非アニメーション時は操作可能 ) )
    //            false( 表示しない ユーザーが操作できない状態 ( アニメーション時に操作不能にしておく為に使用 ) )
    public override void SetButtonEnable (bool _isEnable) 
    {
        // Uses the area's saved state rather than the state last shown by UpdateParts.
        this.SetButtonEnable (_isEnable, (Consts.PROGRESS)area_data.state);
    }

    public void SetButtonEnable (bool _isEnable, Consts.PROGRESS state)
    {
        switch (state)
        {
            case Consts.PROGRESS.LOCKED: // 未開放
                {
                    var playerStatus = EL_Singleton<PlayersStatus>.GetInstance();

                    var allReleaseTutorial = (playerStatus.GetTutorialId() >= Consts.TUTORIAL_ID.ALL_RELEASE_AREA);
                    var allReleaseFlag = (UserStatusData.RELEASE_ALLAREA_STATUS.ON == playerStatus.releaseAllAreaStatus);
                    var isExceptionAreaOpen = (allReleaseTutorial && allReleaseFlag);
                    // A locked area is pressable only under the same release-all condition
                    // UpdateParts checks. Every state also needs a press delegate and a true
                    // argument.
                    button_icon.ButtonEnable = (_isEnable == true && onPressDelegate != null && isExceptionAreaOpen);
                }
                break;
            default:
                {
                    button_icon.ButtonEnable = (_isEnable == true && onPressDelegate != null);
                }
                break;
        }
    }

    // エリアボタンが押された時のイベントハンドル
    void OnPressedButton(EX2D_Button button)
    {
        if (onPressDelegate != null)
        {
            // Passes the area data and its index so the receiver can tell which button was
            // pressed.
            onPressDelegate(area_data, area_index);
        }
    }

    // ワールドマップに軌跡が増えていく演出
    public override void ChangeStateAnimationStart (Consts.PROGRESS new_state, OnChangeStateAnimationCompleteDelegate handle)
    {
        onChangeStateAnimationCompleteDelegate = handle;

        switch (new_state) 
        {
        case Consts.PROGRESS.NEW: // 新規解放演出
            {
                // The tween's onstart applies new_state through UpdateParts once the delay ends,
                // so the new look appears as the pop begins. easeInOutBack lets the scale
                // overshoot 1 briefly.
                iTween.ValueTo (gameObject,
                                iTween.Hash ("from", event_anim_in_scale, "to", 1, "time", event_anim_time, "delay", event_anim_delay,
                                             "easetype", iTween.EaseType.easeInOutBack,
                                             "onstart", "OnChangeStateAnimationStart", "onstartparams",  new_state,
                                             "onupdate", "OnChangeStateAnimationNewUpdate", "oncomplete", "OnChangeStateAnimationComplete"));
            } break;
        case Consts.PROGRESS.JUST_CLEARD: // クリア演出
            {
                // Same timing as NEW, but only sprite_fukidashi is scaled.
                iTween.ValueTo (gameObject,
                                iTween.Hash ("from", event_anim_in_scale, "to", 1, "time", event_anim_time, "delay", event_anim_delay,
                                             "easetype", iTween.EaseType.easeInOutBack,
                                             "onstart", "OnChangeStateAnimationStart", "onstartparams", new_state,
                                             "onupdate", "OnChangeStateAnimationClearUpdate", "oncomplete", "OnChangeStateAnimationComplete"));
            } break;
        case Consts.PROGRESS.NORMAL: // 通常イベント演出
        default: // アニメーションなし
            {
                // Completes synchronously, so the handle runs before this method returns.
                OnChangeStateAnimationComplete ();
            } break;
        }
    }

    // アニメーション開始
    void OnChangeStateAnimationStart(Consts.PROGRESS state)
    {
        UpdateParts (state);
    }

    // アニメーション更新 (NEWの状態から、新規解放演出の時)
    void OnChangeStateAnimationNewUpdate(float param)
    {
        // Scales icon, name and NEW badge together, with z kept at 1.
        sprite_icon.gameObject.transform.localScale = new Vector3 (param, param, 1);
        sprite_name.gameObject.transform.localScale = new Vector3 (param, param, 1);
		sprite_state.gameObject.transform.localScale = new Vector3 (param, param, 1);
    }

    // アニメーション更新 (CLEARDの状態から、クリア演出の時)
    void OnChangeStateAnimationClearUpdate(float param)
    {
        sprite_fukidashi.gameObject.transform.localScale = new Vector3 (param, param, 1);
    }

    // アニメーション終了
	void OnChangeStateAnimationComplete()
	{
		if (onChangeStateAnimationCompleteDelegate != null)
		{
			onChangeStateAnimationCompleteDelegate ();
		}
	}

    // レイヤー一括設定
    public override void SetLayer(int layer)
    {
        // Only the root and the four sprite objects change layer; other descendants keep theirs.
        gameObject.layer = layer;

        sprite_icon.gameObject.layer = layer;
        sprite_name.gameObject.layer = layer;
        sprite_fukidashi.gameObject.layer = layer;
        sprite_state.gameObject.layer = layer;
    }
}
