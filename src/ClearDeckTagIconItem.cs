/*
 * Fills one row of the tag dialog. It looks up the explanation text for a tag and shortens it with
 * "..." while the text object's y scale stays above 50. It then places an instance of the given
 * icon prefab under the icon parent, which shows the same tag and is moved to the Dialog layer.
 */
using UnityEngine;

public class ClearDeckTagIconItem : MonoBehaviour
{
    [SerializeField]
    protected SysFontText m_sysFontText;
    [SerializeField]
    private GameObject m_tagIconParent;
    
    public void SetItem(Object tagIconObject, ClearDeckData.TAG_TYPE tagType)
    {
        int margin = 2;
        string baseText = string.Empty;

        // Tags past the end of the key table get empty text instead of an index error.
        if (tagType < (ClearDeckData.TAG_TYPE)ClearDeckData.ICON_DETAIL_EXPLAANTION_KEY.Length)
        {
            baseText = GameString.GetString(ClearDeckData.ICON_DETAIL_EXPLAANTION_KEY[(int)tagType]);
        }

        int frameStr = baseText.Length;
        string textName = baseText;

        m_sysFontText.Text = textName;
        m_sysFontText.UpdateText();
        
        // The y scale after UpdateText serves as the measure of the rendered height. Each pass
        // keeps one fewer character: for 20 characters the first try keeps 18 plus "...", the next
        // 17, and so on.
        while (m_sysFontText.transform.localScale.y > 50f)
        {
            textName = baseText.Substring(0, frameStr - margin) + "...";
            m_sysFontText.Text = textName;
            m_sysFontText.UpdateText();

            margin++;

            // Once margin reaches the full length, shortening stops and the unshortened text is
            // put back.
            if (margin >= frameStr)
            {
                m_sysFontText.Text = baseText;
                break;
            }
        }

        // タグアイコンの生成
        if(tagIconObject != null){
            GameObject obj = Instantiate(tagIconObject ) as GameObject;
            Transform rocketTransform = obj.transform;
            rocketTransform.parent = m_tagIconParent.transform;
            rocketTransform.InitTransform();

            // The icon is moved one unit toward the viewer (local z = -1), in front of its parent.
            rocketTransform.localPosition = Vector3.back;

            ClearDeckTagIcon tagIcon = obj.GetComponent<ClearDeckTagIcon>();
            if (tagIcon != null)
            {
                tagIcon.SetupIcon(tagType);
            }

            // The layer is set after SetupIcon, and it covers the instance's children too.
            Utils.SetLayerChildren(obj, "Dialog");
        }
    }
}
