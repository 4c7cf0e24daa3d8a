/*
 * Horizontal version of the looping scroll grid: positions are x values, a cell is the mask width
 * divided by NumberOfCellsDisplayed, and each grid copy is that cell width times the cell count
 * wide. The Left, Middle and Right anchors choose which displayed slot a chosen cell is brought
 * to, with AxisOffsetForSelectedCell turning a cell into a parent offset and CellIndexForAnchor
 * turning an offset back into a cell.
 */
using UnityEngine;

public class UIHorizontalScrollableClickableGrid : UIScrollableClickableGrid
{
	public Enums.HorizontalAnchor Anchor = Enums.HorizontalAnchor.Middle;

	#region Overrides of UIScrollableClickableGrids
	protected override float _scrollablesParentAxisPosition { get { return ScrollablesParent.XPosition(); }}
	/// <summary>
	/// A 500-wide mask showing 5 cells gives cells 100 wide, whatever the grid's own width.
	/// </summary>
	protected override float _cellAxisMagnitude { get { return ScrollMask.GetWidth() / NumberOfCellsDisplayed; } }
	protected override float _gridRectAxisMagnitude { get { return SourceGrid.GetWidth(); } }

	protected override void SetGridsSize()
	{
		for (int i = 0; i < _grids.Count; i++)
		{
			// Both x anchors at 0.5 make the x positions set later count from the parent's
			// horizontal center.
			_grids[i].anchorMin = new Vector2(0.5f, _grids[i].anchorMin.y);
			_grids[i].anchorMax = new Vector2(0.5f, _grids[i].anchorMax.y);
			// SourceGrid is in this list, so the width read by _gridRectAxisMagnitude matches
			// after this runs; for example 100 × 4 cells gives 400.
			_grids[i].SetWidth(_cellAxisMagnitude * _cellsPerGrid);
			_grids[i].SetHeight(SourceGrid.GetHeight());
		}
	}

	protected override float AxisOffsetForSelectedCell(RectTransform parentGrid, int siblingIndex)
	{
		float targetAxisOffset = 0;
		// Negating the grid's x gives the parent offset that centers it, and adding
		// _offsetForEvenCells cancels the half-cell shift every grid received when positioned.
		float numCellsFromCenterCell = NumberOfCellsFromCenterCell(-parentGrid.XPosition() + _offsetForEvenCells);
		switch (Anchor)
		{
			case Enums.HorizontalAnchor.Left:
				targetAxisOffset = (numCellsFromCenterCell - siblingIndex - _offsetForStartSide) * _cellAxisMagnitude;
				break;
			case Enums.HorizontalAnchor.Middle:
				// Example with 100-wide cells, 5 per grid and 5 shown: a grid at 0 and sibling 4
				// give (0 − 4 + 2) × 100 = −200; Left gives −400 and Right gives 0.
				targetAxisOffset = (numCellsFromCenterCell - siblingIndex + _middleCellSiblingIndex) * _cellAxisMagnitude;
				break;
			case Enums.HorizontalAnchor.Right:
				targetAxisOffset = (numCellsFromCenterCell - siblingIndex + _lastSiblingIndex + _offsetForEndSide) * _cellAxisMagnitude;
				break;
			default:
				throw new UnityException("Horizontal Anchor case " + Anchor.ToString() + " not handled in switch!");
		}

		// A forced direction moves a target lying the other way by one grid length, to the same
		// cell in the neighboring copy.
		if (ForceDirection != Enums.Orthagonal.None)
			targetAxisOffset = TargetAxisOffsetWithForcedDirection(Enums.Orthagonal.Right, Enums.Orthagonal.Left, targetAxisOffset);

		return targetAxisOffset;
	}

	protected override int CellIndexForAnchor(int numberOfCellsFromCenter)
	{
		int cellIndex = 0;
		switch (Anchor)
		{
			case Enums.HorizontalAnchor.Left:
				// Inverse of AxisOffsetForSelectedCell: with the numbers above, Middle at −2 cells
				// gives −(−2 − 2) = 4 wrapped by 5, sibling 4 again; the wrap maps offsets several
				// grids away onto the same cells.
				cellIndex = ObmeLorMath.Modulus(-(numberOfCellsFromCenter + _offsetForStartSide), _cellsPerGrid);
				break;
			case Enums.HorizontalAnchor.Middle:
				cellIndex = ObmeLorMath.Modulus(-(numberOfCellsFromCenter - _middleCellSiblingIndex), _cellsPerGrid);
				break;
			case Enums.HorizontalAnchor.Right:
				cellIndex = ObmeLorMath.Modulus(-(numberOfCellsFromCenter - _lastSiblingIndex - _offsetForEndSide), _cellsPerGrid);
				break;
			default:
				throw new UnityException("Horizontal Anchor case " + Anchor.ToString() + " not handled in switch!");
		}
		return cellIndex;
	}

	protected override void MoveTransformAlongAxis(RectTransform toMove, float updatedPosition) { toMove.UpdateX(updatedPosition); }
	#endregion
}
