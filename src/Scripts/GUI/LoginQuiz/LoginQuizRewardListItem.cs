/*
 * Adds nothing to AbstractRewardListItem; it only gives the quiz list its own component type.
 */
using UnityEngine;

public class LoginQuizRewardListItem : AbstractRewardListItem
{
}
