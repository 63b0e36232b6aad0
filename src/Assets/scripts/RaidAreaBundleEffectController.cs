/*
 * Plays a downloaded animation bundle as a full-screen cutscene, then reports completion and
 * destroys its own GameObject. Setup stores the queue and callback and either ends at once or asks
 * ResourceManager for the asset. The load callback starts a coroutine that fades to black, hides
 * the battle and dialog cameras, moves the UI camera away and plays the bundle. It then restores
 * the cameras, disposes the loaded resources, resumes area BGM and fades back in. Each path that
 * finishes goes through OnActEnd.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RaidAreaBundleEffectController : MonoBehaviour {
	
	private RaidAreaManager.BundleEffectQueue m_bundleEffectQueue;
	private Action m_onEnd;
	
	/// <summary>
	/// Call once right after adding the component; a null queue runs onEnd and destroys this object
	/// within the same call.
	/// </summary>
	public void Setup(RaidAreaManager.BundleEffectQueue queue, Action onEnd) {
		m_onEnd = onEnd;
		m_bundleEffectQueue = queue;
		
		// null check
		if (m_bundleEffectQueue == null) {
			OnActEnd();
		} else {
			_DownloadBundleEffectAct();
		}
	}
	
	/// <summary>
	/// バンドルエフェクトデータのダウンロード  
	/// </summary>
	private void _DownloadBundleEffectAct() {
		// ダウンロードするデータをセットアップ
		var loadCommandList = new List<LoadCommand>();
		// The key built here must match the one rebuilt in _PlaybundleEffect, which uses it to
		// find the asset in the load result.
		string assetName = "eact_" + m_bundleEffectQueue.bundleName;
		loadCommandList.Add(new LoadCommand(assetName, m_bundleEffectQueue.astVer, string.Empty));
		
		if (loadCommandList.Count <= 0) {
			OnActEnd();
			return;
		}
		// The callback runs after loading and starts the coroutine on this component, so
		// destroying the object first stops playback.
		EL_Singleton<ResourceManager>.GetInstance().Load(loadCommandList, delegate (System.Collections.Generic.Dictionary<string, ResourceHolder> loadedResourceList) {
			// ローディング完了後
			StartCoroutine(_PlaybundleEffect(loadedResourceList));
		});
	}
	
	/// <summary>
	/// 実際のエフェクト処理
	/// </summary>
	private IEnumerator _PlaybundleEffect(Dictionary<string, ResourceHolder> loadedResourceList) {
		string assetName = "eact_" + m_bundleEffectQueue.bundleName;
		// A failed or incomplete load ends the act before any fade or camera change, so there is
		// nothing to restore.
		if (loadedResourceList == null || loadedResourceList.Count <= 0 || !loadedResourceList.ContainsKey(assetName)) {
			OnActEnd();	//エフェクト終了
			yield break;
		}
		bool isWait = true;
		GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
		// This world position is captured before the camera is moved so it can be put back after
		// playback.
		Vector3 uiCamOrgPos = gameMgr.UICamera.transform.position;
		// Only when isFade is false for the master layer does it wait out any running fade and
		// then fade to black over 1 second; otherwise it goes straight on.
		if (!EL_Singleton<FaderManager>.GetInstance().isFade(FaderManager.TYPE.MASTER)) {
			while(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) {
				yield return 0;
			}
			isWait = true;
			EL_Singleton<FaderManager>.GetInstance().FadeOut(FaderManager.TYPE.MASTER, 1.0f, Color.black, delegate {
				isWait = false;
			});
			while (isWait) {
				yield return 0;
			}
		}
		EL_Singleton<SoundManager>.GetInstance().StopBGM();
		gameMgr.BattleCamera.gameObject.SetActive(false);
		gameMgr.UICameraDialog.gameObject.SetActive(false);
		// The UI camera is moved to x 5000, y 5000 with its z unchanged, so it no longer frames
		// the UI while the bundle plays at the origin.
		gameMgr.UICamera.transform.position = new Vector3(5000, 5000, uiCamOrgPos.z);
		GameObject bundleObj = (GameObject) Instantiate(loadedResourceList[assetName].Resource);
		Transform trans = bundleObj.transform;
		trans.position = Vector3.zero;
		AnimationBundleController bundleCtrl = null;
		// Inactive children are searched too; only the first Animator gets the controller, and
		// with none the wait is skipped and cleanup follows at once.
		Animator[] animatorList = bundleObj.GetComponentsInChildren<Animator>(true);
		//anim探し
		if (animatorList != null && animatorList.Length > 0) {
			Animator anim = animatorList[0];
			bundleCtrl = anim.gameObject.AddComponent<AnimationBundleController>();
		}
		
		if (bundleCtrl != null) {
			bundleCtrl.gameObject.SetActive(true);
			isWait = true;
			bundleCtrl.Play(delegate {
				isWait = false;
			});
			//再生終了まで待つ
			while (isWait) {
				yield return 0;
			}
		}
		gameMgr.BattleCamera.gameObject.SetActive(true);
		gameMgr.UICameraDialog.gameObject.SetActive(true);
		gameMgr.UICamera.transform.localPosition = uiCamOrgPos;
		// Every holder from this load is disposed before the instance is destroyed.
		if (loadedResourceList != null) {
			foreach (var holder in loadedResourceList.Values) {
				if (holder != null) {
					holder.Dispose();	
				}
			}
			loadedResourceList.Clear();
			loadedResourceList = null;
		}
		if (bundleObj != null) {
			Destroy(bundleObj);
		}
		// Area BGM restarts before the fade-in, so the music is already playing as the screen
		// returns.
		gameMgr.PlayLastAreaBgm();
		isWait = true;
		EL_Singleton<FaderManager>.GetInstance().FadeIn(FaderManager.TYPE.MASTER, 1.0f, Color.black, delegate {
			isWait = false;
		});
		while (isWait) {
			yield return 0;
		}
		OnActEnd();
	}
	
	/// <summary>
	/// 実際の処理が終了
	/// </summary>
	private void OnActEnd() {
		// The callback runs before Destroy, while this object still exists.
		if (m_onEnd != null) {
			m_onEnd();
		}
		Destroy(this.gameObject);
	}
}
