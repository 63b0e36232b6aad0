/*
 * Lays out UIScrollListItem children like UIGrid, except that each step advances by the item's own
 * Size plus the interval instead of a fixed interval. Items of different sizes therefore line up
 * without gaps or overlap. The parameterless Reposition collects the items, including hidden ones
 * when m_isIncludeHideObject is set. The overload with a list keeps the caller's order unless Name
 * sorting is chosen. No pivot centring is applied here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 表示物を指定通りに配置するクラス。主がUIで使われるので「UIGrid」から派生させている
/// </summary>
[ExecuteInEditMode]
public class UIArrangementScrollListItem : UIGrid {

	// デフォルトのちょうど配置
	public override void Reposition() {
		List<UIScrollListItem> list = new List<UIScrollListItem>(gameObject.GetComponentsInChildren<UIScrollListItem>(m_isIncludeHideObject));

		Reposition(list);
	}

	// 指定順で配置
	public void Reposition(List<UIScrollListItem> list) {
		if (m_cashTransform == null)	{ m_cashTransform = this.transform; }

		switch (m_sort) {
		case Sort.Name:
			// The caller's list is sorted in place.
			list.Sort(delegate(UIScrollListItem x, UIScrollListItem y) { return string.Compare(x.name, y.name); });
			break;
		default:	// UIGrid.Sort.None
			break;
		}

		Vector3 position = Vector3.zero;
		Vector3 rightBottom = Vector3.zero;

		for(int i = 0; i < list.Count; ++i) {
			UIScrollListItem item = list[i];
			if(item == null) {
				// A null entry takes no slot, so the next item moves up into its place.
				continue;
			}

			Transform trans = item.transform;
			position.z = trans.localPosition.z;
			trans.localPosition = position;

			switch (m_arrangement) {
			case Arrangement.Horizontal:
				position.x += item.Size.x + m_intervalWidth;
				break;
			case Arrangement.Vertical:
				// Example: items 80 high with an interval of 10 go to y = 0, -90 and -180.
				position.y -= item.Size.y + m_intervalHeight;
				break;
			}
			if(position.x > rightBottom.x) {
				rightBottom.x = position.x;
			}
			if(position.y < rightBottom.y) {
				rightBottom.y = position.y;
			}

			// After every m_lineCount items, layout wraps to a new column or row; a count of 0
			// means no wrapping.
			if(m_lineCount != 0 && (i + 1) % m_lineCount == 0) {
				switch (m_arrangement) {
				case Arrangement.Horizontal:
					position.x = 0;
					position.y -= item.Size.y + m_intervalHeight;
					break;
				case Arrangement.Vertical:
					position.x += item.Size.x + m_intervalWidth;
					position.y = 0;
					break;
				}
			}
		}
	}
}
