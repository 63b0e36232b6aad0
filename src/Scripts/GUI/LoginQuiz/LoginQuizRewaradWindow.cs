/*
 * Sets up the shared reward window for quiz rewards: 20 items per page, 90 units apart, from y
 * 110, built from the LoginQuizRewardListItem prefab.
 */
using UnityEngine;

public class LoginQuizRewaradWindow : AbstractRewardWindow
{	
	public const int LIST_NUM = 20;

	protected override int ListNumPerPage { get { return LIST_NUM; } }
	protected override float ListItemSpace { get { return 90f; } }
	protected override int ListNum { get { return 5; } }
	protected override float ListPositionY { get { return 110f; } }

	protected override GameObject InstantiateRewardListItem()
	{
		return (GameObject)Instantiate(Resources.Load("Prefabs/LoginQuiz/LoginQuizRewardListItem"));
	}
}
