/*
 * Turns left mouse clicks into button events. A press casts a ray up to 10 units from the main
 * camera and raises the hit UIButton's press. The release goes to that same button if it is still
 * active.
 */
using UnityEngine;

public class MenuInput : MonoBehaviour
{
	private UIButton _guiButton;

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			Debug.DrawRay(ray.origin, ray.direction * 10);
			RaycastHit hit;
			_guiButton = null;
			if(Physics.Raycast(ray.origin, ray.direction,out hit, 10))
			{
				_guiButton = hit.collider.gameObject.GetComponent<UIButton>();
				if (_guiButton != null)
				{
					_guiButton.RaiseButtonPressed();
				}
			}
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			if (_guiButton != null && _guiButton.gameObject.activeSelf)
			{
				_guiButton.RaiseButtonReleased((Vector2)Input.mousePosition);
			}
		}
	}
}
