/*
 * Runs a battle view in which the player picks enemies from a selectable set, as a coroutine that
 * moves the battle into the view, waits for the player and then moves everything back. It first
 * waits for earlier motion to settle, then slides the battle UI away, moves enemies, camera and
 * background, and spawns the view's objects. It then polls the selection until a confirm dialog
 * returns 1 or the cancel flag is set. Finally it reverses each movement, closes and destroys the
 * objects, restores the saved state and reports the result and the chosen enemies. Completion is
 * detected by polling for attached iTween components, and the steps share m_selectableEnemyList,
 * m_selectedEnemiesList, m_numMaxCanSelectEnemies and the cancel flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class QuizManager : EL_Singleton<QuizManager>
{
	////////////////////////////////////////////////////////////////////
	#region SelectEnemiesView 関数群

	/// <summary>選択対象となった敵からランダムに1体選択するビューの開始 Coroutine</summary>
	private IEnumerator SelectEnemiesViewRoutine(SelectEnemiesViewParam param)
	{
		// 開始前待機
		while (!IsCompleteMoveObjectsForSelectEnemiesView(GameManager.GetInstance().BattleCamera, null)) yield return null;

		// オブジェクトの移動開始
		Camera movingCamera = MoveObjectsForSelectEnemiesView(param);

		var tweener = BGColorTweener.GetInstance();

		// SelectEnemiesView のオブジェクトを生成
		var objectList = CreateSelectEnemiesViewObject(param, 0.5f);
		// The list is kept in a field as well as locally, so other members can reach the view
		// objects while the coroutine is suspended.
		m_selectEnemiesViewObjects = objectList;

		// 移動&表示の終了を待つ
		while (!IsCompleteMoveObjectsForSelectEnemiesView(movingCamera, objectList)) yield return null;


		// 各フラグの初期化
		InitializeSelectEnemiesView();

		// Result 1 means the selection was confirmed. It stays 0 if the loop breaks before any
		// dialog, and the dialog path can also report 2.
		int result = 0;
		// Leaves on confirmation or cancel. It also breaks when EnemyManager is gone or when the
		// threshold is met with nothing selected.
		while (result != 1 && !m_selectEnemiesViewCancelFlag)
		{
			// EnemyManager インスタンス取得判定
			// NOTE:ビュー待機中にEnemyManagerがDestroyされる可能性もないとはいえないので一応チェックしておく
			if (!EL_Singleton<EnemyManager>.IsValid()) break;


			// 最低本数の選択が完了するまで待機
			int numSelectedEnemies	  = m_selectedEnemiesList.Count;
			bool hasSelectAllEnemies  = (numSelectedEnemies >= m_numMaxCanSelectEnemies);
			// Example: with a maximum of 3 and only 2 selectable enemies, picking both meets this
			// condition, so the dialog still opens.
			bool hasSelectAllTarget   = (numSelectedEnemies >= m_selectableEnemyList.Count); // 選択オブジェクトの数が少なかった場合、全て選択された時点で終了

			if (!hasSelectAllEnemies && !hasSelectAllTarget)
			{
				// まだ必ず選ばなければいけない本数に達していないので待機
				yield return null;
			}
			else
			{
				// 選択されていない場合は終了、選択されている場合は確認ダイアログを出して確定するか判定してもらう
				if (numSelectedEnemies <= 0) break;

				// 結論待ち
				bool   isOpeningConfirmDialog	= true;
				// The dialog's callback ends the wait below and hands its code to the loop through
				// the captured result variable.
				Action<int> onCloseConfirmDialog	= (res) => {
					isOpeningConfirmDialog = false;
					result = res;
				};
				OpenConfirmDialogForSelectEnemies(onCloseConfirmDialog);
				while (isOpeningConfirmDialog) yield return null;

				// Any answer other than 1 drops the whole selection, and the loop goes back to
				// waiting for new picks unless the cancel flag has been set.
				if (result != 1)
				{
					ClearAllSelectedEnemies();
				}
			}
		}

		// オブジェクトの終了開始
		movingCamera = MoveObjectsFromSelectEnemiesView(result, param);

		// SelectEnemiesView のオブジェクトを解除
		CloseAllSelectEnemiesViewObject(objectList, 0.5f);

		// 移動&表示の終了を待つ
		while (!IsCompleteMoveObjectsForSelectEnemiesView(movingCamera, objectList)) yield return null;

		// オブジェクトを破棄
		Utils.SafeDestroyList(ref objectList);


		// 終了処理
		OnCompleteSelectEnemiesViewRoutine(result, param.onCloseSelectEnemiesView);
	}

	/// <summary>選択対象となった敵からランダムに1体選択するビューの開始 オブジェクトを移動させる</summary>
	private Camera MoveObjectsForSelectEnemiesView(SelectEnemiesViewParam param)
	{
		// UIを退け
		HideMoveAllUiInBattle(true, PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION);

		// 敵レイアウト移動
		if (EL_Singleton<EnemyManager>.IsValid() && param != null)
		{
			// Enemies are only moved when a param is given, and it is the param's list, not the
			// field, that is passed.
			EL_Singleton<EnemyManager>.GetInstance().MoveEnemiesForSelectEnemiesView(param.selectableEnemyList, 0.5f);
		}

		// カメラを移動させて選択できる敵を大きく見せる演出を開始
		var camera = PlayCameraForSelectEnemiesView(0.5f);


		// 背景の色を変化させる
		if (EL_Singleton<BGColorTweener>.IsValid() && param != null)
		{
			EL_Singleton<BGColorTweener>.GetInstance().TweenMulBGColorFromDefault(param.backGroundColor, 0.5f, 0f);
		}

		// The camera is returned so the wait loop can tell when its tween has finished; it is null
		// when the camera or EnemyManager was missing.
		return camera;
	}

	/// <summary>選択対象ビューのオブジェクトの移動が全て完了したか</summary>
	private bool IsCompleteMoveObjectsForSelectEnemiesView(Camera movingCamera, List<GameObject> objectList)
	{
		// カメラの移動が完了したか
		if (movingCamera != null)
		{
			// An iTween component still on the camera is taken as a running tween, so the view is
			// not ready yet.
			if (movingCamera.GetComponent<iTween>() != null) return false;
		}

		// Battle画面のUIの移動が完了したか
		if (!IsFinisedAllUiInBattleMove()) return false;


		// 選択対象ビューのUI移動処理が完了したか
		if (!IsFinishedAllEnemySelectViewUIMove(objectList)) return false;


		// 敵オブジェクトの移動完了
		if (EL_Singleton<EnemyManager>.IsValid() && EL_Singleton<EnemyManager>.GetInstance().IsEnemiesTweenRunning()) return false;


		// 背景の色変化が停止したか
		if (BGColorTweener.IsValid())
		{
			iTween iTweenComponent = BGColorTweener.GetInstance().gameObject.GetComponent<iTween>();
			// The background colour tween is judged the same way, by whether an iTween component
			// is still present.
			if (iTweenComponent != null) return false;
		}

		return true;
	}


	/// <summary>選択対象決定ビューシーンへの移行を開始</summary>
	private void InitializeSelectEnemiesView()
	{
		// 選択対象となった敵からランダムに1本選択する状態のフラグを初期化
		m_selectEnemiesViewCancelFlag = false;

		// 選択した敵の情報の初期化
		m_selectedEnemiesList = new List<Enemy>(m_numMaxCanSelectEnemies);
	}

	/// <summary>確認ダイアログの開始</summary>
	private void OpenConfirmDialogForSelectEnemies(Action<int> onCloseConfirmDialog)
	{
		// 未設定の確認
		if (m_selectedEnemiesList == null || m_selectedEnemiesList.Count <= 0)
		{
			// An empty or missing selection is answered at once with 2 and no dialog is shown.
			if (onCloseConfirmDialog != null)
			{
				onCloseConfirmDialog(2);
			}
			return;
		}


		// Only a single selected enemy gets the info dialog, which receives the callback and
		// decides the result.
		if (m_selectedEnemiesList.Count == 1)
		{
			CreateEnemyInfoDialogForSelectedEnemy(m_selectedEnemiesList[0], onCloseConfirmDialog);
		}
		else
		{
			// 2匹以上選択されている場合はキャンセル処理
			if (onCloseConfirmDialog != null)
			{
				// Two or more selected enemies report 2, and the caller then clears them. Example:
				// with a maximum of 3 and 2 picked, the loop clears the picks and waits again.
				onCloseConfirmDialog(2);
			}
		}
	}


	/// <summary>選択対象決定ビューシーンからBattleへの戻りを開始</summary>
	private Camera MoveObjectsFromSelectEnemiesView(int result, SelectEnemiesViewParam param)
	{
		// カメラを戻す
		Camera camera;
		// The camera goes back to the quiz framing only if the backed-up state was Quiz; otherwise
		// it returns to the default position.
		if (state_backup == State.Quiz)
		{
			camera = PlayCameraForQuizStateFromSelectEnemiesView();
		}
		else
		{
			camera = PlayCameraToDefault();
		}


		// UIを元に戻す
		if (IsReturnMoveAllUI(result, param.isReturnBattleUI))
		{
			// The same duration is used for the hide and for this return, so the UI moves out and
			// back at one speed.
			HideMoveAllUiInBattle(false, PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION);
		}


		// 敵のレイアウトをもとに戻す
		if (EL_Singleton<EnemyManager>.IsValid())
		{
			EL_Singleton<EnemyManager>.GetInstance().MoveEnemiesForDefaultView(PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION);
		}


		// 背景の色を元に戻す
		if (EL_Singleton<BGColorTweener>.IsValid())
		{
			EL_Singleton<BGColorTweener>.GetInstance().TweenMulBGColorToDefault(param.backGroundColor, PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION, 0f);
		}

		return camera;
	}

	/// <summary>Battle画面のUIを戻すか判定</summary>
	private bool IsReturnMoveAllUI(int result, bool isReturnBattleUI)
	{
		// 選択が確定しなかった場合はUIを戻す
		if (result != 1) return true;

		// A confirmed selection restores the battle UI only when the param asks for it. Example:
		// result 1 with isReturnBattleUI false leaves the UI hidden.
		return isReturnBattleUI;
	}


	/// <summary>選択対象となった敵からランダムに1体選択するビューの終了処理</summary>
	private void OnCompleteSelectEnemiesViewRoutine(int result, Action<int, Enemy[]> onCloseSelectEnemiesView)
	{
		// 状態を戻す
		SetState(m_backupStateForSelectEnemiesView);


		// ビューで使用していた値の初期化
		List<Enemy> exportList = m_selectedEnemiesList;
		// The selected list is copied into a local before the fields are cleared, so the callback
		// still receives the picks.
		m_selectableEnemyList = null;
		m_selectedEnemiesList = null;
		m_numMaxCanSelectEnemies = 0;

		// 選択終了時コールバック関数が存在する場合は実行する
		if (onCloseSelectEnemiesView != null)
		{
			// The array is built from the local reference, so later changes to the fields do not
			// affect what the callback sees.
			onCloseSelectEnemiesView(result, exportList.ToArray());
		}
	}

	#region カメラ移動
	/// <summary>選択対象となった敵からランダムに1体選択するビューの開始 カメラを敵に寄せる</summary>
	private Camera PlayCameraForSelectEnemiesView(float time)
	{
		Camera camera		= GameManager.GetInstance().BattleCamera;
		// A missing camera or EnemyManager makes this return null, and the completion check then
		// skips the camera test.
		EnemyManager manager	= EL_Singleton<EnemyManager>.GetInstance();

		// Arg Check
		if (camera == null || manager == null) return null;


		// 拡大演出(モーション)
		float endpos       = ENCOUNT_CAMERA_END_POS_Z_EX;


		// カメラをちょっと前に移動させる
		iTween.MoveTo(camera.gameObject, iTween.Hash("position", new Vector3(0.0f, 5.0f, endpos),
													 "islocal" , true,
													 "time" , time,
													 "easetype", iTween.EaseType.easeInOutQuart,
													 "absoluteapply", true));

		// カメラの向きを正面に戻す
		iTween.RotateTo(camera.gameObject, iTween.Hash("rotation", Vector3.zero,
													   "islocal" , true,
													   "time" , time,
													   "absoluteapply", true));


		return camera;
	}


	/// <summary>選択対象決定ビューシーンからQuiz画面に戻る準備を開始</summary>
	private Camera PlayCameraForQuizStateFromSelectEnemiesView()
	{
		// 特技によってはビューのモーション時間を調整する
		float moveTime = PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION;

		// 特殊演出(特技やギミック等)
		if (sSkillCard != null)
		{
			SkillData.Type type = sSkillCard.GetSpecialSkillType();
			// Only these two special skill types shorten the return; every other case keeps
			// PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION.
			if (type == SkillData.Type.Attack	 ||
				type == SkillData.Type.NonAttrAttack	)
			{
				moveTime = 0.5f;
			}
		}

		return PlayCameraForQuizState(moveTime);
	}
	#endregion // カメラ移動


	#region ビューのオブジェクト生成
	/// <summary>選択対象決定ビューシーン で使用するオブジェクトを生成</summary>
	private List<GameObject> CreateSelectEnemiesViewObject(SelectEnemiesViewParam param, float time)
	{
		// All four groups are appended into one list, so closing, waiting and destruction treat
		// every view object alike.
		List<GameObject> list = new List<GameObject>();

		// 背景
		list.AddRange(CreateSelectEnemiesViewBackGround(param.backGroundEffect));

		// バトラーエフェクト
		list.AddRange(CreateSelectableEnemyEffectForSelectEnemiesView(param.selectableEnemyEffect));

		// 3sWindow
		list.AddRange(CreateAnalyze3WindowsForSelectEnemiesView(param.analyzeWindowPrefab, time));

		// キャンセルボタンを開くアニメーションの開始
		list.AddRange(CreateAndPlayAnimationCancelButtonForSelectEnemiesView(time));

		return list;
	}

	/// <summary>選択対象決定ビューシーン で使用する背景エフェクトを生成</summary>
	private List<GameObject> CreateSelectEnemiesViewBackGround(GameObject prefab)
	{
		// A null prefab yields an empty list instead of null, so AddRange in the caller stays
		// valid.
		List<GameObject> result = new List<GameObject>();

		// Arg check
		if (prefab == null) return result;

		// Instantiate
		GameObject prefabInstance = (GameObject)Instantiate(prefab);

		// 親子関係を構築
		prefabInstance.transform.parent	   = GameManager.GetInstance().transform;
		// The instance is parented first and then placed at world origin with unit local scale.
		prefabInstance.transform.position      = Vector3.zero;
		prefabInstance.transform.localScale = Vector3.one;

		// リストに格納
		result.Add(prefabInstance);


		// 生成したオブジェクトを返却
		return result;
	}

	/// <summary>選択対象決定ビューシーン で使用する選択対象の敵のエフェクトを生成</summary>
	private List<GameObject> CreateSelectableEnemyEffectForSelectEnemiesView(GameObject selectableEnemyEffectPrefab)
	{
		List<GameObject> result = new List<GameObject>();

		// Arg check
		if (m_selectableEnemyList == null || selectableEnemyEffectPrefab == null) return result;


		// 選択対象の敵の個数分ループ
		int count = m_selectableEnemyList.Count;
		for (int i = 0; i < count; i++)
		{
			// 敵オブジェクトを取得
			Enemy enemy = m_selectableEnemyList[i];
			// Null enemies are skipped, so this list can be shorter than the selectable list.
			if (enemy == null) continue;


			// Each effect is added without a null check on what InstantiateAndPlayEffect returns.
			result.Add(EnemyManager.InstantiateAndPlayEffect(enemy, selectableEnemyEffectPrefab, -1.0f));
		}

		return result;
	}

	/// <summary>選択対象決定ビューシーン で使用する3s情報ウィンドウを生成</summary>
	private List<GameObject> CreateAnalyze3WindowsForSelectEnemiesView(GameObject windowPrefab, float time)
	{
		var result = new List<GameObject>();

		// Arg check
		if (m_selectableEnemyList == null || windowPrefab == null) return result;


		// 選択対象の敵の個数分ループ
		int count = m_selectableEnemyList.Count;
		for (int i = 0; i < count; i++)
		{
			// 敵オブジェクトを取得
			Enemy enemy = m_selectableEnemyList[i];
			// A null enemy gets no info window, which keeps the windows in step with the effects
			// made above.
			if (enemy == null) continue;


			// 3s情報ウィンドウ生成 -> Battle画面に表示
			GameObject infoWindow = (GameObject)Instantiate(windowPrefab);
			SelectEnemiesViewAnalyze3InfoWindow window = infoWindow.GetComponent<SelectEnemiesViewAnalyze3InfoWindow>();
			// A prefab without the window component is still instantiated, animated and tracked;
			// it is simply left uninitialised.
			if (window != null)
			{
				// Each window is set up with the shared m_deckAnalyzeState, so every window shows
				// the same analysis level.
				window.Initialize(enemy, m_deckAnalyzeState, true);
			}

			// アニメーションの開始
			PlayOpenAnimationForSelectEnemiesViewObject(infoWindow, time);

			// オブジェクトを格納
			result.Add(infoWindow);
		}

		return result;
	}

	/// <summary>選択対象決定ビューシーン で使用するキャンセルボタンの生成・アニメーションの開始</summary>
	private List<GameObject> CreateAndPlayAnimationCancelButtonForSelectEnemiesView(float time)
	{
		var result = new List<GameObject>();

		// キャンセルボタンを生成
		EX2D_Button button = DialogManager.CreateCancelButton(SELECT_ENEMIES_VIEW_CANCEL_BUTTON_LOCAL_POSITION, gameObject, Utils.GetMethodName(OnPressedSelectEnemiesViewCancelButton), true);
		button.ButtonScaleAction = false;


		// 生成したボタンに対してアニメーションの開始
		PlayOpenAnimationForSelectEnemiesViewObject(button.gameObject, time);


		// 生成したオブジェクトを返却
		if (button != null) result.Add(button.gameObject);

		return result;
	}

	/// <summary>オブジェクトを開くアニメーションを開始</summary>
	private static void PlayOpenAnimationForSelectEnemiesViewObject(GameObject obj, float time)
	{
		// Arg Check
		if (obj == null) return;


		// iTweenのアニメーションを終了して初期化
		iTween.Complete(obj);

		// 大きさを初期化
		Vector3 baseLocalScale = obj.transform.localScale;
		// Example: a local scale of (1,1,1) is set to (1,0,1) and then tweened back to y=1, so the
		// object grows vertically from nothing.
		float yScaleTargetValue = baseLocalScale.y;
		baseLocalScale.y        = 0.0f; // 縦幅のスケールを0にしておく
		obj.transform.localScale = baseLocalScale;


		// iTween で実行
		iTween.ScaleTo(obj, iTween.Hash("y", yScaleTargetValue,
										"islocal" , true,
										"time" , time,
										"easetype", iTween.EaseType.easeInOutQuart,
										"absoluteapply", true));
	}


	/// <summary>選択対象決定ビューシーン で使用するオブジェクトの消去アニメーションを開始</summary>
	private void CloseAllSelectEnemiesViewObject(List<GameObject> objectList, float time)
	{
		int objCount = objectList.Count;
		for (int i = 0; i < objCount; i++)
		{
			GameObject obj = objectList[i];
			if (obj == null) continue;


			// Animatorが存在しない場合はiTweenの方で終了処理を行なう
			Animator animator = obj.GetComponentInChildren<Animator>();
			// An object with an Animator anywhere in its children plays the close state; all
			// others shrink by iTween. Only the iTween path is seen by the completion check.
			if (animator == null)
			{
				// Null entries are already skipped above, so this hands the same non-null object
				// to the scale-down tween.
				CloseSelectEnemiesViewObject(objectList[i], time);
				continue;
			}

			// アニメーションの開始
			animator.Play(ON_CLOSE_SELECT_ENEMIES_VIEW_OBJECT_ANIMATION_TRIGGER_NAME);
		}
	}

	/// <summary>オブジェクトを閉じるアニメーションを開始</summary>
	private void CloseSelectEnemiesViewObject(GameObject obj, float time)
	{
		// Arg Check
		if (obj == null) return;


		// iTweenのアニメーションを終了して初期化
		iTween.Complete(obj);


		// iTween で実行
		iTween.ScaleTo(obj, iTween.Hash("y", 0,
										"islocal" , true,
										"time" , time,
										"easetype", iTween.EaseType.easeInOutQuart,
										"absoluteapply", true));
	}
	#endregion // オブジェクトの生成


	/// <summary>選択対象決定ビューシーン で使用するオブジェクトについて更新処理の完了処理</summary>
	private static bool IsFinishedAllEnemySelectViewUIMove(List<GameObject> objectList)
	{
		// A null list counts as finished, which lets the pre-start wait pass null.
		if (objectList == null) return true;


		int count = objectList.Count;
		for (int i = 0; i < count; i++)
		{
			GameObject obj = objectList[i];
			if (obj == null) continue;
			// Inactive objects are ignored, so a hidden object with a leftover iTween cannot stall
			// the wait.
			if (!obj.activeSelf) continue;

			if (obj.GetComponent<iTween>() == null) continue;
			return false;
		}

		return true;
	}

	/// <summary>バトル画面のUIが格納し終えているかチェック</summary>
	private bool IsFinisedAllUiInBattleMove()
	{
		if (AnswerWindow != null)
		{
			// The answer window only blocks the wait while it is active and still has an iTween
			// attached.
			if (AnswerWindow.activeSelf && AnswerWindow.GetComponent<iTween>() != null) return false;
		}


		DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
		if (deckManager != null && deckManager.gameObject.activeSelf)
		{
			if (deckManager.GetComponent<iTween>() != null) return false;
			// The deck counts as finished only when its own tween and the supporter UI move are
			// both done.
			if (!deckManager.IsFinishedExAwakeSupporterUIMove()) return false;
		}

		BattleUI battleUI = GameManager.GetInstance().GetBattleUI();
		if (battleUI != null)
		{
			// The battle UI's attribute icons and continuity counter must also have stopped.
			if (!battleUI.IsFinishedAttributeIconMove()) return false;
			if (!battleUI.IsFinishedCountinuityCollectNumMove()) return false;
		}

		return true;
	}
	#endregion // SelectEnemiesView 関数群

	//////////////////////////////////////////////////////////////////////////////

	#region UI関連

	/// <summary>BattleのUIを隠す</summary>
	public void HideMoveAllUiInBattle(bool isHide, float time, float delay = 0.0f, DeckManager.DeckHideType deckHideType = DeckManager.DeckHideType.OffScreen)
	{
		// Each piece is checked on its own, so a missing manager or UI is skipped while the rest
		// still move.
		if (EL_Singleton<DeckManager>.IsValid()) EL_Singleton<DeckManager>.GetInstance().HideMoveAllUI(isHide, time, delay, deckHideType);
		BattleUI battleUI = GameManager.GetInstance().GetBattleUI();
		if (battleUI != null)						  battleUI.HideMoveAllUI(isHide, time, delay);
		// Field buffs are shown exactly when the UI is not hidden.
		if (EL_Singleton<FieldBuffManager>.IsValid()) EL_Singleton<FieldBuffManager>.GetInstance().SetActiveBuffAll(!isHide);

		HideMoveAnswerWindow(isHide, time);
		HideMoveUIpanel(isHide, time);

	}

	private void HideChainProtection(bool isHide)
	{
		// Only the ChainProtection buff is toggled here, and only when it currently exists.
		if (m_fieldBuffMgr == null) return;

		/* 連撃保護 */
		bool chainProtectionFlg = m_fieldBuffMgr.IsExistsFieldBuff(FieldBuff.BuffType.ChainProtection);
		if (chainProtectionFlg)
		{
			m_fieldBuffMgr.SetActiveBuff(FieldBuff.BuffType.ChainProtection, !isHide);
		}
	}

	public void HideMoveAnswerWindow(bool isHide, float time, float delay = 0.0f)
	{
		// Repeating the current state does nothing, so the stored return position is not passed
		// again to the helper for the same state.
		if (m_isHidingAnswerWindow == isHide) return;

		float targetPosY;
		// Hiding moves the window to local Y -700; showing returns it to the Y held in
		// m_hidingAnswerWindowPreviewLocalPositionY.
		if (isHide) targetPosY = -700.0f;
		else targetPosY = m_hidingAnswerWindowPreviewLocalPositionY;
		// The stored Y is passed by ref so the helper can update it. The hidden flag changes only
		// when the helper returns true, so a failed move can be retried later.
		if (Utils.UIVirticalMoveCommonProcess(AnswerWindow, targetPosY, time, delay, ref m_hidingAnswerWindowPreviewLocalPositionY, true, true))
		{
			m_isHidingAnswerWindow = isHide;
		}
	}

	public void HideMoveUIpanel(bool isHide, float time, float delay = 0.0f)
	{
		// The UI panel uses the same pattern, with its own flag and its own stored Y.
		if (m_isHidingUIPanel == isHide) return;

		float targetPosY;
		if (isHide) targetPosY = -700.0f;
		else targetPosY = m_hidingUIPanelLocalPositionY;
		// The target panel is looked up on each call, so it is whatever GetTargetUIPanel returns
		// at that moment.
		if (Utils.UIVirticalMoveCommonProcess(GetTargetUIPanel(), targetPosY, time, delay, ref m_hidingUIPanelLocalPositionY, true, true))
		{
			m_isHidingUIPanel = isHide;
		}
	}
	#endregion // UI関連
}
