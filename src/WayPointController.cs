/*
 * Waypoint marker. It activates its object, then plays the intro or outro clip to show or hide. It
 * turns to face a direction by setting only its z rotation.
 */
using UnityEngine;

public class WaypointController : UIElement 
{
	private const string INTRO_ANIM = "intro";
	private const string OUTRO_ANIM = "outro";

	private Animation _animation;

	protected override void Awake()
	{
		base.Awake();
		// This is null when no Animation component is attached, and the display calls then only
		// activate the object.
		_animation = GetComponent<Animation>();
	}
	public void DisplayWaypoint(bool shouldDisplay)
	{
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		if(shouldDisplay)
		{
			if(_animation != null)
			{ _animation.Play(INTRO_ANIM); }
		}
		else
		{
			if(_animation != null)
			{ _animation.Play(OUTRO_ANIM); }
		}
	}
	public void PointInDirection(float angle)
	{
		ElementTransform.eulerAngles = new Vector3(ElementTransform.eulerAngles.x, 
		                                           ElementTransform.eulerAngles.y,
		                                           angle);
	}
}
