/*
 * Places a gold dungeon area marker on the map and shows its icon, downloading the icon image when
 * none is passed in. If the area data names an extra effect asset, the icon stays hidden until
 * that asset loads and is attached as a child, so the two appear together. A failed effect load
 * asks the player whether to retry or sends the game to the fatal scene. Loaded resources are held
 * until the object is destroyed, and button presses are passed on through OnPress.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class WorldGoldDungeonArea : MonoBehaviour
{
	private const float AREA_POS_Z = -50.0f;

	public const int RESOURCE_DOWNLOAD_SUCCEEDED = 1;
	public const int RESOURCE_DOWNLOAD_FAILED = 0;

	[SerializeField] EX2D_Button m_buttonIcon = null;
	[SerializeField] GameObject m_areaIcon = null;
	private GameObject m_addEventEffect = null;
	private Dictionary<string, ResourceHolder> m_addEventResourceDictionary = null;
	DataRequestAction.GoldDungeonAreaData m_addEffectData = null;
	/// <summary>
	/// Starts with an empty handler so OnPressedButton can raise it when nothing has subscribed.
	/// </summary>
	public event Action OnPress = () => {};

	public void Initialize(DataRequestAction.GoldDungeonAreaData data, Texture2D icon = null)
	{
		// Only x and y come from the data; z is always AREA_POS_Z.
		this.gameObject.transform.localPosition = new Vector3(data.x, data.y, AREA_POS_Z);
		this.gameObject.transform.localScale = Vector3.one;
		if (icon != null)
		{
			m_areaIcon.renderer.material.mainTexture = icon;
		}
		else
		{
			// Hidden until the download callback runs; on a negative result it stays hidden.
			m_areaIcon.SetActive(false);
			string[] linkPath = { VoteUtils.GetEventQuestAreaIconPath(data.ic) + ".png" };
			NetworkRequestManager.GetInstance().requestImagesByPath(linkPath, delegate(int result, Texture2D[] texList)
			{
				if (result < 0)
				{
					return;
				}
				if (texList.Length > 0)
				{
					m_areaIcon.renderer.material.mainTexture = texList[0];
				}

				if (!string.IsNullOrEmpty(data.icAst))
				{
					// Kept so SetupAddEffect can run again on retry and InstantiateAddEffect can
					// rebuild the same lookup key.
					m_addEffectData = data;
					this.SetupAddEffect();
				}
				else
				{
					m_areaIcon.SetActive(true);
				}
			}, 0);
		}
	}

	private void SetupAddEffect()
	{
		string effectFileName = Utils.MakeSkillCutinString(m_addEffectData.icAst);
		List<LoadCommand> list = new List<LoadCommand>();
		// The asset name and its icAstV value make up the load request, and the result is looked
		// up by that same name.
		list.Add(new LoadCommand(effectFileName, m_addEffectData.icAstV, string.Empty));
		EL_Singleton<ResourceManager>.GetInstance().Load(list, this.OnCompleteDownloadResource, null, null);
	}

	private void OnCompleteDownloadResource(Dictionary<string, ResourceHolder> loadedResourceDictionary)
	{
		if (loadedResourceDictionary == null || loadedResourceDictionary.Count <= 0)
		{
			// An answer of 1 retries the whole load; any other answer changes to the FATAL scene.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, 0, delegate(int ret)
			{
				if (ret == 1)
				{
					SetupAddEffect();
				}
				else
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
			}, 0);
			return;
		}
		m_addEventResourceDictionary = loadedResourceDictionary;
		InstantiateAddEffect();
		// Shown even when the lookup finds no effect to instantiate.
		m_areaIcon.SetActive(true);
	}

	private void InstantiateAddEffect()
	{
		if (m_addEventResourceDictionary == null || m_addEventResourceDictionary.Count <= 0)
		{
			return;
		}
		string effectFileName = Utils.MakeSkillCutinString(m_addEffectData.icAst);
		ResourceHolder rcHolder;
		m_addEventResourceDictionary.TryGetValue(effectFileName, out rcHolder);
		if (rcHolder == null)
		{
			return;
		}
		m_addEventEffect = Instantiate(rcHolder.Resource) as GameObject;
		m_addEventEffect.transform.parent = transform;
		m_addEventEffect.transform.localPosition = Vector3.zero;
		m_addEventEffect.transform.localScale = Vector3.one;
	}

	private void OnDestroy()
	{
		// Releases the resources stored by OnCompleteDownloadResource; the field is still null if
		// no effect was loaded.
		ResourceManager.DisposeResourceHolder(ref m_addEventResourceDictionary);
		m_addEventResourceDictionary = null;
	}

	private void OnPressedButton(EX2D_Button button)
	{
		this.OnPress();
	}

	public void SetLayer(int layer)
	{
		this.gameObject.layer = layer;
		m_buttonIcon.gameObject.layer = layer;
		m_areaIcon.gameObject.layer = layer;
	}
}
