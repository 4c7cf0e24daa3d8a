/*
 * Base for components that fill a UIAutoScalingGrid. PopulateGrid reparents each given transform
 * under the grid unless the grid already reports it as inside, so reused cells are not reparented
 * on later calls.
 */
using UnityEngine;

public abstract class UIGridPopulator : UIBaseComponentController 
{
    [SerializeField] protected UIAutoScalingGrid _grid;

    public UIAutoScalingGrid Grid
    {
        get { return _grid; }
    }

    public virtual void PopulateGrid(Transform[] cells)
    {
        Transform gridTransform = _grid.transform;

        for (int i = 0; i < cells.Length; i++)
        {
            if (!_grid.TransformIsInGrid(cells[i]))
            {
                cells[i].SetParent(gridTransform);
            }
        }
    }
}
