using System.Collections.Generic;
using System.Linq;

public static class PlayfabHelper {
    
    /// Handles sorting for any BaseProfile. Owned must take precedence over SortOrder
    public static List<T> GetSortedProfileList<T>(List<T> profileList) where T : BaseProfile {

        // Works on a copy, so the caller's list keeps its order.
        var copy = new List<T>(profileList);

        var sortedList = copy.OrderByDescending(x => x.Owned).ThenBy(x => x.SortOrder);

        return sortedList.ToList();
    }
}
