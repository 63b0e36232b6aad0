/*
 * Gives a defence-mode enemy a random starting eye animation frame and, when a cast node is set, a
 * flat shadow that follows that node along the ground.
 */
using UnityEngine;

public class DefenceEnemy : MonoBehaviour
{
	[SerializeField] GameObject m_boneHand;
	public GameObject GetRightHand()
	{
		return m_boneHand;
	}

	[SerializeField] private exSprite[] eyes = new exSprite[2];
	[SerializeField] private GameObject shadowCastNode;

	private GameObject _shadow;

	void Start()
	{
		if (eyes[0] != null)
		{
			float offset = eyes[0].GetComponent<exSpriteAnimation>().animations[0].length;
			// Picks a random frame within the first animation's length times 60, and gives the
			// same frame to both eyes so they stay in step while separate enemies differ.
			offset = Random.Range(0, offset * 60);
			eyes[0].GetComponent<exSpriteAnimation>().SetFrame("bosseyeanim", (int)offset);
			eyes[1].GetComponent<exSpriteAnimation>().SetFrame("bosseyeanim", (int)offset);
		}
		if (shadowCastNode != null)
		{
			_shadow = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Shadow"));
			_shadow.transform.parent = transform;
			_shadow.transform.localPosition = new Vector3(0, 0, 0);
			_shadow.transform.localRotation = Quaternion.Euler(90, 0, 0);
			_shadow.transform.localScale = new Vector3(0.005f, 0.005f, 0.005f);
		}
	}

	void Update()
	{
		if (_shadow != null)
		{
			// Holds the shadow at a fixed height of -3.5, directly under the node's x and z.
			_shadow.transform.position = new Vector3(shadowCastNode.transform.position.x, -3.5f, shadowCastNode.transform.position.z);
		}
	}
}
