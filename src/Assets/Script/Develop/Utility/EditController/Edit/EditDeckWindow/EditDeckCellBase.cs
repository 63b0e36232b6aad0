/*
 * Base for the deck-editing window's card cells. Entry links a cell to its window and container,
 * and subclasses fill in the virtual Initialize, ConvertCacheContainer and SetForceHide hooks. The
 * icon builders return a dragging-scale icon at once. If its small texture isn't loaded, the icon
 * is initialized later in an image-request callback.
 */
using UnityEngine;

public class EditDeckCellBase : CardCellBase
{
	//============
	//変数の定義
	//============
	protected EditDeckWindow m_window;
	private EditDeckContainerBase m_container;
	
	protected CardIconSetBase dii;

	//============
	//メインメソッド
	//============
	public EditDeckCellBase()
	{
	}

	public void Entry(EditDeckWindow window, EditDeckContainerBase container)
	{
		m_window = window;
		m_container = container;
		
		// Runs after both fields are set, so an override can read m_container when building its
		// own cached form of it.
		ConvertCacheContainer( m_container );
	}

	public void PresetInfo(EditCardInfo info)
	{
		CurrentInfo = info;
	}

	//-----------
	//アイコン操作
	//-----------
	public void SetIconActive(bool b)
	{
		// Cells without an icon set ignore the call.
		if(dii == null)
		{
			return;
		}
		dii.gameObject.SetActive(b);
	}

	public GameObject CreateSimpleIconSetS(EditCardInfo info)
	{
		if(info == null) {
			return null;
		}

		EditCardIconSet icon = CreateIconSetS(Vector3.zero, CardCellBase.DRAGGING_ICON_SCALE);
		if(icon == null) {
			return null;
		}

		if(info.smallTex == null) {
			EL_Singleton<EditCardManager>.GetInstance().RequestImageSmall(new EditCardInfo[]{info}, () => {
				icon.InitializeAsSimple(info);
			});
		} else {
			icon.InitializeAsSimple(info);
		}

		return icon.gameObject;
	}

	public GameObject CreateSimpleIconSetSIncludeMaterialBoxAll(EditCardInfo info)
	{
		if(info == null) {
			return null;
		}

		EditCardIconSet icon = CreateIconSetS(Vector3.zero, CardCellBase.DRAGGING_ICON_SCALE);
		if(icon == null) {
			return null;
		}

		// The material-box-wide search below runs only when this lookup by card ID returns null.
		EditCardInfo boxInfos = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfoByID(0L, info.cardID);
		if(boxInfos != null) {
			if(info.smallTex == null) {
				EL_Singleton<EditCardManager>.GetInstance().RequestImageSmall(new EditCardInfo[]{info}, () => {
					icon.InitializeAsSimple(info);
				});
			} else {
				icon.InitializeAsSimple(info);
			}
		} else {
			EditCardInfo boxInfo = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfoFromMaterialBoxAll(info.cardID);
			if(boxInfo != null) {
				// ボックスのなかからもとめてきた
				var paths = new System.Collections.Generic.List<string>();
				paths.Add(Cards.GetImagePath(info.Original.smallImg));
				NetworkRequestManager.GetInstance().requestImagesByPath(paths, delegate(int result, Texture2D[] textures) {
					// A result below 1 still initializes the icon, only without a texture.
					// Otherwise the first texture is stored on info.smallTex before initializing.
					if(result < 1) {
						icon.InitializeAsSimple(info);
					} else {
						info.smallTex = textures[0];
						icon.InitializeAsSimple(info);
					}
				}, 0, false);
			} else { // MaterialBoxが見つからなかった
				icon.InitializeAsSimple(info);
			}
		}

		return icon.gameObject;
	}

	public virtual void Initialize( EditCardInfo info, CardRefreshContext context = null ) {
	}

	protected virtual void ConvertCacheContainer(EditDeckContainerBase containerBase)
	{
	}

	public virtual void SetForceHide(bool forceHide)
	{
	}
}
