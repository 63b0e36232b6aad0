/*
 * Arranges the direct children of this transform on a grid in local space. Children are gathered
 * (inactive ones only when m_isIncludeHideObject is set) and optionally sorted by name. Each one
 * is placed at a running position that advances by a fixed interval along the chosen axis and
 * wraps after m_lineCount items. The farthest point reached is tracked in rightBottom, and the
 * Center pivot uses it to shift the whole block around the origin. In play mode, Start lays the
 * children out once if asked and then disables the component; Reposition can still be called at
 * any time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 表示物を指定通りに配置するクラス
/// </summary>
[ExecuteInEditMode]
public class UIGrid : MonoBehaviour {
	
	/// <summary>
	/// 表示物の配置タイプ
	/// </summary>
	public enum Arrangement {
		/// <summary>
		/// 横に配置する
		/// </summary>
		Horizontal,

		/// <summary>
		/// 縦に配置する
		/// </summary>
		Vertical,
	}

	public enum Pivot {
		/// <summary>
		/// 左上を基準に配置する
		/// </summary>
		LeftTop,

		/// <summary>
		/// 中央を基準に配置する
		/// </summary>
		Center,
	}

	public enum Sort {
		/// <summary>
		/// ヒエラルキーの順に配置する
		/// </summary>
		None,

		/// <summary>
		/// 名前の順に配置する
		/// </summary>
		Name,
	}

	[SerializeField]
	protected Arrangement m_arrangement = Arrangement.Vertical;

	[SerializeField]
	protected float m_intervalWidth = 60.0f;

	[SerializeField]
	protected float m_intervalHeight = 60.0f;

	[SerializeField]
	protected int m_lineCount;

	[SerializeField]
	protected Pivot m_pivot;

	[SerializeField]
	protected Sort m_sort;

	[SerializeField]
	protected bool m_isIncludeHideObject = false;

	[SerializeField]
	protected bool m_isStartReposition = false;

	protected Transform m_cashTransform;
	
	public Arrangement ArrangementType { 
		get { return m_arrangement; }
		set { m_arrangement = value; }
	}

	public float IntervalWidth { 
		get { return m_intervalWidth; }
		set { m_intervalWidth = value; }
	}

	public float IntervalHeight { 
		get { return m_intervalHeight; }
		set { m_intervalHeight = value; }
	}

	public int LineCount { 
		get { return m_lineCount; }
		set { m_lineCount = value; }
	}

	public Pivot PivotPoint { 
		get { return m_pivot; }
		set { m_pivot = value; }
	}

	public Sort SortType { 
		get { return m_sort; }
		set { m_sort = value; }
	}

	public bool IsIncludeHideObject { 
		get { return m_isIncludeHideObject; }
		set { m_isIncludeHideObject = value; }
	}

	public bool IsStartReposition { 
		get { return m_isStartReposition; }
		set { m_isStartReposition = value; }
	}

	public Transform CachedTransform { 
		get { return m_cashTransform; }
	}

	void Awake() {
		m_cashTransform = transform;
	}

	void Start() {
		// Nothing is laid out automatically outside play mode.
		if(!Application.isPlaying) {
			return;
		}
		
		if (m_isStartReposition) {
			Reposition();
		}
		// Disabling the component does not block later calls to Reposition, which does not check
		// enabled.
		enabled = false;
	}


	/// <summary>
	/// 表示物を指定通りに配置する
	/// </summary>
	public virtual void Reposition() {
		// This handles a call made before Awake has cached the transform.
		if(m_cashTransform == null) {
			m_cashTransform = transform;
		}

		// 配列を作成
		List<Transform> list = new List<Transform>();
		for(int i = 0; i < m_cashTransform.childCount; ++i) {
			Transform trans = m_cashTransform.GetChild(i);
			if(!m_isIncludeHideObject) {
				if(trans.gameObject.activeSelf) {
					list.Add(trans);
				}
			} else {
				list.Add(trans);
			}
		}

		switch (m_sort) {
		case Sort.Name:
			// string.Compare is character-wise, not numeric. Example: "Item10" sorts before
			// "Item2".
			list.Sort(delegate(Transform x, Transform y) { return string.Compare(x.name, y.name); });
			break;

		default:
			break;
		}

		Vector3 position = Vector3.zero;
		Vector3 rightBottom = Vector3.zero;

		for(int i = 0; i < list.Count; ++i) {
			Transform trans = list[i];
			// Each child keeps its own z, and only x and y are set by the grid.
			position.z = trans.localPosition.z;
			trans.localPosition = position;

			switch (m_arrangement) {
			case Arrangement.Horizontal:
				position.x += m_intervalWidth;
				break;
			case Arrangement.Vertical:
				position.y -= m_intervalHeight;
				break;
			}
			// rightBottom holds the position after the last advance, so it lies one interval
			// beyond the last item.
			if(position.x > rightBottom.x) {
				rightBottom.x = position.x;
			}
			if(position.y < rightBottom.y) {
				rightBottom.y = position.y;
			}

			// The check for 0 also prevents a modulo by zero. Example: horizontal, a count of 3
			// and a width of 60 place items at x 0, 60 and 120, then wrap to x 0, y -60.
			if(m_lineCount != 0 && (i + 1) % m_lineCount == 0) {
				switch (m_arrangement) {
				case Arrangement.Horizontal:
					position.x = 0;
					position.y -= m_intervalHeight;
					break;
				case Arrangement.Vertical:
					position.x += m_intervalWidth;
					position.y = 0;
					break;
				}
			}
		}

		switch (m_pivot) {
		case Pivot.Center:
			
			Vector3 anchor = new Vector3(rightBottom.x * 0.5f, rightBottom.y * 0.5f);
			switch (m_arrangement) {
			case Arrangement.Horizontal:
				// The half interval makes up for rightBottom overshooting the last item. Example:
				// three horizontal items at 0, 60 and 120 give rightBottom.x 180 and anchor.x
				// 90-30=60, so they move to -60, 0 and 60.
				anchor.x -= m_intervalWidth * 0.5f;
				break;
			case Arrangement.Vertical:
				anchor.y += m_intervalHeight * 0.5f;
				break;
				
			}
			
			for(int i = 0; i < list.Count; ++i) {
				Transform trans = list[i];
				position.x = trans.localPosition.x - anchor.x;
				position.y = trans.localPosition.y - anchor.y;
				position.z = trans.localPosition.z;
				trans.localPosition = position;
			}
			break;
		}
	}
}
