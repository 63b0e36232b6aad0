using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// エンドレスバトルイベントのリザルト. 獲得ポイントとランク、報酬の表示は PointResultBase のとおり.
/// </summary>
public class EndlessBattleEventResult : PointResultBase
{
	[SerializeField] private exSpriteFont m_totalPoint;		// 累計ポイント

	private enum STATE
	{
		STATE_INIT,
		STATE_DISPLAY_GET_POINT_RANK,	// ランク表示
		STATE_COUNT_GET_POINT,			// 獲得ポイントカウント
		STATE_COUNT_TOTAL_POINT,		// 累計ポイントカウント
		STATE_MOVE_GETITEM,				// 報酬獲得
	}

	private STATE m_currentState;

	protected override void Prepare()
	{
		m_preTotalPoint = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;
		m_getPoint.SetActive(false);
		m_totalPoint.text = m_preTotalPoint.ToString();
		m_totalPoint.Commit();

		DownloadImg(new List<string> { m_actScoreQuestData.topIconImg, m_actScoreQuestData.clearGrade }, OnDownloadTextureCompleted);
	}

	private void OnDownloadTextureCompleted()
	{
		SetRendererMainTexture(m_eventIconRenderer, m_actScoreQuestData.topIconImg, true);
		SetRendererMainTexture(m_eventRank, m_actScoreQuestData.clearGrade);

		SetupItemGetParts(() => DownOpeningAssetBundle(OnDownloadAssetsCompleted));
	}

	private void OnDownloadAssetsCompleted()
	{
		if (m_openingEffectDict != null)
		{
			Show();
		}
		else
		{
			m_Bg.SetActive(true);
			EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
			OpenScorePanel();
		}
	}

	protected override void OnStartComplete()
	{
		m_currentState = STATE.STATE_DISPLAY_GET_POINT_RANK;
		m_getPointArea.SetActive(true);
		m_eventRank.gameObject.SetActive(true);
		ScaleAndRotateAnimation(m_eventRank.gameObject, 0.9f, 0.7f, "OnScaleAnimationCompleted");
	}

	private void OnScaleAnimationCompleted()
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
		m_currentState = STATE.STATE_COUNT_GET_POINT;
		m_getPoint.SetActive(true);
		CountAnimation(0, GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_TOTAL_POINT), 0.1f);
	}

	protected override void OnCountAnimationUpdate(int _val)
	{
		exSpriteFont font = (m_currentState == STATE.STATE_COUNT_GET_POINT) ? m_getPointText : m_totalPoint;
		font.text = _val.ToString();
		font.Commit();
	}

	protected override void OnCountAnimationFinish()
	{
		if (m_currentState == STATE.STATE_COUNT_GET_POINT)
		{
			m_currentState = STATE.STATE_COUNT_TOTAL_POINT;
			CountAnimation(m_preTotalPoint, m_actScoreQuestData.totalPoint, 0.3f);
		}
		else
		{
			CheckDialog(OnResultMesaageDialogClosed);
		}
	}

	private void OnResultMesaageDialogClosed()
	{
		m_currentState = STATE.STATE_MOVE_GETITEM;
		m_black.SetActive(true);
		ActiveAllSkipButton(true);
		UpdateGetItem();
	}

	protected override void OnSkipPressed(EX2D_Button button)
	{
		switch (m_currentState)
		{
		case STATE.STATE_DISPLAY_GET_POINT_RANK:
			iTween.Stop(m_eventRank.gameObject);
			m_eventRank.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
			m_eventRank.transform.localRotation = Quaternion.Euler(Vector3.zero);
			OnScaleAnimationCompleted();
			break;
		case STATE.STATE_COUNT_GET_POINT:
			iTween.Stop(gameObject);
			OnCountAnimationUpdate(GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_TOTAL_POINT));
			OnCountAnimationFinish();
			break;
		case STATE.STATE_COUNT_TOTAL_POINT:
			iTween.Stop(gameObject);
			OnCountAnimationUpdate(m_actScoreQuestData.totalPoint);
			OnCountAnimationFinish();
			break;
		case STATE.STATE_MOVE_GETITEM:
			SkipGetItem();
			break;
		}
	}

	protected override void OnRetryButtonPressed(EX2D_Button button)
	{
		if (!m_isAllowExit)
		{
			return;
		}

		GameObject dialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetryDialog"));
		dialogObject.transform.parent = transform;
		dialogObject.transform.localPosition = new Vector3(0f, 0f, -200f);
		dialogObject.GetComponent<RetryDialog>().Request();
	}

	protected override void OnOKPressed(EX2D_Button button)
	{
		if (m_isAllowExit && m_manager != null)
		{
			m_manager.shownScoreDialog();
		}
	}
}
