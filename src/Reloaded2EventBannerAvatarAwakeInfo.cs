/*
 * Shows up to four completed awake-skill entries as awake balls. Awake creates a ball under each
 * child AWAKE_1 to AWAKE_4, and SetAwakeInfo fills the balls in list order and hides the unused
 * ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class Reloaded2EventBannerAvatarAwakeInfo : MonoBehaviour
{
	private const int AWAKE_OBJECTS_MIN_NUM	= 1;
	private const int AWAKE_OBJECTS_MAX_NUM	= 4;
	
	private CardAwakeBall[] 	m_awakeBall 	= new CardAwakeBall[AWAKE_OBJECTS_MAX_NUM];

	private static readonly string 		NAME_AWAKE_OBJ_PART		= "AWAKE_";
	private void Awake()
	{
		RegisterObjects();
	}
	
	private void RegisterObjects()
	{
		// i counts the child suffix from 1 to 4 while index counts array slots from 0, so AWAKE_1
		// lands in slot 0.
		for(int i = AWAKE_OBJECTS_MIN_NUM, index = 0; i <= AWAKE_OBJECTS_MAX_NUM && index < m_awakeBall.Length; i++, index++)
		{
			GameObject obj = gameObject.FindChildWithAll(NAME_AWAKE_OBJ_PART + i.ToString());
			m_awakeBall[index] = Reloaded2EventBannerCommonView.CreateAwakeBall(obj);
		}
	}
	
	public void SetAwakeInfo(List<AvatarData.GrowthData> dataList)
	{
		// ballIndex advances only when a ball is filled. For example, entries [completed awake,
		// pending awake, completed special, completed awake] fill slots 0 and 1, and the second
		// loop hides slots 2 and 3.
		int ballIndex = 0;
		for(int dataIndex = 0; dataIndex < dataList.Count; dataIndex++)
		{
			AvatarData.GrowthData data = dataList[dataIndex];
			
			if(data == null || data.type != AvatarData.GrowthData.Type.AWAKE_SKILL)
			{
				continue;
			}
			
			if(data.status != AvatarData.GrowthData.Status.COMPLETE)
			{
				continue;
			}
			
			if(ballIndex >= m_awakeBall.Length)
			{
				continue;
			}
			
			if(m_awakeBall[ballIndex] == null)
			{
				continue;
			}
			
			m_awakeBall[ballIndex].gameObject.SetActive(true);
			m_awakeBall[ballIndex].SetBall(data.growUpNodeData, true);
			ballIndex++;
		}
		
		// __ここより下に無効なボールを作る
		for(int ballIndex2 = ballIndex; ballIndex2 < m_awakeBall.Length; ballIndex2++)
		{
			if(m_awakeBall[ballIndex2] == null)
			{
				continue;
			}
			
			m_awakeBall[ballIndex2].gameObject.SetActive(false);
		}
	}
}
