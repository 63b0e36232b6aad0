/*
 * Switches a book between its heal and skill-boost looks: the quest step type decides which
 * particle object is active and which texture is loaded from Resources and applied to every book
 * renderer.
 */
using UnityEngine;

public class Book : MonoBehaviour
{
  [SerializeField]
    Renderer[] bookRenderers = null;


  [SerializeField]
    GameObject particleHeal = null;

  [SerializeField]
    GameObject particleSkillBoost = null;

  public void SetType(int questStepType)
  {
    Texture2D texture = null;
    // Any other type leaves the particles as they were and applies no texture.
    switch ((QuestStep.ENCOUNT_EVENT_TYPE)questStepType)
    {
      //回復本.
      case QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_HEAL:
        {
          particleHeal.SetActive(true);
          particleSkillBoost.SetActive(false);

          texture = (Texture2D)Resources.Load("Prefabs/Quest/ChangeCharaQuiz/TX_Book_G");
        }
        break;
      //ブースト本.
      case QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_SKILL_BOOST:
        {
          particleHeal.SetActive(false);
          particleSkillBoost.SetActive(true);

          texture = (Texture2D)Resources.Load("Prefabs/Quest/ChangeCharaQuiz/TX_Book_R");
        }
        break;
    }

    if (texture != null)
    {
      foreach (Renderer renderer in bookRenderers)
      {
        // Using material rather than sharedMaterial changes only these renderers' own material
        // instances.
        renderer.material.mainTexture = texture;
      }
    }
  }

}
