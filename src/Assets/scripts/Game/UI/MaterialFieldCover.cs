/*
 * Switches every guide object in the serialized array on or off together in one call.
 */
using UnityEngine;

public class MaterialFieldCover : MonoBehaviour
{
    [SerializeField] GameObject[] m_guides;

    public void ShowGuides(bool enable)
    {
        foreach (var guide in m_guides)
        {
            guide.SetActive(enable);
        }
    }
}
