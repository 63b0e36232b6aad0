using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// イベントクエスト一覧の上に出す戦艦(支援スキル)の表示
/// </summary>
public class BattleShipController : MonoBehaviour
{
    [SerializeField] GameObject m_root;
    [SerializeField] Renderer m_banner;
    [SerializeField] Renderer m_skillImage;
    [SerializeField] SysFontText m_skillName;
    [SerializeField] SysFontText m_skillDirections;
    [SerializeField] SysFontText m_charaMessage;

    BattleShipData m_data;

    /// <summary>
    /// 初期化(画像を読み込んだら onCompleteInitialize)
    /// </summary>
    public void Initialize(BattleShipData data, Action<bool> setUICameraActive, Action onCompleteInitialize)
    {
        m_data = data;

        m_charaMessage.Text = data.charaMessage;
        BattleShipSkillData skillData = data.GetCurrentSelectSkillData();
        m_skillName.Text = (skillData != null) ? skillData.skillName : string.Empty;
        m_skillDirections.Text = (skillData != null) ? skillData.skillDirctions : string.Empty;

        List<string> pathList = new List<string> { data.bannerImagePath };
        if (skillData != null)
        {
            pathList.Add(skillData.imageLongPath);
        }
        NetworkRequestManager.GetInstance().requestImagesByPath(pathList, (int result, Texture2D[] textures) =>
        {
            if (result >= 0 && textures != null)
            {
                if (textures.Length > 0)
                {
                    m_banner.material.mainTexture = textures[0];
                }
                if (textures.Length > 1)
                {
                    m_skillImage.material.mainTexture = textures[1];
                }
            }
            m_skillImage.gameObject.SetActive(skillData != null);
            if (onCompleteInitialize != null)
            {
                onCompleteInitialize();
            }
        });
    }

    /// <summary>
    /// 表示の切り替え
    /// </summary>
    public void PrepareOpen(bool isActive)
    {
        m_root.SetActive(isActive);
    }

    /// <summary>
    /// ルール(Webページ)
    /// </summary>
    void OnPressedRule(EX2D_Button button)
    {
        if (string.IsNullOrEmpty(m_data.ruleUrl))
        {
            return;
        }
        string title = string.IsNullOrEmpty(m_data.ruleTitle) ? GameString.GetString("PVN_EV_RULE") : m_data.ruleTitle;
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
        EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + m_data.ruleUrl, title, true);
    }
}
