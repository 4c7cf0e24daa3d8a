using UnityEngine;

public class ExplodingFrogTrigger : MonoBehaviour
{
	#region Private Fields
	[SerializeField]
	private ExplodingFrog _explodingFrog;
	[SerializeField]
	private float _verticalProximity;
	#endregion Private Fields

	#region Private Methods
	#region Unity Methods

	/// <summary>
	/// OnTriggerEnter is called when a collider comes within range of the trigger
	/// </summary>
	/// <param Name="other">The collider entering the trigger</param>
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.GetComponent<Player>() != null)
		{
			// Only players within _verticalProximity height of the frog set it off, so players far
			// above or below the frog do not.
			if (Mathf.Abs(other.transform.position.y - _explodingFrog.transform.position.y) <= _verticalProximity)
			{
				_explodingFrog.TriggerExplosion();
			}
		}
	}
	#endregion //Unity Methods
	#endregion //Private Methods
}
