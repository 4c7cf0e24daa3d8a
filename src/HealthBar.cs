using UnityEngine;

/// <summary>
/// Contains a reference to a health bar prefab and handles updating its state.
/// </summary>
public class HealthBar : MonoBehaviour {

	/// <summary>
    /// The bar that displays the remaining health.
    /// </summary>
    [SerializeField] UICutoffBar _cutOffBar;

	/// <summary>
	/// transform of this instance
	/// </summary>
	Transform _transform;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		_transform = transform;
	}

    protected virtual void Update() 
    {
        //Billboard effect to face the camera.
        FaceCurrentCamera();
    }

    protected void FaceCurrentCamera()
    {
        if (CameraManager.Instance.CurrentCamera != null)
        {
            // Copies the camera's rotation rather than aiming at its position, so every bar stays
            // parallel to the screen.
            _transform.rotation = CameraManager.Instance.CurrentCamera.transform.rotation;
		}
    }
    
    /// <summary>
    /// Updates the cut off bar to the current health.
    /// </summary>
    public virtual void UpdateHealthBar(float health, float maxHealth)
    {
        if (_cutOffBar != null)
        {
            //Display as a percentage.
            float normalizedHealth = Mathf.Clamp(health, 0, maxHealth) / maxHealth;
            _cutOffBar.SetToPercent(normalizedHealth);
        }
    }

    public void MakeVisible(bool state)
    {
        gameObject.TrySetActive(state);
    }
}
