/*
 * Loop-scrolls a row or column of identical cell grids. SetupGrids takes the cell count from the
 * sprite list, clones SourceGrid until enough copies cover the mask with spares on both sides, and
 * fills every copy with the same sprites. As ScrollablesParent moves, each time it passes more
 * than half a grid from the tracked middle, the trailing grid is moved past the leading end, so
 * the content repeats endlessly. Ending a drag or clicking a cell snaps the parent to a whole-cell
 * offset and then raises CellSelected; starting a drag or a click first raises NoCellSelected.
 * Subclasses supply the axis, sizes and anchor math.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Handles the functionality needed for drag-based, tap states (clickable cells), with loop-scrolling (clkable cell grids) (scrollable)
/// </summary>

public abstract class UIScrollableClickableGrid : UIBaseComponentController, IDragHandler, IEndDragHandler, IBeginDragHandler
{
	public RectTransform ScrollablesParent, ScrollMask, SourceGrid;
	public Enums.Orthagonal ForceDirection;
	public int NumberOfCellsDisplayed;
	public HorizontalOrVerticalLayoutGroup LayoutGroup;

	/// <summary>
	/// Replaced in SetInitialValues by an odd count, so one grid sits in the middle with equal
	/// numbers on each side.
	/// </summary>
	protected int _numberOfGrids = 5;
	private int _numberOfGridsOnEachSideOfMiddleGrid;
	private List<UIClickableCellsGrid> _uiGridComponents;
	private int _currentMiddleGridIndex;
	/// <summary>
	/// Where the middle grid sits inside the scroll parent; the next field is its negation, the
	/// parent position that centers that grid, which ShouldLoopGrids compares with the live
	/// position.
	/// </summary>
	private float _currentDisplayedMiddleAxisPosition;
	private float _currentMiddleAxisPositionWithRegardsToScrollParent;

	/// <summary>
	/// Half a cell when the displayed count and cells per grid differ by an odd number, otherwise
	/// 0; added to every grid position.
	/// </summary>
	protected float _offsetForEvenCells;
	protected List<RectTransform> _grids;

	protected int _numCellsBetweenGridMiddleAndDisplayedMiddle;
	protected int _cellsPerGrid, _middleCellSiblingIndex;

	public float SnapDuration = 0.125f;

	private event System.Action _noCellSelected;
	public event System.Action NoCellSelected
	{
		add
		{
			_noCellSelected += value;
		}
		remove
		{
			_noCellSelected -= value;
		}
	}

	private event System.Action<int> _cellSelected;
	public event System.Action<int> CellSelected
	{
		add
		{
			_cellSelected += value;
		}
		remove
		{
			_cellSelected -= value;
		}
	}

	#region Abstract Properties
	protected abstract float _scrollablesParentAxisPosition { get; }
	protected abstract float _cellAxisMagnitude { get; }
	protected abstract float _gridRectAxisMagnitude { get; }
	#endregion

	protected int _lastSiblingIndex { get { return _cellsPerGrid - 1; } }
	protected int _diffInDisplayedCellsAndCellsPerGrid { get { return NumberOfCellsDisplayed - _cellsPerGrid; } }
	/// <summary>
	/// Start and end offsets always add up to the difference, with the odd cell on the end side: 7
	/// shown and 4 per grid gives 3, split 1 and 2; −3 splits −1 and −2; 1 splits 0 and 1.
	/// </summary>
	protected int _offsetForStartSide
	{
		get
		{
			if (Mathf.Abs(_diffInDisplayedCellsAndCellsPerGrid) < 2) return 0;

			int combinedOffsetFromEnds = ObmeLorMath.IsEven(_diffInDisplayedCellsAndCellsPerGrid) ? _diffInDisplayedCellsAndCellsPerGrid
																							   : _diffInDisplayedCellsAndCellsPerGrid - (int)Mathf.Sign(_diffInDisplayedCellsAndCellsPerGrid);
			
			return combinedOffsetFromEnds / 2;
		}
	}
	protected int _offsetForEndSide
	{
		get
		{
			if (Mathf.Abs(_diffInDisplayedCellsAndCellsPerGrid) < 2) return _diffInDisplayedCellsAndCellsPerGrid;

			return ObmeLorMath.IsEven(_diffInDisplayedCellsAndCellsPerGrid) ? _offsetForStartSide : _offsetForStartSide + (int)Mathf.Sign(_diffInDisplayedCellsAndCellsPerGrid);
		}
	}

	#region MonoBehavior and Setup
	/// <summary>
	/// Makes SourceGrid entry 0; this must run before SetupGrids, since every later step reads this
	/// list.
	/// </summary>
	void Awake()
	{
		_grids = new List<RectTransform>();
		_grids.Add(SourceGrid.transform as RectTransform);
	}

	public void SetupGrids(List<Sprite> spritesInOrder)
	{
		List<ColoredSprite> coloredSprites = new List<ColoredSprite>();
		for (int i = 0; i < spritesInOrder.Count; i++)
		{
			coloredSprites.Add(new ColoredSprite(spritesInOrder[i]));
		}
		SetupGrids(coloredSprites);
	}

	/// <summary>
	/// Order matters: sizes and grid count are fixed before grids are spawned and sized, components
	/// are cached before subscribing and Init, the parent is put at 0 before grids are laid out
	/// around it, surplus cells go before missing ones are cloned, and sprites are shown after
	/// Init.
	/// </summary>
	public void SetupGrids(List<ColoredSprite> spritesInOrder)
	{
		_cellsPerGrid = spritesInOrder.Count;
		SetInitialValues();
		SpawnGrids();
		SetGridsSize();
		CacheGridComponents();
		SubscribeToGridButtons();
		MoveTransformAlongAxis(ScrollablesParent, 0);
		PositionGrids();
		DestroyUnnecessaryCells();
		SpawnNeededCells();
		InitializeGridComponents();
		DisplaySpritesInGrids(spritesInOrder);
		RaiseNoCellSelected();
	}

	void SetInitialValues()
	{
		// An even count uses the lower of the two middles: 4 cells give 1, 5 give 2.
		_middleCellSiblingIndex = ObmeLorMath.IsEven(_cellsPerGrid) ? _cellsPerGrid / 2 - 1 : (_cellsPerGrid - 1) / 2;

		// Uses the cell size from the mask: 5 shown and 4 per grid in a 500 mask gives a
		// difference of 1 and an offset of 50.
		_offsetForEvenCells = _diffInDisplayedCellsAndCellsPerGrid == 0 || ObmeLorMath.IsEven(_diffInDisplayedCellsAndCellsPerGrid) ? 0 : _cellAxisMagnitude * 0.5f;
		_numCellsBetweenGridMiddleAndDisplayedMiddle = DifferenceOfDisplayedMiddleCellFromGridMiddleCell();
		_currentDisplayedMiddleAxisPosition = _currentMiddleAxisPositionWithRegardsToScrollParent = 0;

		// Enough grids to cover the mask plus spares, forced odd: 7 shown with 4 per grid needs 2,
		// so 3 grids; 10 shown with 3 per grid needs 4, so 5.
		int needenGrids = Mathf.CeilToInt((float)NumberOfCellsDisplayed / _cellsPerGrid);
		_numberOfGrids = ObmeLorMath.IsEven(needenGrids) ? needenGrids + 1 : needenGrids + 2;
		_numberOfGridsOnEachSideOfMiddleGrid = (_numberOfGrids - 1) / 2;
		_currentMiddleGridIndex = _numberOfGridsOnEachSideOfMiddleGrid;
	}

	int DifferenceOfDisplayedMiddleCellFromGridMiddleCell()
	{
		int numCellsToMiddleDisplayed = ObmeLorMath.IsEven(NumberOfCellsDisplayed) ? NumberOfCellsDisplayed / 2 - 1 : (NumberOfCellsDisplayed - 1) / 2;
		return _middleCellSiblingIndex - numCellsToMiddleDisplayed;
	}

	void SpawnGrids()
	{
		// Counting starts at the scroll parent's child count, so children already there are not
		// cloned again; clones go under SourceGrid's parent and are appended to _grids.
		for (int i = ScrollablesParent.childCount; i < _numberOfGrids; i++)
		{
			GameObject gridRenderer = Instantiate(SourceGrid.gameObject);
			RectTransform gridRect = gridRenderer.transform as RectTransform;
			gridRect.SetParent(SourceGrid.parent);
			gridRect.ResetTransformLocally();
			gridRect.name = "Grid " + i;
			_grids.Add(gridRect);
		}
	}

	void CacheGridComponents()
	{
		_uiGridComponents = new List<UIClickableCellsGrid>();
		foreach (RectTransform grid in _grids)
		{
			UIClickableCellsGrid uiGrid = grid.GetComponent<UIClickableCellsGrid>();
			if (!_uiGridComponents.Contains(uiGrid))
				_uiGridComponents.Add(uiGrid);
		}
	}

	void SubscribeToGridButtons()
	{
		foreach (UIClickableCellsGrid uiGrid in _uiGridComponents)
		{
			// Removing before adding keeps a single subscription per grid when setup runs again.
			uiGrid.CellButtonPressed -= SnapToButton;
			uiGrid.CellButtonPressed += SnapToButton;
		}
	}

	void PositionGrids()
	{
		for (int i = 0; i < _grids.Count; i++)
		{
			// Grids are laid out in list order around the middle: 3 grids 400 wide give −400, 0
			// and 400, each plus _offsetForEvenCells.
			float offsetAxisMagnitude = (i - _numberOfGridsOnEachSideOfMiddleGrid) * _gridRectAxisMagnitude + _offsetForEvenCells;
			MoveTransformAlongAxis(_grids[i], offsetAxisMagnitude);
		}
	}

	void DestroyUnnecessaryCells()
	{
		foreach (RectTransform grid in _grids)
		{
			// Keeps the first _cellsPerGrid children; DestroyImmediate drops the rest from
			// childCount at once, which SpawnNeededCells reads next.
			for (int i = grid.childCount - 1; i > _cellsPerGrid - 1; i--)
			{
				DestroyImmediate(grid.GetChild(i).gameObject);
			}
		}
	}

	void SpawnNeededCells()
	{
		foreach (RectTransform grid in _grids)
		{
			// Child 0 is the clone template, so every grid needs at least one cell.
			Transform templateCell = grid.GetChild(0);
			templateCell.name = "Cell 0";
			for (int i = grid.childCount; i < _cellsPerGrid; i++)
			{
				GameObject cell = Instantiate(templateCell.gameObject);
				cell.transform.SetParent(grid);
				cell.transform.localScale = templateCell.localScale;
				cell.name = "Cell " + i;
			}
		}
	}

	void InitializeGridComponents()
	{
		foreach (UIClickableCellsGrid grid in _uiGridComponents)
		{
			grid.Init();
			if (grid is UIHighlightableClickableCellsGrid)
			{
				UIHighlightableClickableCellsGrid highlightableGrid = grid as UIHighlightableClickableCellsGrid;
				CellSelected += highlightableGrid.HighlightSelectedCell;
				NoCellSelected += highlightableGrid.ClearHighlightFromCells;
			}
		}
	}

	void DisplaySpritesInGrids(List<ColoredSprite> spritesInOrder)
	{
		foreach (UIClickableCellsGrid grid in _uiGridComponents)
		{
			grid.DisplaySprites(spritesInOrder);
		}
	}
	#endregion

	#region Snap to Cells
	void SnapToButton(RectTransform parentGrid, int siblingIndex)
	{
		// The selection clears at once; CellSelected comes only when the snap ends, and
		// StopAllCoroutines cancels an earlier snap before it raises its own.
		RaiseNoCellSelected();
		float targetAxisOffset = AxisOffsetForSelectedCell(parentGrid, siblingIndex);
		targetAxisOffset = OffsetWithoutUnnecessaryMovement(targetAxisOffset);

		StopAllCoroutines();
		StartCoroutine(SnapToTargetRoutine(targetAxisOffset, SnapDuration, siblingIndex));
	}

	protected abstract float AxisOffsetForSelectedCell(RectTransform parentGrid, int siblingIndex);
	protected float TargetAxisOffsetWithForcedDirection(Enums.Orthagonal positive, Enums.Orthagonal negative, float targetAxisOffset)
	{
		bool shouldMoveNegative = targetAxisOffset > Mathf.RoundToInt(_scrollablesParentAxisPosition);
		bool shouldMovePositive = targetAxisOffset < Mathf.RoundToInt(_scrollablesParentAxisPosition);
		// Any ForceDirection other than the two given throws. Example: horizontal, forced Left,
		// 500-wide grids, parent at 0: a target of 100 lies to the positive side, so it becomes
		// −400, the same cell one copy over.
		if (ForceDirection == negative)
		{
			if (shouldMoveNegative)
				targetAxisOffset -= _gridRectAxisMagnitude;
		}
		else if (ForceDirection == positive)
		{
			if (shouldMovePositive)
				targetAxisOffset += _gridRectAxisMagnitude;
		}
		else
		{
			throw new UnityException("Orthagonal case " + ForceDirection.ToString() + " not handled!");
		}
		return targetAxisOffset;
	}

	float OffsetWithoutUnnecessaryMovement(float targetAxisOffset)
	{
		// If the same cell in a neighboring copy is already at the parent's position, stay put:
		// with 500-wide grids, a target of 500 and the parent at 0 become 0. The test is exact
		// equality with the rounded position.
		if (targetAxisOffset - _gridRectAxisMagnitude == Mathf.RoundToInt(_scrollablesParentAxisPosition))
		{
			targetAxisOffset -= _gridRectAxisMagnitude;
		}
		else if (targetAxisOffset + _gridRectAxisMagnitude == Mathf.RoundToInt(_scrollablesParentAxisPosition))
		{
			targetAxisOffset += _gridRectAxisMagnitude;
		}
		return targetAxisOffset;
	}

	public void OnEndDrag(PointerEventData notUsed)
	{
		SnapToPointers();
	}

	void SnapToPointers()
	{
		// Rounds the parent to the nearest whole cell: at −230 with 100-wide cells it snaps to
		// −200, two cells from center.
		int numberOfCellsFromCenter = NumberOfCellsFromCenterCell(_scrollablesParentAxisPosition);
		int cellIndex = CellIndexForAnchor(numberOfCellsFromCenter);
		float targetAxisOffset = numberOfCellsFromCenter * _cellAxisMagnitude;

		StopAllCoroutines();
		StartCoroutine(SnapToTargetRoutine(targetAxisOffset, SnapDuration, cellIndex));
	}

	IEnumerator SnapToTargetRoutine(float targetAxisOffset, float duration, int cellIndex)
	{
		float timer = 0f;
		while (timer < duration)
		{
			// Each frame lerps from the current position rather than the start, so motion eases
			// toward the target; grids loop as the snap crosses half-grid marks, and the exact
			// target is set afterwards.
			float currentAxisOffset = Mathf.Lerp(_scrollablesParentAxisPosition, targetAxisOffset, timer / duration);
			MoveTransformAlongAxis(ScrollablesParent, currentAxisOffset);

			if (ShouldLoopGrids()) LoopGrids();

			timer += Time.deltaTime;
			yield return null;
		}

		MoveTransformAlongAxis(ScrollablesParent, targetAxisOffset);

		RaiseCellSelected(cellIndex);
	}

	void RaiseCellSelected(int cellIndex)
	{
		if (_cellSelected != null) _cellSelected(cellIndex);
	}

	void RaiseNoCellSelected()
	{
		if (_noCellSelected != null) _noCellSelected();
	}

	protected int NumberOfCellsFromCenterCell(float position)
	{
		// RoundToInt sends halves to the even integer.
		int numberOfCellsFromCenter = Mathf.RoundToInt(position / _cellAxisMagnitude);
		return numberOfCellsFromCenter;
	}

	protected abstract int CellIndexForAnchor(int numberOfCellsFromCenter);
	#endregion

	#region Draw and Loop
	public void OnBeginDrag(PointerEventData notUsed)
	{
		RaiseNoCellSelected();
	}
	public void OnDrag(PointerEventData notUsed)
	{
		// Does not move the parent; only checks whether the drag has carried it far enough to move
		// a grid.
		if (ShouldLoopGrids()) LoopGrids();
	}

	void LoopGrids()
	{
		MoveGridForLoopEffect();
		UpdateCurrentMiddle();
	}

	void MoveGridForLoopEffect()
	{
		// Moves the trailing grid past the leading end. With 3 grids 500 wide, middle index 1 and
		// the parent below 0, dir is 1: grid 0 goes to 0 + 500 × 2 = 1000, then
		// UpdateCurrentMiddle makes grid 2, at 500, the middle.
		int dir = ScrollParentMovedNegative() ? 1 : -1;
		int gridIndex = ObmeLorMath.Modulus(_currentMiddleGridIndex - (_numberOfGridsOnEachSideOfMiddleGrid) * dir, _grids.Count);
		RectTransform grid = _grids[gridIndex];
		float offsetAxisMagnitude = _currentDisplayedMiddleAxisPosition + (_gridRectAxisMagnitude) * (_numberOfGridsOnEachSideOfMiddleGrid + 1) * dir;
		offsetAxisMagnitude += _offsetForEvenCells;
		MoveTransformAlongAxis(grid, offsetAxisMagnitude);
	}

	void UpdateCurrentMiddle()
	{
		int dir = ScrollParentMovedNegative() ? 1 : -1;
		_currentDisplayedMiddleAxisPosition += (_gridRectAxisMagnitude) * dir;
		_currentMiddleAxisPositionWithRegardsToScrollParent = -_currentDisplayedMiddleAxisPosition;
		_currentMiddleGridIndex = ObmeLorMath.Modulus(_currentMiddleGridIndex + dir, _grids.Count); ;
	}

	bool ShouldLoopGrids()
	{
		// True once the parent is more than half a grid from the position that centers the tracked
		// middle grid; each LoopGrids call moves one grid.
		return Mathf.Abs(_currentMiddleAxisPositionWithRegardsToScrollParent - _scrollablesParentAxisPosition) > _gridRectAxisMagnitude * 0.5f;
	}

	bool ScrollParentMovedNegative()
	{
		return _scrollablesParentAxisPosition < _currentMiddleAxisPositionWithRegardsToScrollParent;
	}
	#endregion

	/// <summary>
	/// Places the given cell under the anchor, measured from the grid at the middle of the list,
	/// loops once if needed, and raises CellSelected at once without a snap.
	/// </summary>
	public void SetGridToIndex(int index)
	{
		MoveTransformAlongAxis(ScrollablesParent, OffsetForInitialGridIndex(index));
		if (ShouldLoopGrids()) LoopGrids();

		RaiseCellSelected(index);
	}

	private float OffsetForInitialGridIndex(int index)
	{
		RectTransform middleGrid = _grids[_numberOfGrids / 2];
		return AxisOffsetForSelectedCell(middleGrid, index);
	}

	#region Abstract Methods
	protected abstract void SetGridsSize();
	protected abstract void MoveTransformAlongAxis(RectTransform toMove, float updatedPosition);
	#endregion
}
