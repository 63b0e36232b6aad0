using UnityEngine;

/*
	図鑑の各シーンの基底 (PictBookManager が起動・フェード・戻るを呼ぶ)
*/
public abstract class IPictBookScene : MonoBehaviour
{
	public enum LoadState
	{
		IDLE = 0,		// 読込み完了
		LOADING,		// 読込み中
	}

	protected LoadState m_loadState = LoadState.IDLE;

	public abstract void initialize();

	public abstract void preLoad();

	public abstract void onFadeInComplete();

	// false を返すと戻る処理をしない
	public abstract bool onBackButtonPressed();

	public bool isLoading()
	{
		return m_loadState == LoadState.LOADING;
	}
}
