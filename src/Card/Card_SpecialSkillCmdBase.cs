using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// 時間指定のコマンドで演出を進めるスペシャルスキルの基底
//-------------------------------------------------------------------
public partial class Card : Character
{
	public abstract class SpecialSKill_CmdBase : SpecialSkill_Base
	{
		public delegate void SpSkillDelegateAction();

		//!< 発動時間になったら実行する処理.
		public class SpCommand
		{
			public SpSkillDelegateAction funcAction;

			public float invokeTime;
		}

		//!< 演出開始からの経過時間.
		protected float m_actionTime = 0f;

		//!< コマンドリスト.
		protected List<SpCommand> m_commandList = new List<SpCommand>();

		//!< 演出のルートオブジェクト.
		protected GameObject m_rootEffectObject;

		protected SpecialSKill_CmdBase(Card card) : base(card)
		{
			this.Initialize(card);
		}

		protected virtual void Initialize(Card card)
		{
			PreCalculate(card);
			CreateCommandList();
		}

		//!< コマンド作成前の計算.
		protected virtual void PreCalculate(Card card)
		{
		}

		//!< コマンド作成.
		protected virtual void CreateCommandList()
		{
		}

		public override void Update()
		{
			base.Update();
			UpdateCommand();
		}

		protected void UpdateCommand()
		{
			if (IsWaitEffectState())
			{
				return;
			}
			m_actionTime += Time.deltaTime;
			List<SpCommand> list = new List<SpCommand>();
			for (int i = 0; i < m_commandList.Count; i++)
			{
				SpCommand command = m_commandList[i];
				if (m_actionTime < command.invokeTime)
				{
					continue;
				}
				if (command.funcAction != null)
				{
					command.funcAction();
				}
				list.Add(command);
			}
			foreach (SpCommand item in list)
			{
				m_commandList.Remove(item);
			}
		}

		protected override bool Action()
		{
			return m_commandList.Count <= 0;
		}

		protected override void SetupAction()
		{
		}

		protected override void MoveWindowStart()
		{
			MoveWindowStart(true);
		}

		protected override void MoveCardStart()
		{
		}

		protected override void MoveCameraStart()
		{
		}

		protected override void UpdateMoveCard()
		{
			SetState(State.Mahoujin);
		}

		protected override void SetupSummon()
		{
			SetState(State.Summon);
		}

		protected override void UpdateSummon()
		{
			SetState(State.Attack);
		}

		//!< アニメーションイベント(SPACTION)をこのスキルへ送る.
		protected void SetupAEVListener(GameObject obj)
		{
			if (obj == null)
			{
				return;
			}
			SpSkillAEVListener listener = obj.GetComponent<SpSkillAEVListener>();
			if (listener == null)
			{
				listener = obj.AddComponent<SpSkillAEVListener>();
			}
			listener.Attach(this, obj);
		}

		//!< 戦闘UIを画面外へ.
		protected void EscapeBattleUI(float time)
		{
			guiCameraDefaultSize = EL_Singleton<EX2D_GUIController>.GetInstance().GUICamera.orthographicSize;
			iTween.ValueTo(_card.gameObject, iTween.Hash("from", guiCameraDefaultSize, "to", guiCameraDefaultSize * m_ssRareOrtho, "time", time, "easetype", iTween.EaseType.easeInQuad, "onupdate", "OnUpdateUICameraRemove", "absoluteapply", true));
		}

		//!< 戦闘UIを元の位置へ.
		protected void ReturnBattleUI(float time)
		{
			iTween.ValueTo(_card.gameObject, iTween.Hash("from", guiCameraDefaultSize * m_ssRareOrtho, "to", guiCameraDefaultSize, "time", time, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnUpdateUICameraRemove", "absoluteapply", true));
		}

		protected void ChangeBgColor(Color fromColor, Color toColor, float finishTime, string onCompleteName = "dummy")
		{
			iTween.ValueTo(_card.gameObject, iTween.Hash("from", fromColor, "to", toColor, "time", finishTime, "onupdate", "OnUpdateSendMulBGColor", "oncomplete", onCompleteName, "oncompletetarget", _card.gameObject, "absoluteapply", true, "absolutecomplete", true));
		}

		protected void ReturnBgColor(Color fromColor, float finishTime, float delayTime = DEFAULT_RETURN_WAIT_TIME)
		{
			iTween.ValueTo(_card.gameObject, iTween.Hash("from", fromColor, "to", EL_Singleton<GameManager>.GetInstance().defaultMulBGColor, "delay", finishTime, "time", delayTime, "onupdate", "OnUpdateSendMulBGColor", "absoluteapply", true));
		}

		public override void OnSoftwareReset()
		{
			for (int i = 0; i < m_commandList.Count; i++)
			{
				m_commandList[i].invokeTime = float.MaxValue;
			}
			base.OnSoftwareReset();
		}
	}
}
