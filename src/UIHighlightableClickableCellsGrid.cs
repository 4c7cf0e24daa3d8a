/// <summary>
/// Clickable cell grid that also collects the highlightable cell buttons in Init, so one cell can
/// be highlighted by index and all highlights cleared.
/// </summary>
public class UIHighlightableClickableCellsGrid : UIClickableCellsGrid
{
    private UIHighlightableCellButton[] _highlightableCells;


    public override void Init()
    {
        base.Init();
        _highlightableCells = GetComponentsInChildren<UIHighlightableCellButton>();
    }


    public void HighlightSelectedCell(int cellIndex)
    {
        // cellIndex indexes the array collected in Init, in child order; an index outside it
        // throws.
        _highlightableCells[cellIndex].HighlightCell();
    }


    public void ClearHighlightFromCells()
    {
        for (int i = 0; i < _highlightableCells.Length; i++)
        {
            _highlightableCells[i].UnHighlightCell();
        }
    }
}
