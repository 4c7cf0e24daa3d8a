
using UnityEngine;


using Rect = UnityEngine.Rect;

[RequireComponent(typeof(RectTransform))]
public class UIElement : MonoBehaviour
{
    /// <summary>
    /// Gets the screen position.
    /// </summary>
    /// <value>The screen position.</value>
    public Vector2 ScreenPosition
    {
        get
        {
            // Returns zero until Awake has set ElementTransform. The setters do no such check.
            if (ElementTransform == null)
            {
                return Vector2.zero;
            }
            
            return ElementTransform.ScreenPositionOfPivot();
        }
		set
		{
			ElementTransform.SetScreenPositionByPivot(value);
		}
    }
    
    /// <summary>
    /// Gets the local position.
    /// </summary>
    /// <value>The local position.</value>
    public Vector2 AnchoredPosition
    {
        get
        {
            if (ElementTransform == null)
            {
                return Vector2.zero;
            }
            
			var rectTransform = ElementTransform;
            return rectTransform.anchoredPosition;
        }
        set
        {
            ElementTransform.anchoredPosition = value;
        }
    }

    #region Un-stubbed methods

    public bool Placable { get; set; }

    public RectTransform ElementTransform { get; set; }

    protected virtual void Awake()
    {
        // RequireComponent guarantees a RectTransform, so this cast does not yield null.
        ElementTransform = transform as RectTransform;
    }

	protected virtual void Start()
    {
    }
    #endregion
    
    /// <summary>
    /// Gets the screen space rectangle of this element
    /// </summary>
    /// <returns>The screen space rectangle, or an empty off-screen rectangle if this element is not enabled or not active</returns>
    public virtual Rect ColliderToScreenSpaceRectangle()
    {
        // A zero-size rect placed off screen, so hit tests against an inactive element never
        // match.
        var noCollisionRect = new Rect(-10, -10, 0, 0);

        // If we are not enabled or active we can't be touched
        if (!(this.enabled && gameObject.activeInHierarchy))
        {
            Debug.Log(name + " Not enabled or not active");
            return noCollisionRect;
        }

		return ElementTransform.ScreenSpaceRect();
    }
}
