/*
 * Parents added cells under the layout group and makes each the last or first sibling, per
 * _addFromBottom.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITimelineGrid : UIBaseComponentController
{
	[SerializeField] protected GridLayoutGroup _grid;
	[SerializeField] protected bool _addFromBottom = true;

	#region Cell ordering
	public void AddCell(Transform cell)
	{
		cell.SetParent(_grid.transform);
		if (_addFromBottom) cell.SetAsLastSibling();
		else cell.SetAsFirstSibling();
	}
	#endregion
}
