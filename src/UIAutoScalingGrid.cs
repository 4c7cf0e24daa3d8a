/*
 * Controller component for the auto scaling grid: it holds the layout settings, tracks which
 * children are row or column groups and which are loose cells, and asks AutoScalingGridRebuilder
 * to rebuild whenever something changes. Setters route through SetProperty, which rebuilds only
 * when the value differs; children changes, removals inside child groups and edit-mode size
 * changes also call SetDirty. Loose children are queued in DirtyCells for the rebuilder to deal
 * out, and cell button clicks are turned into a flat cell index through CellSelectedAtIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using System.Linq;


/// <summary>
/// Auto scaling grid that can resize and delete cells.
/// Controller component of MVC arch.
/// </summary>
public class UIAutoScalingGrid : UIBaseComponentController
{
    #region INSPECTOR FIELDS

    #region GRID

    [SerializeField]
    protected RectOffset _padding;
    [SerializeField]
    protected TextAnchor _childAlignment;
    [SerializeField]
    protected RectTransform.Axis _startAxis;
    [SerializeField]
    protected RectTransform.Axis _constrainedAxis;
    [SerializeField]
    protected bool _showPreview;
    [SerializeField]
    protected Vector2 _spacing = Vector2.zero;
    [SerializeField]
    protected Vector2 _cellSize = Vector2.one * 50;
    [SerializeField]
    protected int _axes = 1;
    [SerializeField]
    protected int _previewCells = 1;

    #endregion

    #endregion


    #region ACTIONS

    private event Action<int> _cellSelectedAtIndex;
    public event Action<int> CellSelectedAtIndex
    {
        add { _cellSelectedAtIndex += value; }
        remove { _cellSelectedAtIndex -= value; }
    }

    #endregion


    #region PROPERTIES

    #region GRID

    /// <summary>
    /// Cells found directly under the grid and not yet placed in a group; the rebuilder drains it
    /// in play mode, and duplicates are kept out on enqueue.
    /// </summary>
    public Queue<Transform> DirtyCells = new Queue<Transform>();
    public RectOffset Padding
    {
        get { return _padding; }
        set { SetProperty(ref _padding, value); }
    }
    public Vector2 Spacing
    {
        get { return _spacing; }
        set { SetProperty(ref _spacing, value); }
    }
    public Vector2 CellSize
    {
        get { return _cellSize; }
        // Each side is clamped to at least 1 before the comparison, so 0 or negative sizes become
        // 1.
        set { SetProperty(ref _cellSize, new Vector2(Mathf.Max(1, value.x), Mathf.Max(1, value.y))); }
    }
    public TextAnchor ChildAlignment
    {
        get { return _childAlignment; }
        set { SetProperty(ref _childAlignment, value); }
    }
    public RectTransform.Axis StartAxis
    {
        get { return _startAxis; }
        set { SetProperty(ref _startAxis, value); }
    }
    public RectTransform.Axis ConstrainedAxis
    {
        get { return _constrainedAxis; }
        set { SetProperty(ref _constrainedAxis, value); }
    }
    public int Axes
    {
        get { return _axes; }
        // At least one axis group is always requested, so 0 or negative values become 1.
        set { SetProperty(ref _axes, Mathf.Max(1, value)); }
    }
    public bool ShowPreview
    {
        get { return _showPreview; }
    }
    public int PreviewCells
    {
        get { return _previewCells; }
    }
    protected Transform MyTransform
    {
        get
        {
            if (_transform == null)
            {
                _transform = transform;
            }

            return _transform;
        }
    }
    public HorizontalLayoutGroup[] Rows { get; private set; }
    public VerticalLayoutGroup[] Columns { get; private set; }
    /// <summary>
    /// Rows when the constraint is horizontal, otherwise Columns; both arrays are filled by
    /// HandleChildrenChanged.
    /// </summary>
    public HorizontalOrVerticalLayoutGroup[] CurrentAxes
    {
        get
        {
            HorizontalOrVerticalLayoutGroup[] axes;

            if (_constrainedAxis == RectTransform.Axis.Horizontal)
            {
                axes = Rows;
            }
            else
            {
                axes = Columns;
            }

            return axes;
        }
    }

    #endregion

    #endregion


    #region FIELDS

    private Transform _transform;
    /// <summary>
    /// Passed by reference to the rebuilder, which clears and refills it on each rebuild.
    /// </summary>
    protected DrivenRectTransformTracker _rectTransTracker;

    #endregion


    #region UNITY METHODS

    private void Start()
    {
        // Runs the child scan and the first rebuild once at startup.
        OnTransformChildrenChanged();
    }


    private void OnRectTransformDimensionsChange()
    {
        // Only outside play mode; in play mode the rebuilder itself sets the grid's size.
        if (!Application.isPlaying)
        {
            SetDirty();
        }
    }


    protected virtual void OnTransformChildrenChanged()
    {
        HandleChildrenChanged();
        SetDirty();
    }

    #endregion



    #region EVENT SUBSCRIPTIONS

    #region Child Received Events

    private void HandleChildrenChanged()
    {
        // Counts layout groups on this object and all its descendants, inactive ones included, to
        // size both arrays. Rows and Columns share one counter, so each group fills one index in
        // one array and leaves that index null in the other.
        int numChildren = MyTransform.GetComponentsInChildren<HorizontalOrVerticalLayoutGroup>(true).Length;
        Rows = new HorizontalLayoutGroup[numChildren];
        Columns = new VerticalLayoutGroup[numChildren];
        int addedAxes = 0;

        for (int i = 0; i < MyTransform.childCount; i++)
        {
            Transform child = MyTransform.GetChild(i);

            // Direct children with a layout group become axes; all other children are treated as
            // cells.
            if (!TrySetupNewLayoutGroupChild(child, ref addedAxes))
            {
                SetChildAsDirtyCell(child);
                TrySubscribeToCellSelectedEvent(child);
            }
        }
    }


    private bool TrySetupNewLayoutGroupChild(Transform child, ref int addedAxes)
    {
        HorizontalOrVerticalLayoutGroup axis = child.GetComponent<HorizontalOrVerticalLayoutGroup>();

        if (axis != null)
        {
            if (axis is HorizontalLayoutGroup)
            {
                Rows[addedAxes] = axis as HorizontalLayoutGroup;
            }
            else
            {
                Columns[addedAxes] = axis as VerticalLayoutGroup;
            }

            addedAxes++;
            TrySubscribeToTransformChildrenChanged(child);
            return true;
        }

        return false;
    }


    private void TrySubscribeToTransformChildrenChanged(Transform child)
    {
        ReportTransformChildrenRemoved removeComponent = child.GetComponent<ReportTransformChildrenRemoved>();

        // The removal handler is attached only when the component is added here, so a rescan does
        // not subscribe twice.
        if (removeComponent == null)
        {
            removeComponent = child.gameObject.AddComponent<ReportTransformChildrenRemoved>();
            removeComponent.TransformChildrenRemoved += HandleTransformChildrenRemoved;
        }
    }


    private void SetChildAsDirtyCell(Transform child)
    {
        if (!DirtyCells.Contains(child))
        {
            DirtyCells.Enqueue(child);
        }
    }


    private void TrySubscribeToCellSelectedEvent(Transform child)
    {
        UICellButton cell = child.GetComponent<UICellButton>();

        if (cell != null)
        {
            // Removing before adding keeps one subscription per cell across repeated scans.
            cell.CellSelected -= RaiseCellSelectedAtIndex;
            cell.CellSelected += RaiseCellSelectedAtIndex;
        }
    }


    private void RaiseCellSelectedAtIndex(Transform selectedCell)
    {
        if (_cellSelectedAtIndex != null)
        {
            _cellSelectedAtIndex(IndexForSelectedCell(selectedCell));
        }
    }
    
    private int IndexForSelectedCell(Transform selectedCell)
    {
        int index = 0;
        int row = 0;
        int col = selectedCell.GetSiblingIndex();
        List<HorizontalOrVerticalLayoutGroup> currentAxes = new List<HorizontalOrVerticalLayoutGroup>(CurrentAxes);
        row = currentAxes.FindIndex(x => x.transform == selectedCell.parent); //AxisIndex
        // Reverses the round-robin placement: col is the cell's position within its group and row
        // is the group's index, so with Axes 3 the second cell (sibling 1) of group 2 gives 3*1 +
        // 2 = 5.
        index = (_axes * col + row);
        return index;
    }

    #endregion


    private void HandleTransformChildrenRemoved(Transform childLayoutGroup)
    {
        SetDirty();
    }

    #endregion


    #region SETTING PROPERTIES

    protected void SetProperty<T>(ref T currentValue, T newValue)
    {
        // Two nulls or equal values mean no change and no rebuild; otherwise the value is stored
        // and the grid is rebuilt at once.
        if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
        {
            return;
        }

        currentValue = newValue;
        SetDirty();
    }

    #endregion


    #region UTILITIES

    public void SetDirty()
    {
        // Inactive grids skip the rebuild.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        AutoScalingGridRebuilder.RebuildGrid(this, ref _rectTransTracker);
    }


    public void Clear()
    {
        // Collected first and destroyed afterwards, so destroying does not change the child counts
        // the loops read; every grandchild of the grid is removed, which covers the cells inside
        // each group.
        List<GameObject> objsToClear = new List<GameObject>();

        for (int i = 0; i < MyTransform.childCount; i++)
        {
            for (int j = 0; j < MyTransform.GetChild(i).childCount; j++)
            {
                objsToClear.Add(MyTransform.GetChild(i).GetChild(j).gameObject);
            }
        }

        for (int i = 0; i < objsToClear.Count; i++)
        {
            DestroyImmediate(objsToClear[i]);
        }
    }


    public void TryAddChild(Transform child)
    {
        // Reparenting under the grid makes Unity send OnTransformChildrenChanged, which queues the
        // child as a dirty cell and rebuilds.
        if (!TransformIsInGrid(child))
        {
            child.SetParent(MyTransform);
        }
    }


    /// <summary>
    /// True only when the parent is one of the current axis groups; a transform without a parent is
    /// never in the grid, and null entries are logged and skipped.
    /// </summary>
    public bool TransformIsInGrid(Transform toCheck)
    {
        if (toCheck.parent == null)
        {
            return false;
        }

        for (int i = 0; i < CurrentAxes.Length; i++)
        {
            if (CurrentAxes[i] != null && CurrentAxes[i].transform != null)
            {
                if (toCheck.parent == CurrentAxes[i].transform)
                {
                    return true;
                }
            }
            else
            {
                Debug.LogError("AXIS IS NULL");
            }
        }

        return false;
    }

    #endregion
}
