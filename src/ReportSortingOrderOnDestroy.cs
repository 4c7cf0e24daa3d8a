using UnityEngine;

/// <summary>
/// Class used to give a sorting order value release notification back to its owner.
/// This is to avoid breaking the sorted ordering of other elements that are NonUI shifting.
/// This design decision was taken bearing in mind the fact that the application frame rate isn't vital.
/// </summary>
public class ReportSortingOrderOnDestroy : MonoBehaviour
{
	/// <summary>
	/// Set by the spawner before destruction; this is the value subscribers receive.
	/// </summary>
	public int SortingOrder;

    private event System.Action<int> _sortingOrderAbandoned;
    public event System.Action<int> SortingOrderAbandoned
    {
        add { _sortingOrderAbandoned += value; }
        remove { _sortingOrderAbandoned -= value; }
    }

    private void OnDestroy()
    {
        if (_sortingOrderAbandoned != null)
        {
            // Fires on destroy so the owner can release this order from its list.
            _sortingOrderAbandoned(SortingOrder);
        }
    }

}
