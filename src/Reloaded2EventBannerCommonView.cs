/*
 * Banner that switches between a main view and an avatar view and shows a point total. Awake loads
 * the shared awake-ball prefab once, adds the view components to the MAIN and AVATAR children and
 * fetches the point text. The open methods hide one view and show the other. The static
 * CreateAwakeBall places the balls for both banner views.
 */
using UnityEngine;
using System.Collections.Generic;

// アバター画面で表示するバナー
public class Reloaded2EventBannerCommonView : MonoBehaviour
{
	private const string NAME_MAIN_VIEW 	= "MAIN";
	private const string NAME_AVATAR_VIEW 	= "AVATAR";
	private const string NAME_POINT_TEXT	= "POINT_TEXT";
	
	public enum ViewType
	{
		NONE,
		MAIN,
		AVATAR,
	}
	
	private static GameObject awakeBallPrefab = null;
	
	private Reloaded2EventBannerMainView m_mainView 		= null;
	private Reloaded2EventBannerAvatarView m_avatarView 	= null;
	
	private SysFontText m_pointText 						= null;
	
	void Awake()
	{
		RegisterObjects();
	}
	
	private void RegisterObjects()
	{
		// The prefab is loaded before the views are added because adding a component to an active
		// object runs its Awake at once, and the avatar view's Awake already creates balls from
		// this prefab.
		if(awakeBallPrefab == null)
		{
			awakeBallPrefab = Resources.Load<GameObject>("Prefabs/Card/CardAwakeBall");
		}
		
		if(m_mainView == null)
		{
			m_mainView = SafeFindChildWithAllAndAddComponent<Reloaded2EventBannerMainView>(gameObject, NAME_MAIN_VIEW);
		}
		
		if(m_avatarView == null)
		{
			m_avatarView = SafeFindChildWithAllAndAddComponent<Reloaded2EventBannerAvatarView>(gameObject, NAME_AVATAR_VIEW);
		}
		
		if(m_pointText == null)
		{
			m_pointText = SafeFindChildWithAllAndGetComponent<SysFontText>(gameObject, NAME_POINT_TEXT);
		}
	}
	
	//////////////////////////
	// Static
	//////////////////////////
	public static T SafeFindChildWithAllAndGetComponent<T>(GameObject obj, string key) where T : Component
	{
		// Forwards to the scene viewer's helper, so a missing child gives null here too.
		return GrowUpAvatarSceneViewer.SafeFindChildWithAllAndGetComponent<T>(obj, key);
	}
	
	public static T SafeFindChildWithAllAndAddComponent<T>(GameObject obj, string key) where T : Component
	{
		return GrowUpAvatarSceneViewer.SafeFindChildWithAllAndAddComponent<T>(obj, key);
	}
	
	//////////////////////////
	// Animation
	//////////////////////////
	public void OpenAvatarBanner(AvatarData avatarData)
	{
		// Does nothing unless both views were found.
		if(m_mainView == null || m_avatarView == null)
		{
			return;
		}
		
		m_mainView.Hide();
		m_avatarView.SetAvatarData(avatarData);
		m_avatarView.Appear();
	}
	
	public void OpenMainBanner()
	{
		if(m_mainView == null || m_avatarView == null)
		{
			return;
		}
		
		m_mainView.Appear();
		m_avatarView.Hide();
	}
	
	public void OpenMainBannerImmediately()
	{
		if(m_mainView == null || m_avatarView == null)
		{
			return;
		}
		
		// If the main view is already shown, the avatar view is left as it is.
		if(m_mainView.IsShow)
		{
			return;
		}
		
		// mainの表示だけして終了
		m_mainView.AppearImmediately();
		m_avatarView.HideImmediately();
	}
	
	//////////////////////////
	// Getter
	//////////////////////////
	public ViewType GetCurrentViewType()
	{
		// The main view is checked first, so MAIN wins if both report shown; NONE comes back only
		// when neither is shown.
		if(m_mainView.IsShow)
		{
			return ViewType.MAIN;
		}
		
		if(m_avatarView.IsShow)
		{
			return ViewType.AVATAR;
		}
		
		return ViewType.NONE;
	}
	
	//////////////////////////
	// Setter
	//////////////////////////
	public void SetPoint(int point)
	{
		// Groups thousands with the current culture's separator; with en-US, 1234567 becomes
		// 1,234,567 and 0 stays 0 because of the final 0 placeholder.
		m_pointText.Text = string.Format("{0:#,0}", point);
	}
	
	public void SetAwakeInfo(List<AvatarData> avatarDataList)
	{
		m_mainView.SetAwakeInfo(avatarDataList);
	}
	
	//////////////////////////
	// CreateBall
	//////////////////////////
	public static CardAwakeBall CreateAwakeBall(GameObject obj)
	{
		// The new ball is parented to obj at its origin with unit scale; awakeBallPrefab must
		// already have been loaded by a banner's Awake.
		GameObject inst = (GameObject)Instantiate(awakeBallPrefab);
		inst.transform.parent = obj.transform;
		inst.transform.localPosition = Vector3.zero;
		inst.transform.localScale = Vector3.one;

		return inst.GetComponent<CardAwakeBall>();
	}
}
