using UnityEngine;
using System;


/// <summary>
/// エフェクトのプレハブに置くポストエフェクト設定
/// </summary>
public class PostEffectSetting : MonoBehaviour
{
	/// <summary>
	/// ポストエフェクト1つ分の設定
	/// </summary>
	[Serializable]
	public	class	Data
	{
		public	PostEffectController.TYPE		type = PostEffectController.TYPE.NONE;
		public	Material						material;
		public	PostEffectController.MaskType	maskType = PostEffectController.MaskType.NONE;
		public	bool							enabled = true;
	}


	[SerializeField]
	private	Data[]	m_Datas = new Data[0];


	/// <summary>
	/// プロパティ
	/// </summary>
	public	Data[]	Datas
	{
		get { return m_Datas; }
	}
}
