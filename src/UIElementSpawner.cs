using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains methods to help locate and spawn prefabs contained inside the UI Canvas prefab
/// </summary>
public static class UIElementSpawner
{

    private static GameObject _uiRootPrefab;            // Cahced reference to the UI's root
    private static Transform _mainCanvas;               // Canvas corresponding to the Main UI Canvas
    private static Transform _popupCanvas;              // Canvas corresponding to the Main UI Popup
    private static Dictionary<UICanvasType, Transform> _canvasesByType;     // Dictionary containing all canvases with their corresponding UICanvasTypes
    /// <summary>
    /// Kept in ascending order: top takes the last value plus one and bottom takes the first minus
    /// one, e.g. [0,1,2] gives 3 on top and -1 on bottom. Destroyed elements remove their value.
    /// </summary>
    private static LinkedList<int> _usedNonUiSortingOrders = new LinkedList<int>();

    /// <summary>
    /// Only Main and Popup have entries; any other canvas type throws on lookup.
    /// </summary>
    private static Dictionary<UICanvasType, Enums.SortingLayers> _nonUiSortingLayersByCanvasType = 
        new Dictionary<UICanvasType, Enums.SortingLayers>
        {
            { UICanvasType.Main, Enums.SortingLayers.MainNonUI },
            { UICanvasType.Popup, Enums.SortingLayers.PopupNonUI }
        };

    /// <summary>
    /// Instantiates the passed element and places it at the very top of the given canvas
    /// </summary>
    /// <returns>The element rendered on top.</returns>
    /// <param name="element">Element.</param>
    /// <param name="canvas">Canvas.</param>
    public static GameObject CreateElementRenderedOnTop(GameObject element, UICanvasType canvas, string parentName = "", Transform parent = null) {
        UpdateReferencesToCanvases();
        // This is the child count before the element is added. Once the new element is parented,
        // the clamp makes this its last index, which draws on top.
        int siblingIndex = string.IsNullOrEmpty(parentName) ? _canvasesByType[canvas].childCount : _canvasesByType[canvas].FindChildRecursively(parentName).childCount;
        return CreateElementAtSiblingIndex(element, canvas, siblingIndex, parentName);
    }

    /// <summary>
    /// Creates an element to be rendered above the given sibling.
    /// </summary>
    /// <returns>The element rendered above sibling.</returns>
    /// <param name="element">Element.</param>
    /// <param name="canvas">Canvas.</param>
    /// <param name="siblingName">Sibling name.</param>
    /// <param name="parentName">Parent name.</param>
    public static GameObject CreateElementRenderedAboveSibling(GameObject element, UICanvasType canvas, string siblingName, string parentName = "") {
        UpdateReferencesToCanvases();
        // One past the sibling places the new element right after it in the order, so it draws
        // above.
        int index = IndexOfSibling(canvas, siblingName, parentName) + 1;
        return CreateElementAtSiblingIndex(element, canvas, index, parentName);
    }

    /// <summary>
    /// Instantiates the passed element and places it at the very bottom of the given canvas
    /// </summary>
    /// <returns>The element rendered on bottom.</returns>
    /// <param name="element">Element.</param>
    /// <param name="canvas">Canvas.</param>
    public static GameObject CreateElementRenderedOnBottom(GameObject element, UICanvasType canvas, string parentName = "") {
        UpdateReferencesToCanvases();
        return CreateElementAtSiblingIndex(element, canvas, 0, parentName);
    }

    /// <summary>
    /// Instantiates the passed element and places it below the given sibling
    /// </summary>
    /// <returns>The element rendered below sibling.</returns>
    /// <param name="element">Element.</param>
    /// <param name="canvas">Canvas.</param>
    public static GameObject CreateElementRenderedBelowSibling(GameObject element, UICanvasType canvas, string siblingName, string parentName = "") {
        UpdateReferencesToCanvases();
        int index = IndexOfSibling(canvas, siblingName, parentName);
        return CreateElementAtSiblingIndex(element, canvas, index, parentName);
    }

    /// <summary>
    /// Gets the index of the desired sibling in the given parent
    /// </summary>
    /// <returns>The of sibling.</returns>
    /// <param name="canvas">Canvas.</param>
    /// <param name="siblingName">Sibling name.</param>
    /// <param name="parentName">Parent name.</param>
    private static int IndexOfSibling(UICanvasType canvas, string siblingName, string parentName) {
        Transform parent = string.IsNullOrEmpty(parentName) ? _canvasesByType[canvas] : _canvasesByType[canvas].FindChildRecursively(parentName);
        if (parent == null)
            return 0;
        
        Transform child = parent.TryGetChildOf(siblingName);
        // An unknown sibling falls back to the last child, and a missing parent to index 0.
        return child == null ? parent.childCount - 1 : child.GetSiblingIndex();
    }

    /// <summary>
    /// Instantiates the passed element and places it at the correct sibling index of it's parent
    /// </summary>
    /// <returns>The rendered at index.</returns>
    /// <param name="element">Element to instantiate</param>
    /// <param name="canvas">Canvas to instantiate the element on</param>
    /// <param name="index">The element's sibling index</param>
    private static GameObject CreateElementAtSiblingIndex(GameObject element, UICanvasType canvas, int index, string parentName) {
        GameObject uiElement = Object.Instantiate(element) as GameObject;
        // Copying the prefab name drops the "(Clone)" suffix so later lookups by name still match.
        uiElement.name = element.name;
        Transform parent = ParentOfElement(canvas, parentName);
        // SetParent with one argument keeps the world position, so the transform is reset locally
        // afterwards.
        uiElement.transform.SetParent(parent);
        // childCount already includes the new element, so the top index is childCount minus one,
        // and -1 clamps to 0.
        uiElement.transform.SetSiblingIndex(Mathf.Clamp(index, 0, parent.childCount - 1));
        uiElement.transform.ResetUITransformLocally();
        return uiElement;
    }

    /// <summary>
    /// Gets the parent of the new UIElement
    /// </summary>
    /// <returns>The child.</returns>
    /// <param name="canvas"></param>
    /// <param name="parent"></param>
    private static Transform ParentOfElement(UICanvasType canvas, string parentName = "") {
        // An unknown parent name falls back to the canvas root.
        Transform parent = string.IsNullOrEmpty(parentName) ? _canvasesByType[canvas] : _canvasesByType[canvas].FindChildRecursively(parentName);
        if (parent == null)
        {
            parent = _canvasesByType[canvas];
        }
        return parent;
    }

    /// <summary>
    /// Check for and update the references to the canvases
    /// </summary>
    private static void UpdateReferencesToCanvases() {
        // Destroyed canvases compare equal to null, so both references are reloaded from UIRoot
        // once either canvas is destroyed.
        if(!_hasReferencesToCanvases)
            CacheReferencesToCanvases();
    }

    /// <summary>
    /// Caches the references to the canvases
    /// </summary>
    private static void CacheReferencesToCanvases() {
        _mainCanvas = UIRoot.MainCanvas;
        _popupCanvas = UIRoot.PopupCanvas;
        _canvasesByType = new Dictionary<UICanvasType, Transform> {
            { UICanvasType.Main, _mainCanvas },
            { UICanvasType.Popup, _popupCanvas }
        };
    }

    public static void CreateNonUIElementRenderedOnTop(GameObject element, UICanvasType canvas, string parentName = "")
    {
        // On an empty list the first element gets 0.
        int neededSortingOrder = _usedNonUiSortingOrders.Count > 0 ? _usedNonUiSortingOrders.Last.Value + 1 : 0;
        _usedNonUiSortingOrders.AddLast(neededSortingOrder);
        CreateNonUIElementWithSortingOrder(element, canvas, parentName, neededSortingOrder);
    }

    public static void CreateNonUIElementRenderedOnBottom(GameObject element, UICanvasType canvas, string parentName = "")
    {
        int neededSortingOrder = _usedNonUiSortingOrders.Count > 0 ? _usedNonUiSortingOrders.First.Value - 1 : 0;
        _usedNonUiSortingOrders.AddFirst(neededSortingOrder);
        CreateNonUIElementWithSortingOrder(element, canvas, parentName, neededSortingOrder);
    }

    private static void CreateNonUIElementWithSortingOrder(GameObject element, UICanvasType canvas, 
        string parentName, int sortingOrder)
    {
        // Non-UI renderers sort by layer, not sibling order, so the element goes to index 0. Its
        // first Renderer, which the prefab must contain, gets the canvas's non-UI layer.
        GameObject createdElement = CreateElementAtSiblingIndex(element, canvas, 0, parentName);
        Renderer rendererInElement = createdElement.GetComponentInChildren<Renderer>();
        // The enum member name must match a sorting layer defined in the project.
        rendererInElement.sortingLayerName = _nonUiSortingLayersByCanvasType[canvas].ToString();
        rendererInElement.sortingOrder = sortingOrder;

        var report = createdElement.AddComponent<ReportSortingOrderOnDestroy>();
        report.SortingOrder = sortingOrder;
        // Releases the order when the element is destroyed; LinkedList.Remove drops only the first
        // matching value.
        report.SortingOrderAbandoned += RemoveSortingOrderFromList;
    }

    private static void RemoveSortingOrderFromList(int sortingOrder)
    {
        _usedNonUiSortingOrders.Remove(sortingOrder);
    }

    private static bool _hasReferencesToCanvases
    {
        get { return _mainCanvas != null && _popupCanvas != null; }
    }
}
