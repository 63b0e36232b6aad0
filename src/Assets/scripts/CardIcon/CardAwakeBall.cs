using UnityEngine;

/// <summary>
/// 覚醒スキル1つを表す球体アイコン
/// </summary>
public class CardAwakeBall : MonoBehaviour
{
	private const string SPRITE_NAME_PREFIX = "icon_awake_";
	private static readonly Color COLOR_ACTIVE = Color.white;
	private static readonly Color COLOR_INACTIVE = new Color(0.4f, 0.4f, 0.4f, 1f);

	[SerializeField] private exSprite m_ballSprite;

	private SkillData m_skillData;

	/// <summary>
	/// 覚醒スキルを表示する（null なら空の球）
	/// </summary>
	public void SetBall(SkillData skillData, bool isActive)
	{
		m_skillData = skillData;
		if (skillData == null)
		{
			m_ballSprite.gameObject.SetActive(false);
			return;
		}
		SetBall((SkillData.AwakeType)skillData.type, isActive);
	}

	/// <summary>
	/// 覚醒の種類のアイコンを表示する（分析アイコンなどスキルを持たない表示用）
	/// </summary>
	public void SetBall(SkillData.AwakeType type, bool isActive)
	{
		m_ballSprite.gameObject.SetActive(true);
		if (m_ballSprite.atlas != null)
		{
			m_ballSprite.SetSprite(m_ballSprite.atlas, m_ballSprite.atlas.GetIndexByName(SPRITE_NAME_PREFIX + (int)type), false);
		}
		m_ballSprite.color = isActive ? COLOR_ACTIVE : COLOR_INACTIVE;
		m_ballSprite.Commit();
	}

	public bool IsEmpty()
	{
		return m_skillData == null;
	}
}
