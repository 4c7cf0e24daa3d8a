/*
 * Vertical version of the looping scroll grid: positions are y values, a cell is the mask height
 * divided by NumberOfCellsDisplayed, and each grid copy is that cell height times the cell count
 * tall. Its Top, Middle and Bottom anchors add the sibling index where the horizontal version
 * subtracts it, and CellIndexForAnchor inverts AxisOffsetForSelectedCell.
 */
using UnityEngine;

public class UIVerticalScrollableClickableGrid : UIScrollableClickableGrid
{
	public Enums.VerticalAnchor Anchor = Enums.VerticalAnchor.Middle;

	#region Overrides of UIScrollableClickableGrids
	protected override float _scrollablesParentAxisPosition { get { return ScrollablesParent.YPosition(); }}
	/// <summary>
	/// A 500-tall mask showing 5 cells gives cells 100 tall.
	/// </summary>
	protected override float _cellAxisMagnitude { get { return ScrollMask.GetHeight() / NumberOfCellsDisplayed; }}
	protected override float _gridRectAxisMagnitude { get { return SourceGrid.GetHeight(); }}

	protected override void SetGridsSize()
	{
		for (int i = 0; i < _grids.Count; i++)
		{
			// Both y anchors at 0.5 make the y positions set later count from the parent's
			// vertical center.
			_grids[i].anchorMin = new Vector2(_grids[i].anchorMin.x, 0.5f);
			_grids[i].anchorMax = new Vector2(_grids[i].anchorMax.x, 0.5f);
			// SourceGrid is in this list, so _gridRectAxisMagnitude matches the new height, for
			// example 100 × 5 cells gives 500.
			_grids[i].SetHeight(_cellAxisMagnitude * _cellsPerGrid);
			_grids[i].SetWidth(SourceGrid.GetWidth());
		}
	}

	protected override float AxisOffsetForSelectedCell(RectTransform parentGrid, int siblingIndex)
	{
		float targetAxisOffset = 0; 
		// As in the horizontal grid, negated y plus _offsetForEvenCells undoes the half-cell shift
		// added when grids are positioned.
		float numCellsFromCenterCell = NumberOfCellsFromCenterCell(-parentGrid.YPosition() + _offsetForEvenCells);
		switch (Anchor)
		{
			case Enums.VerticalAnchor.Bottom:
				targetAxisOffset = (numCellsFromCenterCell + siblingIndex - _lastSiblingIndex - _offsetForEndSide) * _cellAxisMagnitude;
				break;
			case Enums.VerticalAnchor.Middle:
				// Example with 100-tall cells, 5 per grid and 5 shown: a grid at 0 and sibling 4
				// give (0 + 4 − 2) × 100 = 200; Top gives 400 and Bottom gives 0.
				targetAxisOffset = (numCellsFromCenterCell + siblingIndex - _middleCellSiblingIndex) * _cellAxisMagnitude;
				break;
			case Enums.VerticalAnchor.Top:
				targetAxisOffset = (numCellsFromCenterCell + siblingIndex + _offsetForStartSide) * _cellAxisMagnitude;
				break;
			default:
				throw new UnityException("Vertical Anchor case " + Anchor.ToString() + " not handled in switch!");
		}

		// Up is the positive and Down the negative direction for the one-grid shift.
		if (ForceDirection != Enums.Orthagonal.None)
			targetAxisOffset = TargetAxisOffsetWithForcedDirection(Enums.Orthagonal.Up, Enums.Orthagonal.Down, targetAxisOffset);

		return targetAxisOffset;
	}
	protected override int CellIndexForAnchor(int numberOfCellsFromCenter)
	{
		int cellIndex = 0;
		switch (Anchor)
		{
			case Enums.VerticalAnchor.Bottom:
				cellIndex = ObmeLorMath.Modulus(numberOfCellsFromCenter + _lastSiblingIndex + _offsetForEndSide, _cellsPerGrid);
				break;
			case Enums.VerticalAnchor.Middle:
				// With the numbers above, 2 cells from center under Middle gives 2 + 2 = 4 wrapped
				// by 5, sibling 4 again; Top maps 4 cells to 4 − 0, and Bottom maps 0 to 0 + 4 +
				// 0.
				cellIndex = ObmeLorMath.Modulus(numberOfCellsFromCenter + _middleCellSiblingIndex, _cellsPerGrid);
				break;
			case Enums.VerticalAnchor.Top:
				cellIndex = ObmeLorMath.Modulus(numberOfCellsFromCenter - _offsetForStartSide, _cellsPerGrid);
				break;
			default:
				throw new UnityException("Vertical Anchor case " + Anchor.ToString() + " not handled in switch!");
		}
		return cellIndex;
	}

	protected override void MoveTransformAlongAxis(RectTransform toMove, float updatedPosition)
	{
		toMove.UpdateY(updatedPosition);
	}
	#endregion
}
