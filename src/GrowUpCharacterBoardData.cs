/*
 * Holds a plain board model: a list of nodes, each with its id, type, status, required points,
 * icon type, skill and release effect name. GetNodeIdList returns a new list of the ids in node
 * order.
 */
using System.Collections.Generic;

public class GrowUpCharacterBoardData
{
	public class Node
	{
		public enum Type
		{
			SPECIAL_SKILL = 1,
			AWAKE_SKILL = 2
		}

		public enum Status
		{
			/// <summary>
			/// The parser casts integer source data straight to these values, so -1, 0 and 1 must
			/// match the source's numbering.
			/// </summary>
			LOCK = -1,
			ACTIVE = 0,
			COMPLETE = 1
		}

		public enum IconType
		{
			DEFAULT = 0,
			HIDE = 1
		}

		public int id;

		public Type type;

		public Status status;

		public int requiredPoint;

		public IconType iconType;

		public SkillData growUpNodeData;

		public string releaseEffectName;
	}

	public List<Node> nodeList = new List<Node>();

	public List<int> GetNodeIdList()
	{
		List<int> list = new List<int>();
		int count = nodeList.Count;
		for (int i = 0; i < count; i++)
		{
			list.Add(nodeList[i].id);
		}
		return list;
	}
}
