/*
 * Turns a pointer press on a card cell into either a tap or a drag, and passes each phase to
 * virtual hooks that subclasses override. A press records its start position. Unless drag is
 * locked, the press also starts a coroutine that turns it into a drag once it has been held for
 * TimeToDrag() seconds without the pointer leaving. On release, control goes to the drag, tap or
 * tap-outside hook, and a hit test along +Z decides whether a non-drag release landed on this
 * cell. Helpers also create card icon prefabs from Resources as children of the cell.
 */
using UnityEngine;
using System.Collections;

public class CardCellBase : MonoBehaviour {
	private const float TIME_TO_DRAG = 0.4f;
	public static readonly float DRAGGING_ICON_SCALE = 1.2f;
	/// <summary>
	/// Icon translate animations last as long as the hold needed to start a drag, 0.4 seconds.
	/// </summary>
	public static readonly float TRANSLATE_ANIMATION_TIME = TIME_TO_DRAG;

    public bool IsIgnoreDrag { get; protected set; }
	public bool IsDragging { get; private set; }
	public bool IsEmpty { get { return CurrentInfo == null; } }
	public EditCardInfo CurrentInfo { get; protected set; }
	protected Vector3 m_startPos;
	private Vector3 m_currentPos;
	private bool m_didOut;
	private bool m_isPress;

	#region カードアイコンプレハブContainer
	private readonly string ICON_SET_S = "Prefabs/EditCard/Common/EditCardIconSet";
	private readonly string ICON_SET_L = "Prefabs/EditCard/Common/EditCardIconSetLarge";
	private readonly string ICON_SET_SP = "Prefabs/EditCard/Common/EditCardIconSetWithParamLabel";
	private readonly string ICON_SET_SPA = "Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/EditCardIconSetWithParamAndAwakeLabel";
	#endregion

	public void LockDrag(bool enable) {
		IsIgnoreDrag = enable;
	}

	protected virtual float TimeToDrag() {
		return TIME_TO_DRAG;
	}

	/// <summary>
	/// Resets per-press state before the hooks run, and IsDragging stays false until CheckDrag
	/// succeeds or ForceDrag is called. The coroutine is started by name so that the string-based
	/// StopCoroutine calls in this class can cancel it.
	/// </summary>
	private void OnPressButton(Vector3 pos) {
		IsDragging = false;
		m_didOut = false;
		m_startPos = pos;
		m_currentPos = pos;
		m_isPress = true;
		OnPressStart(pos);
		if(!IsIgnoreDrag) {
			StartCoroutine("CheckDrag");
		}
	}

	private void OnMoveButton(Vector3 pos) {
		m_currentPos = pos;
		if(IsDragging) {
			OnDragging(pos);
		} else {
			OnPressing(pos);
		}
	}

	/// <summary>
	/// OnFirstOut fires once per press, because m_didOut is cleared only by the next press, while
	/// OnOuting fires on every call. Setting m_didOut also makes a running CheckDrag give up.
	/// </summary>
	private void OnOutButton(Vector3 pos) {
		if(!m_didOut) {
			OnFirstOut(pos);
			m_didOut = true;
		}
		OnOuting(pos);
	}

	/// <summary>
	/// m_isPress ignores a release with no matching press, such as a second release or the pause
	/// handler firing while idle. A non-drag release counts as a tap only when the ray from the
	/// release point hits this cell's own GameObject.
	/// </summary>
	private void OnReleaseButton(Vector3 pos) {
		if(!m_isPress) {
			return;
		}
		StopCoroutine("CheckDrag");

		if(IsDragging) {
			OnDragRelese(pos);
		} else {
			GameObject obj = TryRaycast(pos);
			if(obj != null && obj == gameObject) {
				OnPressRelease(pos);
			} else {
				OnPressReleaseOut(pos);
			}
		}
		m_isPress = false;
	}

	#region アプリのバックグラウンドリリースの対応

	/// <summary>
	/// Releasing on pause closes any press still in progress at the last known position, so the
	/// cell does not stay pressed while the app is in the background.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus){
		OnReleaseButton(m_currentPos);
		}
	}

	#endregion


	private void DragStart(Vector3 pos) {
        if(IsIgnoreDrag) {
			return;
		}
		IsDragging = OnTryDragStart(pos);
	}

	/// <summary>
	/// Counts unscaled time, so a changed Time.timeScale does not alter the hold needed. Each frame
	/// tests elapsed time before the out flag. At 60 frames per second with 0.4 seconds, about 25
	/// frames pass before DragStart runs with the original press position, not the current one.
	/// </summary>
	private IEnumerator CheckDrag() {
		float t = 0;
		while(true) {
			yield return null;
			t += Time.unscaledDeltaTime;
			if(t > TimeToDrag()) {
				break;
			}
			if(m_didOut) {
				yield break;
			}
		}

		DragStart(m_startPos);
	}


	protected virtual void OnPressStart(Vector3 pos) {
	}

	protected virtual void OnPressing(Vector3 pos) {
	}

	protected virtual void OnPressRelease(Vector3 pos) {
	}

	protected virtual void OnPressReleaseOut(Vector3 pos) {
	}

	/// <summary>
	/// A subclass returns false to refuse the drag; the press then goes on as a non-drag press.
	/// </summary>
	protected virtual bool OnTryDragStart(Vector3 pos) {
		return true;
	}

	protected virtual void OnDragging(Vector3 pos) {
	}

	protected virtual void OnDragRelese(Vector3 pos) {
	}

	protected virtual void OnFirstOut(Vector3 pos) {
	}

	protected virtual void OnOuting(Vector3 pos) {
	}

	/// <summary>
	/// Starts a drag at once without waiting for the hold, but DragStart still does nothing while
	/// drag is locked.
	/// </summary>
	protected void ForceDrag(Vector3 dragStartPos) {
		if(IsDragging) {
			return;
		}

		StopCoroutine("CheckDrag");
		DragStart(dragStartPos);
	}

	/// <summary>
	/// Returns the first collider hit along +Z from the point, or null on a miss.
	/// </summary>
	protected GameObject TryRaycast(Vector3 rayOrigin) {
		RaycastHit hit = new RaycastHit();
		//レイ（光線）を飛ばして、オブジェクトを判別する
		if(Physics.Raycast(rayOrigin, Vector3.forward, out hit)) {
			return hit.transform.gameObject;
		} else {
			return null;
		}
	}

	protected T TryRaycast<T>(Vector3 rayOrigin) where T : Component {
		GameObject go = TryRaycast(rayOrigin);
		if(go == null) {
			return null;
		}
		return go.GetComponent<T>();
	}

	public virtual bool TryReceive(EditCardInfo info) {
		return false;
	}

	#region カードアイコンprefab生成

	/// <summary>
	/// カードアイコン（素の状態）
	/// </summary>
	protected EditCardIconSet CreateIconSetS(Vector3 positionOffset, float scaleRate = 1f) {
		// Each icon helper loads its prefab path, parents the instance to this cell, places it at
		// the cell's world position plus the offset, and scales X and Y by scaleRate with Z kept
		// at 1.
		GameObject IconSet = GameObject.Instantiate(Resources.Load(ICON_SET_S)) as GameObject;
		IconSet.transform.parent = transform;
		IconSet.transform.position = transform.position + positionOffset;
		IconSet.transform.localScale = new Vector3(scaleRate, scaleRate, 1);

		return IconSet.GetComponent<EditCardIconSet>();
	}

	/// <summary>
	/// カードアイコン（サイズ（SからLへ）、HJからHA文字に変更、マーカーの種類が増えた）
	/// </summary>
	/// <returns>The icon set L.</returns>
	/// <param name="positionOffset">Position offset.</param>
	/// <param name="scaleRate">Scale rate.</param>
	protected EditCardIconSetLarge CreateIconSetL(Vector3 positionOffset, float scaleRate = 1f) {
		GameObject IconSet = GameObject.Instantiate(Resources.Load(ICON_SET_L)) as GameObject;
		IconSet.transform.parent = transform;
		IconSet.transform.position = transform.position + positionOffset;
		IconSet.transform.localScale = new Vector3(scaleRate, scaleRate, 1);

		return IconSet.GetComponent<EditCardIconSetLarge>();
	}

	/// <summary>
	/// カードアイコン（スモールサイズカードアイコンにパラメータを埋め込んだVer）
	/// </summary>
	/// <returns>The icon set SP.</returns>
	/// <param name="positionOffset">Position offset.</param>
	/// <param name="scaleRate">Scale rate.</param>
	protected EditCardIconSetSmallWithParam CreateIconSetSP(Vector3 positionOffset, float scaleRate = 1f) {
		GameObject IconSetWP = GameObject.Instantiate(Resources.Load(ICON_SET_SP)) as GameObject;
		IconSetWP.transform.parent = transform;
		IconSetWP.transform.position = transform.position + positionOffset;
		IconSetWP.transform.localScale = new Vector3(scaleRate, scaleRate, 1);

		return IconSetWP.GetComponent<EditCardIconSetSmallWithParam>();
	}

	protected EditCardIconSetSmallWithParamAndAwake CreateIconSetSPA(Vector3 positionOffset, float scaleRate = 1f) {
		GameObject IconSetWPA = GameObject.Instantiate(Resources.Load(ICON_SET_SPA)) as GameObject;
		IconSetWPA.transform.parent = transform;
		IconSetWPA.transform.position = transform.position + positionOffset;
		IconSetWPA.transform.localScale = new Vector3(scaleRate, scaleRate, 1);

		return IconSetWPA.GetComponent<EditCardIconSetSmallWithParamAndAwake>();
	}

	#endregion
}
