using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 所持している進化素材カードの一覧ダイアログ（素材の種類ごとに切り替え）
/// </summary>
public class MaterialListDialog : MonoBehaviour
{
	/// <summary>
	/// アイコンを列数で並べる配置
	/// </summary>
	public class SettingDisplay
	{
		private const float ICON_SPACE_X = 82.5f;
		private const float ICON_SPACE_Y = 90f;

		public List<Vector3> positionList = new List<Vector3>();
		public Vector3 scale = Vector3.one;

		public SettingDisplay(int count, int columnMax)
		{
			columnMax = Mathf.Max(1, columnMax);
			for (int i = 0; i < count; i++)
			{
				positionList.Add(new Vector3((i % columnMax) * ICON_SPACE_X, -(i / columnMax) * ICON_SPACE_Y, 0f));
			}
		}
	}

	private const float OPEN_TIME = 0.3f;
	private const int DEFAULT_COLUMN_MAX = 5;

	[SerializeField] private GameObject m_window;
	[SerializeField] private GameObject m_iconRoot;		// 素材アイコンを並べる親

	private Dictionary<int, MaterialListData> m_materialListDict = new Dictionary<int, MaterialListData>();
	private System.Action m_onClose;
	private MaterialListDialogInfo.MaterialType m_currentType = MaterialListDialogInfo.MaterialType.Roche;
	private List<GameObject> m_iconList = new List<GameObject>();

	public void OpenAnimation()
	{
		m_window.transform.localScale = Vector3.zero;
		iTween.ScaleTo(m_window, iTween.Hash("scale", Vector3.one, "time", OPEN_TIME, "easetype", iTween.EaseType.easeOutBack));
	}

	public void SetUp(Dictionary<int, MaterialListData> materialListDict, System.Action onClose)
	{
		m_materialListDict = materialListDict ?? new Dictionary<int, MaterialListData>();
		m_onClose = onClose;
		ShowMaterial(m_currentType);
	}

	public void ReSetup(System.Action onClose)
	{
		m_onClose = onClose;
		OpenAnimation();
		ShowMaterial(m_currentType);
	}

	private void ShowMaterial(MaterialListDialogInfo.MaterialType type)
	{
		m_currentType = type;
		foreach (GameObject icon in m_iconList)
		{
			Destroy(icon);
		}
		m_iconList.Clear();

		MaterialListData data;
		if (!m_materialListDict.TryGetValue((int)type, out data) || data == null)
		{
			return;
		}

		SettingDisplay layouter = new SettingDisplay(data.materialDataList.Count, data.columnNum > 0 ? data.columnNum : DEFAULT_COLUMN_MAX);
		List<string> paths = new List<string>();
		List<CardIconBase> charaIcons = new List<CardIconBase>();
		for (int i = 0; i < data.materialDataList.Count; i++)
		{
			MaterialCardData material = data.materialDataList[i];
			GameObject iconRoot = new GameObject("icon");
			iconRoot.transform.parent = m_iconRoot.transform;
			iconRoot.transform.localPosition = layouter.positionList[i];
			iconRoot.transform.localScale = layouter.scale;

			SetupInfo setup = new SetupInfo(material);
			CardIconBase charaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
			charaIcon.transform.parent = iconRoot.transform;
			charaIcon.transform.localPosition = Vector3.zero;
			charaIcon.SetupCardIconParam(setup, null, null);

			CardIconAppend append = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
			append.transform.parent = iconRoot.transform;
			append.transform.localPosition = new Vector3(0f, 0f, -1f);
			CardIconAppend.OptionParam option = new CardIconAppend.OptionParam();
			option.isRarityIconEnabled = true;
			option.isMaterialBoxEnable = true;
			append.SetupOption(option, setup.rarity, setup.elem);
			append.SetMaterialBoxCountLabel(true, material.count);

			m_iconList.Add(iconRoot);
			if (!string.IsNullOrEmpty(material.image))
			{
				paths.Add(Cards.GetImagePath(material.image));
				charaIcons.Add(charaIcon);
			}
		}

		if (paths.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestImagesByPath(paths.ToArray(), (result, textureArray) =>
			{
				if (this == null || result < 0 || m_currentType != type)
				{
					return;
				}
				for (int i = 0; i < textureArray.Length && i < charaIcons.Count; i++)
				{
					charaIcons[i].RefreshChara(textureArray[i]);
				}
			});
		}
	}

	// 素材の種類ボタン（ButtonID は MaterialListDialogInfo.ButtonIndex）
	private void OnPressTypeButton(EX2D_Button button)
	{
		ShowMaterial((MaterialListDialogInfo.MaterialType)(button.ButtonID + 1));
	}

	private void OnPressCloseButton(EX2D_Button button)
	{
		if (m_onClose != null)
		{
			m_onClose();
		}
	}
}
