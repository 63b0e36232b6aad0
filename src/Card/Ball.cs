using System;
using UnityEngine;

//-------------------------------------------------------------------
// カードから飛ぶ球(攻撃・回復・スキルの軌跡)
// 経路を移動し終えたら、対象へ完了メッセージを送る.
//-------------------------------------------------------------------
public class Ball : MonoBehaviour
{
	//!< 軌跡の頂点数.
	public enum Route
	{
		BALL = 4,
	}

	//!< Setup の第1引数(線の頂点数)に使う定数.
	public static class TYPE
	{
		//!< 通常の(パーティ・システム用の)ライン.
		public const int ORDINARY_SYS_PARTY = (int)Route.BALL;
	}

	public GameObject ball;
	public LineRenderer line;

	public int lineVertexNum = 4;
	public int contructDamage = -1;
	public int damageAttr = -1;
	public int displayAttr = -1;
	public bool forceParticle = false;
	public bool isEnd = false;

	protected object completeParam = null;
	private Vector3[] posOld;
	private string m_callbackName = string.Empty;
	private GameObject m_target;

	private string m_awayCallbackName = string.Empty;
	private Action m_awayCallback;

	//!< isPersistent: true の球(カードのジャンルライン、レイドのパネル変更球)は到着後も使い回すので、球は自分では破棄しない(持ち主が破棄する).
	public void Setup(int vertex_num, Vector3[] path, float time, string callbackName = "", object param = null, GameObject target = null, bool isPersistent = false, int attr = -1)
	{
		m_callbackName = callbackName;
		completeParam = param;
		m_target = target;
		m_awayCallbackName = string.Empty;
		m_awayCallback = null;

		if (attr >= 0)
		{
			displayAttr = attr;
			SetLineColorsByAttr(attr);
		}

		Utils.DeactivateChildren(gameObject, true);

		ball.transform.position = path[0];
		ball.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, 1), new Vector3(0, 1, 0));

		iTween.MoveTo(ball.gameObject, iTween.Hash(new object[]{"path", path,
										"movetopath", true,
										"time", time,
										"easetype", iTween.EaseType.easeInOutQuad,
										"onupdate", "OnUpdate",
										"onupdatetarget", this.gameObject,
										"oncomplete", "OnComplete",
										"oncompletetarget", this.gameObject,
										"absoluteapply", true,
										"absolutecomplete", true}));
		lineVertexNum = vertex_num;

		if (lineVertexNum > 0)
		{
			line.SetVertexCount(lineVertexNum);
			for (int i = 0; i < lineVertexNum; ++i)
			{
				line.SetPosition(i, path[0]);
			}

			posOld = new Vector3[lineVertexNum - 1];
			for (int i = 0; i < lineVertexNum - 1; ++i)
			{
				posOld[i] = path[0];
			}
		}

		isEnd = false;
	}

	//!< 到着時に、完了メッセージより先に awayCallbackName で callback を完了メッセージの送り先(target)へ渡す.
	public void SetupWithCallBack(int vertex_num, Vector3[] path, float time, string callbackName, GameObject param, string awayCallbackName, Action callback, GameObject target, bool isPersistent, int attr)
	{
		Setup(vertex_num, path, time, callbackName, param, target, isPersistent, attr);
		m_awayCallbackName = awayCallbackName;
		m_awayCallback = callback;
	}

	//!< 攻撃球: 到着時に自身を完了パラメータとして送る.
	public void SetupAttack(int vertex_num, Vector3[] path, float time, string callbackName, Ball param, GameObject target, bool isPersistent, int attr)
	{
		Setup(vertex_num, path, time, callbackName, param, target, isPersistent, attr);
		damageAttr = attr;
	}

	public void OnUpdate()
	{
		if (line == null || lineVertexNum <= 0)
		{
			return;
		}

		int i = 0;
		for (i = 0; i < lineVertexNum - 1; ++i)
		{
			line.SetPosition(i, posOld[lineVertexNum - 2 - i]);
		}
		line.SetPosition(lineVertexNum - 1, ball.transform.position);

		for (i = lineVertexNum - 2; i > 0; --i)
		{
			posOld[i] = posOld[i - 1];
		}
		posOld[0] = ball.transform.position;
	}

	void OnComplete()
	{
		Utils.DeactivateChildren(gameObject, false);

		if (m_target != null && !string.IsNullOrEmpty(m_awayCallbackName))
		{
			m_target.SendMessage(m_awayCallbackName, m_awayCallback, SendMessageOptions.DontRequireReceiver);
		}

		isEnd = true;

		if (m_target != null && !string.IsNullOrEmpty(m_callbackName))
		{
			m_target.SendMessage(m_callbackName, completeParam, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void Cleanup()
	{
		if (ball != null)
		{
			Destroy(ball);
			ball = null;
		}

		if (line != null)
		{
			Destroy(line.gameObject);
			line = null;
		}
	}

	void OnDestroy()
	{
		Cleanup();
	}

	private void SetLineColorsByAttr(int attr)
	{
		if (line == null)
		{
			return;
		}
		switch (attr)
		{
			case 0: line.SetColors(Card.LINECOLOR_F_BEGIN, Card.LINECOLOR_F_END); break;
			case 1: line.SetColors(Card.LINECOLOR_W_BEGIN, Card.LINECOLOR_W_END); break;
			case 2: line.SetColors(Card.LINECOLOR_T_BEGIN, Card.LINECOLOR_T_END); break;
			case 3: line.SetColors(Card.LINECOLOR_D_BEGIN, Card.LINECOLOR_D_END); break;
			case 4: line.SetColors(Card.LINECOLOR_L_BEGIN, Card.LINECOLOR_L_END); break;
		}
	}

	public bool IsEnd
	{
		get { return isEnd; }
		set { isEnd = value; }
	}
}

//!< 球の軌跡の頂点数.
public static class Bullet
{
	public const int LIFE = (int)Ball.Route.BALL;
}
