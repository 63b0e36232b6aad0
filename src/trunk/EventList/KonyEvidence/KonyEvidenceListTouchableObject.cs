/*
 * Builds one tappable tile for the evidence or witness list. After the base setup it hides the
 * base texture and creates a card icon child once. It fills the icon from the data's attributes
 * and rarity, then takes the small image from the area manager's texture cache, or requests a
 * download and applies the image in a completion callback. A tile whose data is not collected gets
 * a grey translucent cover. A press locks the tile and passes it to the callback given to
 * Initialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KonyEvidenceListTouchableObject : KonyTouchableObjectBase
{
	[SerializeField] private exSprite m_CharaCover = null;

	private CardIconBase m_CharaIcon;
	/// <summary>
	/// Mid grey at 50% brightness, with alpha 190/255 (about 0.745), so the icon under an
	/// uncollected cover stays faintly visible.
	/// </summary>
	public readonly Color DEAD_COLOR = new Color(0.5f, 0.5f, 0.5f, (float)(190.0 / 255.0));

	/// <summary>
	/// Initialize this sprite.
	/// </summary>
	/// <param name="_id">array number</param>
	/// <param name="_type">witness or evidence or corner</param>
	/// <param name="_data">evidence data</param>
	public override void Initialize(int _id, KonyEvidenceManager.OBJ_TYPE _type, KonyEventEvidenceData _data, System.Action<KonyTouchableObjectBase> _pressedCallback)
	{
		base.Initialize(_id, _type, _data, _pressedCallback);
		m_texture.SetActive(false);

		// The icon is created only on the first Initialize, so a tile that is initialized again
		// reuses it instead of gaining a second child.
		if (m_CharaIcon == null) {
			m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
			Transform transform = m_CharaIcon.transform;
			transform.parent = base.transform;
			transform.localPosition = Vector3.back;
			transform.localScale = Vector3.one;
		}

		SetupInfo setupInfo = new SetupInfo();
		setupInfo.elem = MyData.mainAttr;
		setupInfo.subElem = MyData.subAttr;
		setupInfo.rarity = MyData.rarity;

		m_CharaIcon.SetupCardIconParam(setupInfo);

		// Without a valid area manager the method returns here, so the icon image, the cover and
		// the collider size are all left unset.
		if (!EL_Singleton<AreaManager>.IsValid())
		{
			return;
		}
		KonyEventAreaManager konyAreaMgr = EL_Singleton<AreaManager>.GetInstance() as KonyEventAreaManager;
	
		// キャラのアイコンダウンロード
		Texture2D tex = null;
		List<string> cacheList = new List<string>();
		string charIconPath = Utils.GetCardIconPath(MyData.smallImg);
		cacheList.Add(charIconPath);
		if (!String.IsNullOrEmpty(charIconPath))
		{
			if (konyAreaMgr.GetTextureFromCache(charIconPath, ref tex))
			{
				m_CharaIcon.RefreshChara(tex);
			}
			else
			{
				// After the download the callback reads the cache again; if the texture is still
				// missing, the icon keeps its attribute-only look.
				System.Action dlCompleteCB = delegate ()
				{
					if (konyAreaMgr.GetTextureFromCache(charIconPath, ref tex))
					{
						m_CharaIcon.RefreshChara(tex);
					}
				};
				konyAreaMgr.ImageDownloadRequest(cacheList, dlCompleteCB);
			}
		}

		SetCover();

		BoxCollider bc = m_button.GetComponent<BoxCollider>();
		if (bc != null)
		{
			// 85 x 85 matches the BUTTON_WIDTH/BUTTON_HEIGHT grid spacing in the list manager, so
			// neighbouring tiles' colliders touch but do not overlap.
			bc.size = new Vector3(85, 85, 0.2f);
		}
	}

	private void SetCover()
	{
		m_CharaCover.gameObject.SetActive(!MyData.isCollect);
		m_CharaCover.color = DEAD_COLOR;
	}

	/// <summary>
	/// Detect pressed button and show dialog activate the events.
	/// </summary>
	protected override void OnButtonPressed()
	{
		// Tiles locked by the list manager during the tutorial, or still waiting for their dialog
		// to close, ignore presses.
		if (IsLocked)
		{
			return;
		}
		SetLock();
		if (m_OnPressedCallback != null)
		{
			m_OnPressedCallback(this);
		}
	}
	
	public override void ResetDefault()
	{
	}
}
