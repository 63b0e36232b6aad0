/*
 * Keeps registered objects fixed to the camera by parenting them, keyed by string, under a root
 * child of this object, and plays their IN and OUT clips through a CameraAttachObjectAnimationCtrl
 * added at Attach. After an OUT clip, one shared coroutine waits for the clip length and then
 * deactivates that object. Only one deactivation is pending at a time, tracked by
 * m_activeRoutine_Deactivate and m_lastDeactivateTarget. Starting IN cancels the pending wait, an
 * OUT on another object finishes the previous one at once, and OnDisable finishes it immediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// 仕様
/// カメラに吸着するようにオブジェクトの表示を行います。
/// このモノビヘイビアをアタッチしたオブジェクトの子にルートを作り、登録オブジェクトをその下に置くことで、カメラからの相対的なtransformを保ったまま吸着します。
/// 登録オブジェクトにはアニメーション制御コンポーネントを付与し、IN/OUTアニメーションを再生します。
/// OUTアニメーション再生後は、アニメーションの長さだけ待ってから非アクティブにします。
///
public class CameraAttachObjectController : MonoBehaviour
{
	private const string	CAM_ATTACH_OBJ_ROOT_NAME = "CAM_ATTACH_OBJ_ROOT"; 

	private Transform								m_objRootTrans;
	private Dictionary<string, GameObject>			m_objDict = new Dictionary<string, GameObject>(8);
	private Coroutine								m_activeRoutine_Deactivate;
	private GameObject								m_lastDeactivateTarget;
	
	/// <summary>
	/// Awake このモノビヘイビアをアタッチしたオブジェクトを、親とするダミー用子オブジェクトのトランスフォームを生成します。
	/// </summary>
	void Awake()
	{
		// Reuses an existing root child by name, and otherwise creates one with an identity local
		// transform so attached objects keep their offsets relative to this object.
		m_objRootTrans = this.transform.FindChild(CAM_ATTACH_OBJ_ROOT_NAME);
		
		if( m_objRootTrans == null )
		{
			GameObject obj = new GameObject(CAM_ATTACH_OBJ_ROOT_NAME);
			Transform objTrans = obj.transform;
			
			objTrans.parent = this.transform;
			objTrans.localPosition = Vector3.zero;
			objTrans.localScale = Vector3.one;
			objTrans.localRotation = Quaternion.identity;
	
			m_objRootTrans = objTrans;
		}
		
		return;
	}
	
	/// <summary>
	/// OnDisable 非アクティブ化待ちを中断し、対象オブジェクトを非アクティブにする
	/// </summary>
	void OnDisable()
	{
		// Stops the wait and applies its outcome right away, so the target does not stay visible.
		if( m_activeRoutine_Deactivate != null )
		{
			StopCoroutine(m_activeRoutine_Deactivate);
			
			if( m_lastDeactivateTarget != null )
			{
				m_lastDeactivateTarget.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// OnDestroy 破棄のタイミングで登録オブジェクトを破棄する
	/// </summary>
	void OnDestroy()
	{
		// Destroys all registered objects before the root that holds them.
		this.Clear();
		m_objDict = null;
		
		if( m_objRootTrans != null )
		{
			GameObject.Destroy(m_objRootTrans.gameObject);
			m_objRootTrans = null;
		}
	}
	
	/// <summary>
	/// Attach オブジェクトを登録し、ダミー用子オブジェクトの下に配置します
	/// </summary>
	/// <param name="key">対となるキー</param>
	/// <param name="obj">登録するオブジェクト</param>
	public void Attach(string key, GameObject obj) {
		
		if( m_objRootTrans == null ) return;
		
		GameObject work = null;
		// A duplicate key is ignored: the second object is neither reparented nor given an
		// animation component.
		if( m_objDict.TryGetValue(key, out work) )
		{
			//	すでに登録済み
			return;
		}
		
		m_objDict.Add(key, obj);
		
		// Assigning parent keeps the world pose and rewrites the local values, so they are saved
		// here and restored after, giving the object the same offset under the root that it had
		// under its old parent.
		Vector3 localPos = obj.transform.localPosition;
		Vector3 localScl = obj.transform.localScale;
		Quaternion localRol = obj.transform.localRotation;
		
		Transform objTrans = obj.transform;
		objTrans.parent = m_objRootTrans;
		
		objTrans.localPosition = localPos;
		objTrans.localScale = localScl;
		objTrans.localRotation = localRol;
		
		// アニメーション用のコンポーネントをアタッチ
		obj.AddComponent<CameraAttachObjectAnimationCtrl>();
	}
	
	
	
	/// <summary>
	/// SetObjectActive 登録オブジェクトのアクティブを変更する
	/// </summary>
	/// <param name="key">対象オブジェクトのキー</param>
	public void SetObjectActive( string key, bool isActive) {
		
		GameObject obj = null;
		
		if( m_objDict.TryGetValue(key, out obj) )
		{
			obj.SetActive(isActive);			
		}
	}
	
	
	/// <summary>
	/// Remove 登録オブジェクトを破棄する
	/// </summary>
	/// <param name="key">破棄したいオブジェクトのキー</param>
	public void Remove( string key)
	{
		GameObject obj = null;
		
		// The key is removed even if its object has already been destroyed.
		if( m_objDict.TryGetValue(key, out obj) )
		{
			if( obj != null )
			{
				GameObject.Destroy(obj);
				obj = null;
			}
			
			m_objDict.Remove(key);
			return;
		}
		
		return;
	}
	
	
	/// <summary>
	/// Clear 登録されたオブジェクトをすべて破棄する
	/// </summary>
	public void Clear() {
		
		// Keys are copied first, because Remove edits the dictionary and would break an
		// enumeration over it.
		string[] keyList = new string[m_objDict.Keys.Count];
		
		m_objDict.Keys.CopyTo(keyList, 0);
		
		foreach( string key in keyList) {
			
			Remove(key);
		}
	}
	
	/// <summary>
	/// 登録オブジェクトにアタッチしたアニメーションコンポーネントから、INアニメーションを再生する
	/// </summary>
	/// <param name="key">再生するアニメーション</param>
	/// <param name="isForce">INアニメーション再生中のエラー防止フラグ。trueで無条件で再生</param>
	public void PlayAnimation_IN(string key, bool isForce = true)
	{
		CameraAttachObjectAnimationCtrl attachObj = GetAttachedObjComponent(key);
		
		if(attachObj != null)
		{
			// With isForce false, an IN clip that is already running is not restarted.
			if(!isForce && attachObj.IsPlaying(CameraAttachObjectAnimationCtrl.Type.IN)) return;
			
			// OUT後の非アクティブ化待ちを中断し、アクティブにしてから再生する
			if( m_activeRoutine_Deactivate != null )
			{
				// Cancels the pending wait, whatever object it targets, before reactivating this
				// one.
				StopCoroutine(m_activeRoutine_Deactivate);
				m_activeRoutine_Deactivate = null;
			}
			attachObj.gameObject.SetActive(true);

			attachObj.Play(CameraAttachObjectAnimationCtrl.Type.IN);
		}
	}
	
	/// <summary>
	/// 登録オブジェクトにアタッチしたアニメーションコンポーネントから、OUTアニメーションを再生する
	/// </summary>
	/// <param name="key">再生するアニメーション</param>
	public void PlayAnimation_OUT(string key)
	{
		CameraAttachObjectAnimationCtrl attachObj = GetAttachedObjComponent(key);
		
		if(attachObj != null)
		{
			CameraAttachObjectAnimationCtrl.Type type = CameraAttachObjectAnimationCtrl.Type.OUT;
			
			attachObj.Play(type);
			
			// 前回の非アクティブ化待ちを中断し、別オブジェクトなら即座に非アクティブにする
			if( m_activeRoutine_Deactivate != null )
			{
				StopCoroutine(m_activeRoutine_Deactivate);
				
				if( m_lastDeactivateTarget != null && m_lastDeactivateTarget != attachObj.gameObject )
				{
					m_lastDeactivateTarget.SetActive(false);
				}
			}
			
			m_lastDeactivateTarget = attachObj.gameObject;
			// GetLength returns 0 when no OUT clip was found, and then the deactivation follows
			// almost at once.
			m_activeRoutine_Deactivate = this.StartCoroutine(_WaitSecAndDeactivate(attachObj.GetLength(type)));
		}
	}
	
	/// <summary>
	/// GetAttachedObjComponent 登録オブジェクトにアタッチしたアニメーションコンポーネントを返す
	/// </summary>
	/// <returns>アクセスできるアニメーション制御コンポーネント</returns>
	/// <param name="key">アクセスしたいオブジェクトのキー</param>
	private CameraAttachObjectAnimationCtrl GetAttachedObjComponent(string key)
	{
		GameObject tmpDictObj = null;
		
		if( m_objDict.TryGetValue(key, out tmpDictObj) )
		{
			// Returns null for an unknown key.
			return tmpDictObj.GetComponent<CameraAttachObjectAnimationCtrl>();
		}

		return null;
	}

	/// <summary>
	/// 指定秒数後に、対象オブジェクトを非アクティブにする
	/// </summary>
	/// <returns>The sec and deactivate.</returns>
	/// <param name="sec">秒数</param>
	private IEnumerator _WaitSecAndDeactivate(float sec)
	{
		yield return new WaitForSeconds(sec);
		
		// Clears the target after deactivating it, so OnDisable and the next OUT do not act on it
		// again.
		if( m_lastDeactivateTarget != null )
		{
			m_lastDeactivateTarget.SetActive(false);
			m_lastDeactivateTarget = null;
		}
	}
}
