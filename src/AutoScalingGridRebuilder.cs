/*
 * Rebuilds a UIAutoScalingGrid into a set of row or column layout groups and places the grid's
 * cells inside them. RebuildGrid stores the grid, its RectTransform and its child layout groups in
 * static fields that every later step reads, so it must run before any other method here. The
 * steps then run in a fixed order: convert the groups to the constrained axis, add or destroy
 * groups until their count equals Axes, set spacing, mark driven properties, fill the groups with
 * preview or real cells, size them, size the grid, position them and finally set their anchors.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public static class AutoScalingGridRebuilder
{
    #region STATIC FIELDS

    #region REBUILDING

    /// <summary>
    /// Shared state for the rebuild in progress; each RebuildGrid call overwrites it with the new
    /// grid's values.
    /// </summary>
    private static UIAutoScalingGrid _gridComponent;
    private static RectTransform _gridTrans;
    private static List<RectTransform> _layoutRectTransforms;

    #endregion

    #endregion


    #region KICK OFF REBUILD

    public static void RebuildGrid(
                        UIAutoScalingGrid gridComponent,
                        ref DrivenRectTransformTracker rectTransTracker)
    {
        _gridComponent = gridComponent;
        _gridTrans = _gridComponent.transform as RectTransform;
        CacheLayoutRectTransforms();
        RebuildGridContainers(ref rectTransTracker);
    }


    /// <summary>
    /// Starts a fresh list on each rebuild and keeps only those RectChildren of the grid that carry
    /// a horizontal or vertical layout group, so plain cell children are left out.
    /// </summary>
    private static void CacheLayoutRectTransforms()
    {
        _layoutRectTransforms = new List<RectTransform>();

        List<RectTransform> rectTrans = _gridTrans.RectChildren();

        for (int i = 0; i < rectTrans.Count; i++)
        {
            if (rectTrans[i].GetComponent<HorizontalOrVerticalLayoutGroup>() != null)
            {
                _layoutRectTransforms.Add(rectTrans[i]);
            }
        }
    }


    private static void RebuildGridContainers(ref DrivenRectTransformTracker rectTransTracker)
    {
        // A horizontal constraint turns the groups into rows and a vertical one into columns; in
        // each branch the returned groups are renamed by sibling index before missing ones are
        // spawned with the same prefix.
        switch (_gridComponent.ConstrainedAxis)
        {
            case RectTransform.Axis.Horizontal:
                List<HorizontalLayoutGroup> rows = _gridTrans.ReplaceTWithUInChildren<VerticalLayoutGroup, HorizontalLayoutGroup>();
                RenameAxes(rows, "Row ");
                SpawnNeededLayoutGroups<HorizontalLayoutGroup>();
                break;
            case RectTransform.Axis.Vertical:
                List<VerticalLayoutGroup> columns = _gridTrans.ReplaceTWithUInChildren<HorizontalLayoutGroup, VerticalLayoutGroup>();
                RenameAxes(columns, "Column ");
                SpawnNeededLayoutGroups<VerticalLayoutGroup>();
                break;
        }

        // Order matters: cells are placed before sizing because a group's size depends on its
        // child count, the grid is sized from the first group's size, and positions use the sized
        // widths and heights.
        DestroyLayoutGroups();
        SetupLayoutGroups();
        PrepareDrivenTransformsForChanges(ref rectTransTracker);
        TryShowPreview();
        SizeLayoutGroups();
        TryUpdateGridTransform();
        PositionLayoutGroups();
        SetLayoutGroupsAnchorsToCorners();
    }


    private static void RenameAxes<T>(List<T> axes, string name)
                            where T : HorizontalOrVerticalLayoutGroup
    {
        foreach (T axis in axes)
        {
            axis.name = name + axis.transform.GetSiblingIndex();
        }
    }


    /// <summary>
    /// Adds groups from the current count up to Axes, e.g. 1 cached group and Axes 3 adds "Row 1"
    /// and "Row 2"; the new objects have no parent yet and are moved under the grid in
    /// SizeLayoutGroups.
    /// </summary>
    private static void SpawnNeededLayoutGroups<T>()
                where T : HorizontalOrVerticalLayoutGroup
    {
        for (int i = _layoutRectTransforms.Count; i < _gridComponent.Axes; i++)
        {
            GameObject go = new GameObject((_gridComponent.ConstrainedAxis == RectTransform.Axis.Vertical ? "Column " : "Row ") + i,
                                                    typeof(RectTransform));
            go.AddComponent<T>();
            _layoutRectTransforms.Add(go.transform as RectTransform);
        }
    }


    /// <summary>
    /// Trims from the end until the count equals Axes, e.g. 5 groups and Axes 3 destroys indexes 4
    /// then 3; DestroyImmediate lets this work outside play mode too.
    /// </summary>
    private static void DestroyLayoutGroups()
    {
        for (int i = _layoutRectTransforms.Count; i > _gridComponent.Axes; i--)
        {
            Object.DestroyImmediate(_layoutRectTransforms[i - 1].gameObject);
            _layoutRectTransforms.RemoveAt(i - 1);
        }
    }


    private static void SetupLayoutGroups()
    {
        for (int i = 0; i < _layoutRectTransforms.Count; i++)
        {
            HorizontalOrVerticalLayoutGroup axis = _layoutRectTransforms[i].GetComponent<HorizontalOrVerticalLayoutGroup>();
            // Spacing runs along each group: columns stack their cells vertically so they take
            // Spacing.y, while rows take Spacing.x.
            axis.spacing = _gridComponent.ConstrainedAxis == RectTransform.Axis.Vertical ? _gridComponent.Spacing.y : _gridComponent.Spacing.x;
        }
    }


    private static void PrepareDrivenTransformsForChanges(ref DrivenRectTransformTracker rectTransTracker)
    {
        // Clearing first drops entries for destroyed groups; each remaining group then has its
        // position, anchors and size delta marked as driven by the grid component.
        rectTransTracker.Clear();

        for (int i = 0; i < _layoutRectTransforms.Count; i++)
        {
            rectTransTracker.Add(_gridComponent, _layoutRectTransforms[i],
                DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.Anchors | DrivenTransformProperties.SizeDelta);
        }
    }


    private static void TryShowPreview()
    {
        // Outside play mode only preview cells are managed; in play mode preview cells are removed
        // and the real cells are redistributed.
        if (!Application.isPlaying)
        {
            if (_gridComponent.ShowPreview)
            {
                DestroyDummyCells();
                SetupDummyCells();
            }
            else
            {
                DestroyDummyCells();
            }
        }
        else
        {
            DestroyDummyCells();
            DistributeCells();
        }
    }


    private static void DestroyDummyCells()
    {
        for (int i = 0; i < _layoutRectTransforms.Count; i++)
        {
            RectTransform trans = _layoutRectTransforms[i];

            // Walks the children backwards so destroying one does not shift the indexes still to
            // visit; only objects named "Test Cell" are removed.
            for (int j = trans.childCount; j > 0; j--)
            {
                if (trans.GetChild(j - 1).name == "Test Cell")
                {
                    Object.DestroyImmediate(trans.GetChild(j - 1).gameObject);
                }
            }
        }
    }


    private static void SetupDummyCells()
    {
        int i = 0;

        // Deals preview cells round-robin, e.g. 5 cells over 2 groups gives 3 and 2; the inner
        // condition stops mid-pass once PreviewCells is reached.
        while (i < _gridComponent.PreviewCells)
        {
            for (int k = 0; k < _layoutRectTransforms.Count && i < _gridComponent.PreviewCells; k++, i++)
            {
                SpawnDummyCell(_layoutRectTransforms[k]);
            }
        }
    }


    private static void SpawnDummyCell(Transform parent)
    {
        GameObject go = new GameObject("Test Cell", typeof(RectTransform));
        Image img = go.AddComponent<Image>();
        img.color = img.color.Random(1f);
        go.transform.SetParent(parent);
        go.transform.ResetTransformLocally();
    }


    private static void DistributeCells()
    {
        // Cells are dealt back round-robin in the order AllCells returns, so cell k lands in group
        // k % count at position k / count; e.g. 7 cells over 3 groups puts cells 0, 3 and 6 in
        // group 0.
        Queue<Transform> q = AllCells();

        while (q.Count > 0)
        {
            for (int i = 0; i < _layoutRectTransforms.Count && q.Count > 0; i++)
            {
                Transform child = q.Dequeue();
                child.SetParent(_layoutRectTransforms[i]);
                child.ResetTransformLocally();
            }
        }

        // The queued dirty cells now sit inside groups, so the queue is emptied for the next scan.
        _gridComponent.DirtyCells.Clear();
    }


    private static Queue<Transform> AllCells()
    {
        Queue<Transform> q = new Queue<Transform>();

        // Reads the i-th child of every group before moving on to i+1, which recovers the order
        // DistributeCells wrote; e.g. groups [a,d], [b,e], [c] yield a, b, c, d, e. The loop ends
        // once the queue holds every group child.
        for (int i = 0; q.Count < _layoutRectTransforms.Sum(x => x.childCount); i++)
        {
            for (int j = 0; j < _layoutRectTransforms.Count; j++)
            {
                if (i < _layoutRectTransforms[j].childCount)
                {
                    q.Enqueue(_layoutRectTransforms[j].GetChild(i));
                }
            }
        }

        // Loose cells waiting in DirtyCells go after all placed cells, so new cells end up last.
        q.EnqueueRange(_gridComponent.DirtyCells);
        return q;
    }


    private static void SizeLayoutGroups()
    {
        for (int i = 0; i < _layoutRectTransforms.Count; i++)
        {
            // Parenting here also takes in groups that were just spawned without a parent; the
            // upper-left anchor is what the later positions are measured from.
            _layoutRectTransforms[i].SetParent(_gridTrans);
            _layoutRectTransforms[i].ResetTransformLocally();
            _layoutRectTransforms[i].SetAnchor(TextAnchor.UpperLeft);

            Vector2 size = SizeForLayoutGroup(_layoutRectTransforms[i]);
            _layoutRectTransforms[i].SetSize(size);
        }
    }


    private static Vector2 SizeForLayoutGroup(Transform rectTrans)
    {
        Vector2 size = Vector2.one;
        // An empty group still gets the size of one cell. Example: horizontal, CellSize 50x50,
        // Spacing.x 10 and 3 children give 50*3 + 10*2 = 170 wide and 50 high.
        int numChildren = Mathf.Max(1, rectTrans.childCount);

        switch (_gridComponent.ConstrainedAxis)
        {
            case RectTransform.Axis.Horizontal:
                size = new Vector2(
                    _gridComponent.CellSize.x * numChildren + _gridComponent.Spacing.x * (numChildren - 1),
                    _gridComponent.CellSize.y);
                break;
            case RectTransform.Axis.Vertical:
                size = new Vector2(
                    _gridComponent.CellSize.x,
                    _gridComponent.CellSize.y * numChildren + _gridComponent.Spacing.y * (numChildren - 1));
                break;
        }

        return size;
    }


    private static void TryUpdateGridTransform()
    {
        // The grid's own size is set only in play mode, and stays 1x1 when there are no groups.
        if (Application.isPlaying)
        {
            Vector2 size = Vector2.one;

            if (_layoutRectTransforms.Count > 0)
            {
                switch (_gridComponent.ConstrainedAxis)
                {
                    case RectTransform.Axis.Horizontal:
                        // Rows: the width of the first row, and a height of (rowHeight +
                        // Spacing.y) per row plus twice Padding.top; e.g. 2 rows of 50 with
                        // spacing 10 and top 5 give 130.
                        size = new Vector2(_layoutRectTransforms[0].GetWidth(),
                            (_layoutRectTransforms[0].GetHeight() + _gridComponent.Spacing.y) * _layoutRectTransforms.Count + _gridComponent.Padding.top * 2);
                        break;
                    case RectTransform.Axis.Vertical:
                        size = new Vector2(
                            (_layoutRectTransforms[0].GetWidth() + _gridComponent.Spacing.x) * _layoutRectTransforms.Count + _gridComponent.Padding.left * 2,
                            _layoutRectTransforms[0].GetHeight());
                        break;
                }
            }
            _gridTrans.SetSize(size);
            _gridTrans.SetAnchor(TextAnchor.UpperLeft);
            // Moves the grid's position half its width right and half its height down from the
            // upper-left anchor.
            _gridTrans.anchoredPosition = new Vector2(_gridTrans.GetWidth() * 0.5f, -_gridTrans.GetHeight() * 0.5f);
        }
    }


    private static void PositionLayoutGroups()
    {
        // Cell size, not group size, sets the step between groups; each group is placed by its
        // centre offset from the grid's upper-left corner.
        float width = _gridComponent.CellSize.x;
        float height = _gridComponent.CellSize.y;

        for (int i = 0; i < _layoutRectTransforms.Count; i++)
        {
            switch (_gridComponent.ConstrainedAxis)
            {
                case RectTransform.Axis.Horizontal:
                    _layoutRectTransforms[i].UpdateX(_layoutRectTransforms[i].GetWidth() * 0.5f + _gridComponent.Padding.left);
                    // Row i sits at -(i*(height+Spacing.y) + height/2 + Padding.top); e.g. height
                    // 50, spacing 10, top 5 and i 2 give -150.
                    _layoutRectTransforms[i].UpdateY(i * (-height + -_gridComponent.Spacing.y) + -height * 0.5f + -_gridComponent.Padding.top);
                    break;
                case RectTransform.Axis.Vertical:
                    // Column i sits at i*(width+Spacing.x) + width/2 + Padding.left to the right,
                    // hanging down from Padding.top.
                    _layoutRectTransforms[i].UpdateX(i * (width + _gridComponent.Spacing.x) + width * 0.5f + _gridComponent.Padding.left);
                    _layoutRectTransforms[i].UpdateY(-_layoutRectTransforms[i].GetHeight() * 0.5f + -_gridComponent.Padding.top);
                    break;
            }
        }
    }


    /// <summary>
    /// Runs last so the anchors are set from each group's final size and position.
    /// </summary>
    private static void SetLayoutGroupsAnchorsToCorners()
    {
        for (int i = 0; i < _layoutRectTransforms.Count; i++)
        {
            _layoutRectTransforms[i].AnchorsToCorners();
        }
    }

    #endregion
}
