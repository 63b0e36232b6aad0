/*
 * Drives a footer UI that shows a formatted score, one large avatar image per avatar id and one
 * change-character button per avatar id. Awake looks up the score text and builds two id-keyed
 * dictionaries from named children, adding the button component to each button child. Callers then
 * set up the buttons from avatar data, switch the selected avatar, toggle buttons and update the
 * score. Each of these looks up buttons or images through the dictionaries, so they need Awake to
 * have run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrowUpAvatarSceneFooter : MonoBehaviour
{
    private exSpriteFont m_scorePoint = null;
	private Dictionary<AvatarData.AvatarId, GameObject> m_bigIconDictionary = null;
	private Dictionary<AvatarData.AvatarId, GrowUpAvatarChangeCharaButton> m_changeCharaDictionary = null;
	
	private static readonly string NAME_POINT_TEXT = "POINT_TEXT";
	private static readonly string NAME_CHANGE_BUTTON_PART = "AVATAR_CHANGE_BUTTON_";
	private static readonly string NAME_AVATAR_CHANGE_BUTTON_PART = "AVATAR_CHANGE_";
	private static readonly string NAME_REGULU = "REGULU";
	private static readonly string NAME_TAISHI = "TAISHI";
	private static readonly string NAME_FALSA = "FALSA";
	private static readonly string NAME_TERRA = "TERRA";
	private static readonly string NAME_ALL = "ALL";
	
	void Awake()
	{
		RegisterObjects();
	}
	
	/// <summary>
	/// Each field is filled only while it is still null, so a second call keeps the objects already
	/// found.
	/// </summary>
	private void RegisterObjects()
	{
		if(m_scorePoint == null)
		{
			m_scorePoint = GrowUpAvatarSceneViewer.SafeFindChildWithAllAndGetComponent<exSpriteFont>(gameObject, NAME_POINT_TEXT);
		}
		
		if(m_bigIconDictionary == null)
		{
			m_bigIconDictionary = GetBigIconDictionaryInChildren(gameObject);
		}
		
		if(m_changeCharaDictionary == null)
		{
			m_changeCharaDictionary = GetChangeCharaDictionaryInChildrenWithAddComponent(gameObject);
		}
	}
	
	/// <summary>
	/// Gives each listed avatar's button its status, push handler and name. Call it after Awake,
	/// since it reads the button dictionary without a null check.
	/// </summary>
	public void InitializeChangeCharaButton(List<AvatarData> avatarDataList, GrowUpAvatarChangeCharaButton.OnPushedDelegate dlgt)
	{
		foreach(AvatarData data in avatarDataList)
		{
			GrowUpAvatarChangeCharaButton button = null;
			// An id with no button ends the whole method, so entries after it in the list are left
			// unconfigured.
			if(!m_changeCharaDictionary.TryGetValue(data.id, out button))
			{
				return;
			}
			
			// 可能であるか無効であるか
			if(data.isActive > 0)
			{
				button.SetStatus(GrowUpAvatarChangeCharaButton.Status.ACTIVE);
			}
			else
			{
				button.SetStatus(GrowUpAvatarChangeCharaButton.Status.DISABLE);
			}
			
			button.SetOnPushedDelegate(dlgt);
			
			button.SetName( data.id );
		}
	}
	
	/// <summary>
	///   アバターindex => アバターgameobject の辞書を作る
	/// </summary>
	private static Dictionary<AvatarData.AvatarId, GameObject> GetBigIconDictionaryInChildren(GameObject obj)
	{
		Dictionary<AvatarData.AvatarId, GameObject> result = new Dictionary<AvatarData.AvatarId, GameObject>();
		
		// The keys are these five fixed ids, and each image is found by a plain child name such as
		// "REGULU".
		result.Add(AvatarData.AvatarId.REGULU, obj.FindChildWithAll(NAME_REGULU));
		result.Add(AvatarData.AvatarId.TAISHI, obj.FindChildWithAll(NAME_TAISHI));
		result.Add(AvatarData.AvatarId.FALSA, obj.FindChildWithAll(NAME_FALSA));
		result.Add(AvatarData.AvatarId.TERRA, obj.FindChildWithAll(NAME_TERRA));
		result.Add(AvatarData.AvatarId.ALL, obj.FindChildWithAll(NAME_ALL));
		
		return result;
	}
	
	/// <summary>
	///   アバターindex => キャラ変更ボタン の辞書を作る
	/// </summary>
	private static Dictionary<AvatarData.AvatarId, GrowUpAvatarChangeCharaButton> GetChangeCharaDictionaryInChildrenWithAddComponent(GameObject obj)
	{
		Dictionary<AvatarData.AvatarId, GrowUpAvatarChangeCharaButton> result = new Dictionary<AvatarData.AvatarId, GrowUpAvatarChangeCharaButton>();
		
		// Each child name is the prefix plus the avatar name, e.g. "AVATAR_CHANGE_" + "REGULU"
		// gives "AVATAR_CHANGE_REGULU".
		result.Add(AvatarData.AvatarId.REGULU, GrowUpAvatarSceneViewer.SafeFindChildWithAllAndAddComponent<GrowUpAvatarChangeCharaButton>(obj, NAME_AVATAR_CHANGE_BUTTON_PART + NAME_REGULU));
		result.Add(AvatarData.AvatarId.TAISHI, GrowUpAvatarSceneViewer.SafeFindChildWithAllAndAddComponent<GrowUpAvatarChangeCharaButton>(obj, NAME_AVATAR_CHANGE_BUTTON_PART + NAME_TAISHI));
		result.Add(AvatarData.AvatarId.FALSA, GrowUpAvatarSceneViewer.SafeFindChildWithAllAndAddComponent<GrowUpAvatarChangeCharaButton>(obj, NAME_AVATAR_CHANGE_BUTTON_PART + NAME_FALSA));
		result.Add(AvatarData.AvatarId.TERRA, GrowUpAvatarSceneViewer.SafeFindChildWithAllAndAddComponent<GrowUpAvatarChangeCharaButton>(obj, NAME_AVATAR_CHANGE_BUTTON_PART + NAME_TERRA));
		result.Add(AvatarData.AvatarId.ALL, GrowUpAvatarSceneViewer.SafeFindChildWithAllAndAddComponent<GrowUpAvatarChangeCharaButton>(obj, NAME_AVATAR_CHANGE_BUTTON_PART + NAME_ALL));
		
		return result;
	}
	
	public void SetScore(int score)
	{
		// Does nothing when Awake did not find the score text.
		if(m_scorePoint == null)
		{
			return;
		}
		
		// The "#,0" format adds group separators and keeps at least one digit, so 1234567 becomes
		// "1,234,567" and 0 becomes "0". The separator follows the current culture.
		m_scorePoint.text = string.Format("{0:#,0}",score);
	}
	
	/// <summary>
	/// Walks every value of the id enum, so the matching id is shown and marked selected while all
	/// others are hidden and reset. The helpers skip ids that have no dictionary entry.
	/// </summary>
	public void SetAvatar(AvatarData.AvatarId id)
	{
		foreach(AvatarData.AvatarId index in System.Enum.GetValues (typeof (AvatarData.AvatarId)))
		{
			if(index == id)
			{
				SetBigIconsActive(index, true);
				SetChangeButtonStatus(index, GrowUpAvatarChangeCharaButton.Status.SELECTED);
			}
			else
			{
				SetBigIconsActive(index, false);
				// 可能であるか無効であるかは、GrowUpAvatarChangeCharaButtonで管理してあるので、Activeを送れば適切なステータスにしてくれる
				SetChangeButtonStatus(index, GrowUpAvatarChangeCharaButton.Status.ACTIVE);
			}
		}
	}
	
	//  きせかえ選択欄でアバターを選択した際、選択したGameObjectのみをActiveにする
	private void SetBigIconsActive( AvatarData.AvatarId id ,bool isActive )
	{
		GameObject obj = null;
		// A missing id is ignored rather than throwing.
		if(!m_bigIconDictionary.TryGetValue(id, out obj))
		{
			return;
		}
		
		obj.SetActive(isActive);
	}
	
	public void SetAllChangeButtonEnabled(bool isActive)
	{
		// Applies the same flag to every enum value; SetActiveChangeButton skips ids that have no
		// button.
		foreach(AvatarData.AvatarId index in System.Enum.GetValues (typeof (AvatarData.AvatarId)))
		{
			SetActiveChangeButton(index, isActive);
		}
	}
	
	public void SetActiveChangeButton(AvatarData.AvatarId id, bool isActive)
	{
		GrowUpAvatarChangeCharaButton button = null;
		if(!m_changeCharaDictionary.TryGetValue(id, out button))
		{
			return;
		}
		
		button.SetActive( isActive );
	}
	
	/// <summary>
	/// Unlike InitializeChangeCharaButton, an unknown id here skips only this one call.
	/// </summary>
	public void SetChangeButtonStatus(AvatarData.AvatarId id, GrowUpAvatarChangeCharaButton.Status status)
	{
		GrowUpAvatarChangeCharaButton button = null;
		if(!m_changeCharaDictionary.TryGetValue(id, out button))
		{
			return;
		}
		
		button.SetStatus(status);
	}
}
