/*
 * Builds a swipeable column of GuildEventQuestList entries, one per quest, and turns touches on
 * the list into presses on those entries. SetQuestData stacks the entries downward and sets the
 * swipe range. OnTouch maps the touch into the quest list camera's viewport and raycasts from
 * there. The other overrides only forward to the base class.
 */
using UnityEngine;
using System.Collections.Generic;

public class PvnOlyQuestListManager : QuestListManager
{
	//Initialize
	public override void Initialize()
	{
		base.Initialize();
	}

	//Setup
	public override void Setup()
	{
		base.Setup();
	}

	protected override void Update()
	{
		base.Update();
	}

	public virtual void SetQuestData(List<QuestDataForPvn> questList, GuildEventQuestList.OnCloseCompleteDelegate onPressedAction)
	{
    // Each entry sits LIST_HEIGHT plus its quest's variable text height below the one before it.
    // For two quests, posY ends at LIST_BASE_Y - (LIST_HEIGHT + h0) - (LIST_HEIGHT + h1), and its
    // absolute value becomes the swipe range.
    float posY = QuestListManager.LIST_BASE_Y;

    for (int i = 0; i < questList.Count; ++i)
    {
      GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuestList"));
      go.transform.parent = m_swipeRoot.transform;
      go.transform.localPosition = new Vector3(LIST_RIGHT, posY, -1.0f);
      go.transform.localScale = Vector3.one;

      GuildEventQuestList temp = go.GetComponent<GuildEventQuestList>();
      QuestData prtData = questList[i];
      temp.Open(i, prtData, onPressedAction, null);
      m_questObjList.Add(go);
      posY -= LIST_HEIGHT + prtData.GetVariableTextSpaceHeight();
    }

    SetupSwipeRange(Mathf.Abs(posY));
	}

	public override void OpenList(float time)
	{
		base.OpenList(time);
	}

	public override void CloseList(float time)
	{
		base.CloseList(time);
	}

	protected override void OnTouch(TouchCollision.TouchParam param)
	{
      // 座標のピクセル値からビューポート座標に変換する
      Vector3 pos = param.pos;

      if (m_ResizeCamera != null)
      {
          // With a resize camera, the rect's width becomes twice the x position of the right
          // letterbox.
          param.hitColl.width = m_ResizeCamera.LetterBoxR.transform.position.x * 2.0f;
      }

      Vector3 leftBottom = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f);
      // The point stored in leftBottom is the middle of the rect, because centerPos and rightTop
      // lie half a size away on either side of it. That makes collSize the full width and height.
      Vector3 centerPos = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f) - new Vector3(param.hitColl.width / 2.0f, param.hitColl.height / 2.0f, 0.0f);
      Vector3 rightTop = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f) + new Vector3(param.hitColl.width / 2.0f, param.hitColl.height / 2.0f, 0.0f);

      // 座標のピクセル値からビューポート座標に変換する
      Vector2 collSize = new Vector2(rightTop.x - centerPos.x, rightTop.y - centerPos.y);
      // A touch at leftBottom gives 0 and a touch half a size away gives ±1, and the next line
      // shifts this into 0..1. With width 640, a touch 160 to the right of leftBottom gives 0.5,
      // then 0.75.
      Vector2 changeVec = new Vector2((pos.x - leftBottom.x) / (collSize.x / 2.0f), (pos.y - leftBottom.y) / (collSize.y / 2.0f));
      changeVec = (changeVec + new Vector2(1.0f, 1.0f)) / 2.0f;
      pos.x = changeVec.x;
      pos.y = changeVec.y;
      pos.z = m_questListCamera.transform.position.z - m_questListCamera.nearClipPlane;
      Ray ray = m_questListCamera.ViewportPointToRay(pos);
      RaycastHit hit;

      //クリック有効ではない(クエスト選択アニメーション中)
      if (!m_pressEnable)
      {
          // While presses are disabled, a hit entry still gets OnPressedBgEx, and no sound plays.
          if (Physics.Raycast(ray, out hit, 1000.0f))
          {
              GuildEventQuestList collisionScript = hit.collider.gameObject.transform.parent.gameObject.GetComponent<GuildEventQuestList>();
              if (collisionScript != null)
              {
                  collisionScript.OnPressedBgEx(null);
              }
          }
      }
      //クリック有効
      else
      {
          if (Physics.Raycast(ray, out hit, 1000.0f))
          {
              GuildEventQuestList collisionScript = hit.collider.gameObject.transform.parent.gameObject.GetComponent<GuildEventQuestList>();
              if (collisionScript != null)
              {
                  //スクロール停止
                  m_swipeBlock = true;
                  m_swipeListCtrl.speed = 0.0f;
                  m_swipeListCtrl.state = QuestListManager.QuestListCtrl.State.IDLE;
                  collisionScript.OnPressedBG(null);
              }
              // This sound plays for any hit, even when the hit object's parent has no
              // GuildEventQuestList.
              SoundManager.GetInstance().PlaySE(SoundManager.SE.Decide);
          }
      }
	}
}
