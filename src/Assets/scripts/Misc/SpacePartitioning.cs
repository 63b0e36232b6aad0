/*
 * Sorts transforms into a square grid on the XZ plane, centred on a parent, and stores the cells
 * in Morton (Z-order) sequence. The constructor first creates each cell from its decoded Morton
 * index. It then maps every transform to grid coordinates and interleaves their bits to find the
 * cell whose list collects it.
 */
using UnityEngine;

public class SpacePartitioning
{
	public SpacePartitioningBlock[] blocks;

	public SpacePartitioning(Transform parent, Transform[] transformArray, Vector2 spaceSize, int divisionLevel = 1)
	{
		var halfSpaceSize = spaceSize / 2f;
		// Level 1 gives 2 cells per side, 4 in all; level 2 gives 4 per side, 16 in all.
		var divisionCount = 1 << divisionLevel;
		blocks = new SpacePartitioningBlock[divisionCount * divisionCount];
		var divisionSize = spaceSize / divisionCount;
		var blockCount = divisionCount * divisionCount;
		for (var i = 0; i < blockCount; i++)
		{
			var pos = GetMortonPosition(i, divisionLevel);
			// Offset is the cell centre relative to the space centre: at level 1, x 0 gives (0 +
			// 0.5 - 1) * width, half a cell left of centre.
			blocks[i] = new SpacePartitioningBlock(
				new Vector2((pos.x + 0.5f - divisionCount / 2) * divisionSize.x, (pos.y + 0.5f - divisionCount / 2) * divisionSize.y),
				divisionSize);
		}

		var transformCount = transformArray.Length;
		for (var i = 0; i < transformCount; i++)
		{
			var transform = transformArray[i];
			var localPos = new Vector2(
				transform.position.x - parent.position.x + halfSpaceSize.x,
				transform.position.z - parent.position.z + halfSpaceSize.y);
			// Out-of-range positions are clamped into the edge cells.
			var num = GetMortonNumber(
				Mathf.Clamp((int)(localPos.x / divisionSize.x), 0, divisionCount - 1),
				Mathf.Clamp((int)(localPos.y / divisionSize.y), 0, divisionCount - 1));
			blocks[num].Add(transform);
		}
	}

	private Vector2 GetMortonPosition(int mortonNum, int divisionLevel)
	{
		var x = 0;
		var y = 0;
		while (divisionLevel > 0)
		{
			var divisionSize = 1 << (divisionLevel - 1);
			// Each bit pair, highest first, picks a quadrant; bit 0 adds to x and bit 1 adds to y.
			// Index 7 at level 2 decodes to x 3, y 1.
			var n = (mortonNum >> ((divisionLevel - 1) * 2)) % 4;
			switch (n)
			{
				case 1:
					{
						x += divisionSize;
						break;
					}
				case 2:
					{
						y += divisionSize;
						break;
					}
				case 3:
					{
						x += divisionSize;
						y += divisionSize;
						break;
					}
			}
			divisionLevel--;
		}
		return new Vector2(x, y);
	}

	private int GetMortonNumber(int x, int y)
	{
		return SeparateBit(x) | (SeparateBit(y) << 1);
	}

	private int SeparateBit(int n)
	{
		// Moves bit k to bit 2k, so 3 (binary 11) becomes 5 (binary 101) and GetMortonNumber(3, 1)
		// is 5 | 2 = 7.
		n = (n | (n << 8)) & 0x00ff00ff;
		n = (n | (n << 4)) & 0x0f0f0f0f;
		n = (n | (n << 2)) & 0x33333333;
		return (n | (n << 1)) & 0x55555555;
	}
}

public class SpacePartitioningBlock
{
	public Vector2 offset { get; private set; }
	public Vector2 size { get; private set; }
	private Transform[] m_transformArray;
	private System.Collections.Generic.List<Transform> m_transformList = new System.Collections.Generic.List<Transform>();

	public SpacePartitioningBlock(Vector2 offset, Vector2 size)
	{
		this.offset = offset;
		this.size = size;
	}

	public void Add(Transform transform)
	{
		m_transformList.Add(transform);
	}

	public Transform[] GetArray(bool update = false)
	{
		// Transforms added after the first call appear only when update is true.
		if (m_transformArray == null || update)
		{
			m_transformArray = m_transformList.ToArray();
		}
		return m_transformArray;
	}
}
