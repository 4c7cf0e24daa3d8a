using UnityEngine;
using System.Collections;

public static class RectTransformExtension
{
	// updateX
	public static void UpdateX(this RectTransform rectTrans, float updatedX)
	{
		if (IsStretchedHorizontally(rectTrans))
		{
			UpdateXOffsets(rectTrans, updatedX);
		}
		else
		{	
			UpdateXAnchoredPosition(rectTrans, updatedX);
		}
	}

	public static bool IsStretchedHorizontally(this RectTransform rectTrans)
	{
		// Exact float comparison: anchors that differ only by rounding still count as stretched.
		return rectTrans.anchorMin.x != rectTrans.anchorMax.x;
	}

	/// <summary>
	/// Both offsets take the same x, so a stretched element keeps its width only when its left and
	/// right margins are meant to be equal; otherwise the width changes.
	/// </summary>
	public static void UpdateXOffsets(this RectTransform rectTrans, float updatedX)
	{
		rectTrans.offsetMin = new Vector2(updatedX, rectTrans.offsetMin.y);
		rectTrans.offsetMax = new Vector2(updatedX, rectTrans.offsetMax.y);
	}

	public static void UpdateXAnchoredPosition(this RectTransform rectTrans, float updatedX)
	{
		rectTrans.anchoredPosition = new Vector2(updatedX, rectTrans.anchoredPosition.y);
	}
	// end updateX


	// updateY
	public static void UpdateY(this RectTransform rectTrans, float updatedY)
	{
		if (IsStretchedVertically(rectTrans))
		{
			UpdateYOffsets(rectTrans, updatedY);
		}
		else
		{
			UpdateYAnchoredPosition(rectTrans, updatedY);
		}
	}

	public static bool IsStretchedVertically(this RectTransform rectTrans)
	{
		return rectTrans.anchorMin.y != rectTrans.anchorMax.y;
	}

	/// <summary>
	/// As with x, both offsets take the same y, which can change the height.
	/// </summary>
	public static void UpdateYOffsets(this RectTransform rectTrans, float updatedY)
	{
		rectTrans.offsetMin = new Vector2(rectTrans.offsetMin.x, updatedY);
		rectTrans.offsetMax = new Vector2(rectTrans.offsetMax.x, updatedY);
	}

	public static void UpdateYAnchoredPosition(this RectTransform rectTrans, float updatedY)
	{
		rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, updatedY);
	}
	// end updateY

	// this function doesn't move the RectTransform.
	public static void CornersToAnchors(this RectTransform rectTrans)
	{
		// Zero offsets make the rect fill its anchor box exactly; it moves only if the offsets
		// were not already zero.
		rectTrans.offsetMin = Vector2.zero;
		rectTrans.offsetMax = Vector2.zero;
	}
	
	// this function doesn't move the RectTransform
	public static void AnchorsToCorners(this RectTransform rectTrans)
	{
		// Without a RectTransform parent the anchors cannot be expressed as fractions, so nothing
		// changes.
		RectTransform parentRectTrans = rectTrans.parent as RectTransform;

		if (parentRectTrans == null)
		{
			return;
		}

		// Offsets in pixels are turned into fractions of the parent size; a left offset of 50 in a
		// 500-wide parent with anchorMin.x 0.2 gives 0.3. A zero-sized parent divides by zero.
		Vector2 computedBottomLeftCorner = new Vector2(rectTrans.anchorMin.x + rectTrans.offsetMin.x / parentRectTrans.rect.width, rectTrans.anchorMin.y + rectTrans.offsetMin.y / parentRectTrans.rect.height);
		Vector2 computedUpperRightCorner = new Vector2(rectTrans.anchorMax.x + rectTrans.offsetMax.x / parentRectTrans.rect.width, rectTrans.anchorMax.y + rectTrans.offsetMax.y / parentRectTrans.rect.height);
		rectTrans.anchorMin = computedBottomLeftCorner;
		rectTrans.anchorMax = computedUpperRightCorner;
		// Offsets are cleared after the anchors take over, so the visible rect stays where it was.
		rectTrans.offsetMax = rectTrans.offsetMin = new Vector2(0, 0);
	}

	/// <summary>
	/// This works for stretched and non stretched versions.
	/// </summary>
	/// <param name="rectTrans">Rect trans.</param>
	/// <param name="anchor">Anchor.</param>
	public static void SetAnchor(this RectTransform rectTrans, TextAnchor anchor)
	{

		switch (anchor)
		{
		case TextAnchor.UpperLeft:
			rectTrans.anchorMax = rectTrans.anchorMin = new Vector2(0, 1f);
			break;
		case TextAnchor.UpperCenter:
			rectTrans.anchorMax = rectTrans.anchorMin = new Vector2(.5f, 1f);
			break;
		case TextAnchor.UpperRight:
			rectTrans.anchorMax = rectTrans.anchorMin = new Vector2(1f, 1f);
			break;
		case TextAnchor.MiddleLeft:
			rectTrans.anchorMax = rectTrans.anchorMin = new Vector2(0, .5f);
			break;
		case TextAnchor.MiddleCenter:
			rectTrans.anchorMax = rectTrans.anchorMin = new Vector2(.5f, .5f);
			break;
		case TextAnchor.MiddleRight:
			rectTrans.anchorMax = rectTrans.anchorMin = new Vector2(1f, .5f);
			break;
		case TextAnchor.LowerLeft:
			rectTrans.anchorMax = rectTrans.anchorMin = new Vector2(0, 0);
			break;
		case TextAnchor.LowerCenter:
			rectTrans.anchorMax = rectTrans.anchorMin = new Vector2(.5f, 0);
			break;
		case TextAnchor.LowerRight:
			rectTrans.anchorMax = rectTrans.anchorMin = new Vector2(1f, 0);
			break;
		}									
	}

	/// <summary>
	/// Counterpart to UpdateX: reads the same field UpdateX writes, so read and write are symmetric
	/// for lerping.
	/// </summary>
	public static float XPosition(this RectTransform rectTrans)
	{
		if (IsStretchedHorizontally(rectTrans))
		{
			return rectTrans.offsetMin.x;
		}
		else
		{
			return rectTrans.anchoredPosition.x;
		}
	}

	public static float YPosition(this RectTransform rectTrans)
	{
		if (IsStretchedVertically(rectTrans))
		{
			return rectTrans.offsetMin.y;
		}
		else
		{
			return  rectTrans.anchoredPosition.y;
		}
	}

	/// <summary>
	/// This sets the position of the pivot of the given RectTransform, in the screen resolution.
	/// </summary>
	/// <param name="rectTrans">Rect trans of the GameObject we wish to position.</param>
	/// <param name="screenPosition">Screen position to place the pivot at.</param>
	/// <param name="keepCurrentSize">Passed on for stretched RectTransforms.</param>
	public static void SetScreenPositionByPivot(this RectTransform rectTrans, Vector2 screenPosition, bool keepCurrentSize = true)
	{
		if (IsStretched(rectTrans))
		{
			SetStretchedPositionInScreenResolution(rectTrans, screenPosition, keepCurrentSize);
		}
		else
		{
			SetNonStretchedPosition(rectTrans, screenPosition);
		}
	}

	/// <summary>
	/// This returns true if the rectTrans's anchorMin and anchorMax differ.  This signifies that the RectTrans is in a "stretched" state.
	/// </summary>
	/// <returns><c>true</c>, if stretched, <c>false</c> otherwise.</returns>
	/// <param name="rectTrans">Rect trans.</param>
	private static bool IsStretched(RectTransform rectTrans)
	{
		// Stretched if either axis differs, unlike the per-axis checks above.
		return rectTrans.anchorMax != rectTrans.anchorMin;
	}

	/// <summary>
	/// Converts the given screen position to the reference resolution and positions the stretched RectTransform there.
	/// </summary>
	/// <param name="rectTrans">Rect trans.</param>
	/// <param name="screenPosition">Given position in screen resolution.</param>
	/// <param name="keepCurrentSize">Currently unused.</param>
	private static void SetStretchedPositionInScreenResolution(RectTransform rectTrans, Vector2 screenPosition, bool keepCurrentSize)
	{
		Vector2 refPosition = new Vector2(screenPosition.x * Constants.UIConstants.REFERENCE_OVER_CURRENT_SCREEN.x, screenPosition.y * Constants.UIConstants.REFERENCE_OVER_CURRENT_SCREEN.y);

		SetStretchedPositionInReferenceResolution(rectTrans, refPosition);
	}

	private static void SetStretchedPositionInReferenceResolution(RectTransform rectTrans, Vector2 referencePosition)
	{
		// Takes the pivot position relative to the anchorMin corner of a reference-resolution
		// screen, which assumes the parent covers the full reference resolution.
		Vector2 refPointOfPivot = new Vector2(referencePosition.x - Constants.UIConstants.REFERENCE_RESOLUTION.x * rectTrans.anchorMin.x, referencePosition.y - Constants.UIConstants.REFERENCE_RESOLUTION.y * rectTrans.anchorMin.y);
		
		// Moves from the pivot back to the lower-left corner; a pivot of 0.5 on a 200-wide rect is
		// 100 units in.
		Vector2 pivotToBorderDelta = new Vector2(rectTrans.rect.width * rectTrans.pivot.x, rectTrans.rect.height * rectTrans.pivot.y);
		
		Vector2 newOffset = refPointOfPivot - pivotToBorderDelta;
		// Both offsets get the same value, so the stretched rect is moved rather than resized only
		// when its sizing matches that.
		rectTrans.offsetMin = rectTrans.offsetMax = newOffset;
	}
	
	// this sets the position of a RectTransform that is neither stretched in the horizontal nor vertical directions - with a width and height well defined that is.
	private static void SetNonStretchedPosition(RectTransform rectTrans, Vector2 screenPosition)
	{
		// Screen pixels to reference units; anchoredPosition is measured from the anchor point,
		// which is where the pivot goes.
		Vector2 refPointOfPivot = new Vector2(screenPosition.x * Constants.UIConstants.REFERENCE_OVER_CURRENT_SCREEN.x, screenPosition.y * Constants.UIConstants.REFERENCE_OVER_CURRENT_SCREEN.y);
		// With anchors at 0.5 on a 1920-wide reference, a reference x of 1000 gives an
		// anchoredPosition.x of 40.
		Vector2 refPositionOfRectTransZero = new Vector2(refPointOfPivot.x - Constants.UIConstants.REFERENCE_RESOLUTION.x * rectTrans.anchorMin.x, refPointOfPivot.y - Constants.UIConstants.REFERENCE_RESOLUTION.y * rectTrans.anchorMin.y);
		rectTrans.anchoredPosition = refPositionOfRectTransZero;
	}

	public static void SetDefaultScale (this RectTransform trans) {
		trans.localScale = new Vector3(1, 1, 1);
	}

	public static Vector2 ScreenPositionOfPivot(this RectTransform rectTrans)
	{
		Vector2 refPositionOfPivot = ScreenPositionOfPivotInReferenceResolution(rectTrans);
		return new Vector2(refPositionOfPivot.x * Constants.UIConstants.CURRENT_SCREEN_OVER_REFERENCE.x, refPositionOfPivot.y * Constants.UIConstants.CURRENT_SCREEN_OVER_REFERENCE.y);
	}

	/// <summary>
	/// Adds the anchorMin position to the pivot position within the rect, in reference units and
	/// ignoring scale.
	/// </summary>
	public static Vector2 ScreenPositionOfPivotInReferenceResolution(this RectTransform rectTrans)
	{
		Vector2 refPositionOfRectTransZero = AnchorMinReferencePosition(rectTrans);
		Vector2 refPointOfPivot = new Vector2(rectTrans.offsetMin.x + rectTrans.pivot.x * GetWidth(rectTrans), rectTrans.offsetMin.y + rectTrans.pivot.y * GetHeight(rectTrans));
		
		return refPointOfPivot + refPositionOfRectTransZero;
	}
	
	public static Rect ScreenSpaceRect(this RectTransform rectTrans)
	{
		// We have to use the BottomLeftPos since otherwise we will get posXAtScale * widthAtScale != posX and this will yield incorrect
		// values that will make later calculations pretty bad.
		Vector2 refPositionOfBottomLeft = BottomLeftCoordinateInReferenceResolution(rectTrans);
		
		// Scaling to screen happens after the bottom-left is worked out in reference units.
		float xPosInScreenRes = refPositionOfBottomLeft.x * Constants.UIConstants.CURRENT_SCREEN_OVER_REFERENCE.x;
		float yPosInScreenRes = refPositionOfBottomLeft.y * Constants.UIConstants.CURRENT_SCREEN_OVER_REFERENCE.y;
		// Size includes localScale, so a 100-wide rect at scale 2 on a screen at half the
		// reference width is 100 pixels wide.
		float widthInScreenRes = GetWidth(rectTrans) * rectTrans.localScale.x * Constants.UIConstants.CURRENT_SCREEN_OVER_REFERENCE.x;
		float heightInScreenRes = GetHeight(rectTrans) * rectTrans.localScale.y * Constants.UIConstants.CURRENT_SCREEN_OVER_REFERENCE.y;
		
		Rect screenSpaceRect = new Rect(xPosInScreenRes, yPosInScreenRes, widthInScreenRes, heightInScreenRes);
		return screenSpaceRect;
	}
	
	private static Vector2 BottomLeftCoordinateInReferenceResolution(this RectTransform rectTrans)
	{
		Vector2 refPositionOfRectTransZero = AnchorMinReferencePosition(rectTrans);
		Vector2 refPointOfLowerLeftCorner = new Vector2(refPositionOfRectTransZero.x + rectTrans.offsetMin.x, refPositionOfRectTransZero.y + rectTrans.offsetMin.y);
		
		// When scaled, the corner is scaled about the pivot.
		if(rectTrans.localScale != Vector3.one)
		{ // We then need to fix the positioning that is requested.
			
			// Pivot point in reference units, found from the unscaled lower-left corner.
			Vector2 pivotPosition = new Vector2(refPointOfLowerLeftCorner.x + rectTrans.pivot.x * GetWidth(rectTrans), refPointOfLowerLeftCorner.y + rectTrans.pivot.y * GetHeight(rectTrans));
			Vector2 deltaFromPivotToPosition = new Vector2(refPointOfLowerLeftCorner.x - pivotPosition.x, refPointOfLowerLeftCorner.y - pivotPosition.y);
			// A corner 40 units left of the pivot at scale 0.5 ends 20 units left of it.
			refPointOfLowerLeftCorner = new Vector2(pivotPosition.x + deltaFromPivotToPosition.x * rectTrans.localScale.x, pivotPosition.y + deltaFromPivotToPosition.y * rectTrans.localScale.y);
		}
		
		return refPointOfLowerLeftCorner;
	}
	
	public static Vector2 AnchorMinReferencePosition(this RectTransform rectTrans)
	{
		// Assumes the parent covers the whole reference resolution; nested parents make these
		// positions wrong.
		Vector2 refPositionOfRectTransZero = new Vector2(Constants.UIConstants.REFERENCE_RESOLUTION.x * rectTrans.anchorMin.x, Constants.UIConstants.REFERENCE_RESOLUTION.y * rectTrans.anchorMin.y);
		
		return refPositionOfRectTransZero;	
	}
	
	public static Vector2 AnchorMaxReferencePosition(this RectTransform rectTrans)
	{
		Vector2 refPositionOfRectTransZero = new Vector2(Constants.UIConstants.REFERENCE_RESOLUTION.x * rectTrans.anchorMax.x, Constants.UIConstants.REFERENCE_RESOLUTION.y * rectTrans.anchorMax.y);
		
		return refPositionOfRectTransZero;	
	}
	
	public static Vector2 GetSize(this RectTransform trans)
	{
		return trans.rect.size;
	}
	
	public static float GetWidth(this RectTransform trans)
	{
		return trans.rect.width;
	}
	
	public static float GetHeight(this RectTransform trans)
	{
		return trans.rect.height;
	}
	
	/// <summary>
	/// Sets the size of the RectTransform.  Does not modify anchors or pivots. If you have all of your RectTransforms anchored to bottom/left this should be fine,
	/// however there are cases where you need to modify the pivot, stretch anchors, etc, at which point you will either need to write your own SetSize version or not use this one.
	/// </summary>
	/// <param name="trans">Trans.</param>
	/// <param name="newSize">New size.</param>
	public static void SetSize(this RectTransform trans, Vector2 newSize)
	{
		// Grows or shrinks around the pivot: with pivot 0.25 and width growing by 100, the left
		// edge moves 25 and the right edge 75.
		Vector2 oldSize = trans.rect.size;
		Vector2 deltaSize = newSize - oldSize;
		trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
		trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
	}
	
	public static void SetWidth(this RectTransform trans, float newSize) {
		SetSize(trans, new Vector2(newSize, trans.rect.size.y));
	}
	
	public static void SetHeight(this RectTransform trans, float newSize) {
		SetSize(trans, new Vector2(trans.rect.size.x, newSize));
	}

	// lerping

	public static IEnumerator LerpToX(this RectTransform rectTrans, float targetX, float duration)
	{
		float timer = 0f;
		// Start is sampled once; other changes during the lerp are overwritten each frame.
		float originalX = rectTrans.XPosition();
		
		while( timer < duration )
		{
			rectTrans.UpdateX(Mathf.Lerp(originalX, targetX, timer/duration) );
			timer += Time.deltaTime;
			yield return null;
		}
		
		rectTrans.UpdateX(targetX);
	}
	
	public static IEnumerator LerpToY(this RectTransform rectTrans, float targetY, float duration)
	{
		float timer = 0f;
		float originalY = rectTrans.YPosition();
		
		while( timer < duration )
		{
			rectTrans.UpdateY(Mathf.Lerp(originalY, targetY, timer/duration) );
			timer += Time.deltaTime;
			yield return null;
		}
		
		rectTrans.UpdateY(targetY);
	}

}
