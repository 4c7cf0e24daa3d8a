/*
 * Base for reversible visual changes, applied by Highlight and undone by Unhighlight.
 */
using UnityEngine;

public abstract class HighlightAction : MonoBehaviour
{
	public abstract void Highlight();
	public abstract void Unhighlight();
}
