/*
 * Abstract MonoBehaviour contract for an area object. Setup passes it an index, AreaData and a
 * press callback. ChangeStateAnimationStart takes a new PROGRESS state and a parameterless
 * callback to signal completion.
 */
using UnityEngine;

public abstract class IWorldArea : MonoBehaviour {

	public delegate void OnPressDelegate( AreaData areaData, int areaIndex );
	public delegate void OnChangeStateAnimationCompleteDelegate();

	public abstract void Setup(
		int                     index
	,	AreaData                data
	,	IWorldArea.OnPressDelegate   onPressDelegate
	);

	public abstract void SetButtonEnable(
		bool isEnable
	);

	// アニメーション開始
	public abstract void ChangeStateAnimationStart(
		Consts.PROGRESS                    new_state
	,	IWorldArea.OnChangeStateAnimationCompleteDelegate    handle
	);

	public abstract void UpdateParts(
		Consts.PROGRESS state
	);

	public abstract void SetLayer( int layer );
}
