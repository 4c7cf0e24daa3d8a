/*
 * Keeps exactly one cell per profile, reusing cells from earlier calls. Each cell shows its
 * profile's sprite with a white tint and is parented under the grid. The returned array is in
 * profile order, so element i belongs to profiles[i].
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBaseProfileGridPopulator : UIGridPopulator 
{
    [SerializeField] protected GameObject _cellPrefab;
    protected List<UICellButton> _cells = new List<UICellButton>();

    public UICellButton[] PopulateGridWithProfiles(BaseProfile[] profiles)
    {
        EnsureCorrectAmountOfCellsExist(profiles);

        Transform[] cellTransforms = new Transform[profiles.Length];
        // After EnsureCorrectAmountOfCellsExist, _cells.Count equals profiles.Length, so i stays
        // within both arrays.
        for (var i = 0; i < _cells.Count; i++)
        {
            Sprite loadedSprite = profiles[i].LoadSprite();

            _cells[i].DisplaySprite(new ColoredSprite(loadedSprite));
            cellTransforms[i] = _cells[i].transform;
        }

        PopulateGrid(cellTransforms);

        return _cells.ToArray();
    }

    /// <summary>
    /// Grows by instantiating the prefab or shrinks by destroying cells from the end. For example,
    /// 5 cells and 3 profiles destroys cell 4, then cell 3.
    /// </summary>
    private void EnsureCorrectAmountOfCellsExist(BaseProfile[] profiles)
    {
        while (_cells.Count < profiles.Length)
        {
            GameObject obj = (GameObject)Instantiate(_cellPrefab);
            var cell = obj.GetComponent<UICellButton>();

            _cells.Add(cell);
        }

        while (_cells.Count > profiles.Length)
        {
            UICellButton cell = _cells[_cells.Count - 1];
            _cells.RemoveAt(_cells.Count - 1);

            DestroyImmediate(cell.gameObject);
        }
    }
}
