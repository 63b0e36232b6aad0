/*
 * Staged skill effect. It moves the window, card, camera and caster portrait into place.
 * SetupAction picks target enemies, swings the camera, and starts a 2 s countdown in _counter. At
 * 1.5 s remaining, Action sends one arcing ball from the caster to each target, with the
 * "OnAttackSlowly" callback. At zero it destroys the balls and returns true. Camera positions
 * change when EnemyManager reports extension enemies.
 */
using System.Collections.Generic;
using UnityEngine;

internal class SpecialSkill_Slowly : SpecialSkill_Base
{
	/// <summary>
	/// Ensures the balls are launched once.
	/// </summary>
	private bool _isBallValid;

	private List<Enemy> _targetList = new List<Enemy>();

	private List<Ball> _ballList = new List<Ball>();

	public SpecialSkill_Slowly(Card card) : base(card)
	{
	}

	protected override void MoveWindowStart()
	{
		MoveWindowStart(true);
	}

	protected override void MoveCardStart()
	{
		MoveCardStart(0.5f, 0.5f, new Vector3(-90f, 1860f, -100f));
		_counter = 0.75f;
	}

	protected override void MoveCameraStart()
	{
		float time = 1.5f;
		iTween.EaseType easetype = iTween.EaseType.easeInOutExpo;
		Vector3 vector = new Vector3(1.8f, 1.18f, -15.3f);
		if (EL_Singleton<EnemyManager>.I.IsExtensionEnemy())
		{
			vector = new Vector3(2.25f, 1.93f, -18.52f);
		}
		// Camera move and rotation share the same 1.5 s duration and easing, and the enemies are
		// rotated over the same span.
		iTween.MoveTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("position", vector, "time", time, "easetype", easetype));
		iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("rotation", new Vector3(13f, 352f, 0f), "time", time, "easetype", easetype));
		EL_Singleton<EnemyManager>.GetInstance().RotateEnemy(0f, 1.5f, easetype);
	}

	protected override Vector3 GetMahoujinPos()
	{
		return new Vector3(0.82f, -0.8f, -10.84f);
	}

	protected override void SetupCharaBigPos()
	{
		// Action re-applies the camera rotation every frame, so the portrait keeps facing the
		// moving camera.
		_card.CardCharaBig.transform.position = new Vector3(0.43080002f, -1.004f, -9.0793f);
		_card.CardCharaBig.transform.rotation = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation;
		_card.CardCharaBig.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
	}

	protected override void SetupAction()
	{
		_targetList = CreateEnemyStatusTargetList();
		float time = 1.25f;
		Vector3 vector = new Vector3(5.3f, 2f, -7.46f);
		if (EL_Singleton<EnemyManager>.I.IsExtensionEnemy())
		{
			vector = new Vector3(8.41f, 1.95f, -12.41f);
		}
		iTween.EaseType easetype = iTween.EaseType.easeInOutExpo;
		iTween.MoveTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("position", vector, "time", time, "easetype", easetype));
		iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("rotation", new Vector3(359.5f, 327.9f, 0f), "time", time, "easetype", easetype));
		_counter = 2f;
	}

	protected override bool Action()
	{
		_card.CardCharaBig.transform.rotation = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation;
		_counter -= Time.deltaTime;
		// Starting from 2, the counter reaches 1.5 after about half a second of frames. That
		// leaves 1.5 s for the balls before cleanup.
		if (!_isBallValid && _counter <= 1.5f)
		{
			using (List<Enemy>.Enumerator enumerator = _targetList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Enemy current = enumerator.Current;
					Ball ball = (Ball)UnityEngine.Object.Instantiate(_card.ball);
					Vector3 vector = _card.CardCharaBig.transform.position + new Vector3(0f, 0f, 0.1f);
					Vector3 vector2 = current.transform.position + new Vector3(0f, 0f, -0.05f);
					// The middle control point is the midpoint raised one unit, which bends the
					// path into an arc.
					Vector3 vector3 = (vector + vector2) * 0.5f;
					Vector3[] value = new Vector3[3]
					{
						vector,
						vector3 + Vector3.up,
						vector2
					};
					// SSParam is stored on the enemy, which is also passed into the ball setup
					// along with the callback name.
					current.TempValue = SSParam;
					ball.Setup(4, value, 0.4f, "OnAttackSlowly", current, _card.gameObject);
					ball.ball.transform.localScale = Vector3.one * 0.5f;
					ball.line.SetWidth(0.5f, 0.5f);
					_ballList.Add(ball);
				}
			}
			_isBallValid = true;
		}
		if (_counter <= 0f)
		{
			// Balls are destroyed at zero whether or not they have arrived.
			using (List<Ball>.Enumerator enumerator2 = _ballList.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					Ball current2 = enumerator2.Current;
					current2.Cleanup();
					UnityEngine.Object.Destroy(current2.gameObject);
				}
			}
			return true;
		}
		return false;
	}
}
