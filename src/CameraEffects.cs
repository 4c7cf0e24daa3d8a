using UnityEngine;
using System.Collections;

public class CameraEffects : MonoBehaviour {

    private Camera _camera;
    
    /// <summary>
    /// Show an x on the screen where a person click(does not track person position)
    /// </summary>
    [SerializeField]
    private GameObject _pingObject;

    /// <summary>
    /// Give shake camera a place to look
    /// </summary>
    [SerializeField]
    private float minY;

    [SerializeField]
    private float maxY;

    [SerializeField]
    private float minX;

    [SerializeField]
    private float maxX;

    [SerializeField]
    private GameObject _leftIndicator;

    [SerializeField]
    private GameObject _rightIndicator;

    [SerializeField]
    private GameObject _upIndicator;

    [SerializeField]
    private GameObject _downIndicator;

    [SerializeField]
    private float _fadeDuration;

    [SerializeField]
    private float _indicatorDisplayDuration;

    [SerializeField]
    private Vector3 _damageDirection;

    private void Awake() {
        _camera = GetComponent<Camera>();
    }
    /// <summary>
    /// Shake the camera to create a stress effect to the user
    /// Originally used for rockets
    /// </summary>
    /// <param name="duration"></param>
    public void ShakeCamera(float duration)
    {
        // Uses the serialized shake ranges; the overload below takes per-call ranges instead.
        StartCoroutine(ShakeCameraRoutine(duration, minY, maxY, minX, maxX));
    }

    /// <summary>
    /// Shake the camera to create a stress effect to the user
    /// Originally used for rockets
    /// </summary>
    /// <param name="duration"></param>
    /// <param name="minY"></param>
    /// <param name="maxY"></param>
    /// <param name="minX"></param>
    /// <param name="maxX"></param>
    public void ShakeCamera(float duration, float minY, float maxY, float minX, float maxX)
    {
        StartCoroutine(ShakeCameraRoutine(duration, minY, maxY, minX, maxX));
    }

    private IEnumerator ShakeCameraRoutine(float duration, float minY, float maxY, float minX, float maxX)
    {
        // The original local position is restored after the loop, so overlapping shakes can
        // restore a position that is already offset.
        Vector3 origninalLocalPosition = _camera.transform.localPosition;
        while (duration > 0f)
        {
            // The local position is replaced, not offset, so each frame jumps to a random point in
            // the given ranges around the parent.
            _camera.transform.localPosition = Vector3.up * Random.Range(minY, maxY) + Vector3.right * Random.Range(minX, maxX);

            yield return null;
            // Time is subtracted after the yield, so a duration of zero or less never moves the
            // camera and never changes the position.
            duration -= Time.deltaTime;
        }
        _camera.transform.localPosition = origninalLocalPosition;
    }

    /// <summary>
    /// SetF0V(float)
    /// will set the FOV to a value from a number
    /// </summary>
    public void SetFOV(float amount, float duration)
    {
        StartCoroutine(FOVRoutine(amount, duration));
    }

    private IEnumerator FOVRoutine(float amount, float duration)
    {
        float originalFov = _camera.fieldOfView;
        float startDuration = duration;
        while (duration > 0)
        {
            // The fraction runs from 0 toward 1. With startDuration 0.5 and 0.25 left, the FOV is
            // halfway between original and target.
            _camera.fieldOfView = Mathf.Lerp(originalFov, amount, (startDuration - duration) / startDuration);
            yield return null;
            duration -= Time.deltaTime;
        }
        // The target is set outright at the end because the last loop step stops short of 1. A
        // zero duration jumps straight there.
        _camera.fieldOfView = amount;
    }

    /// <summary>
    /// Function to place the x object where there player is clicking
    /// </summary>
    public void PlacePing(Vector2 screenPoint)
    {
        Ray ray = _camera.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0));
        RaycastHit hit;
        // Only hits within the far clip plane place a ping, so clicks on empty sky do nothing.
        if (Physics.Raycast(ray, out hit, _camera.farClipPlane))
        {
            Instantiate(_pingObject, hit.point, Quaternion.identity);
        }
    }

    /// <summary>
    /// DamageIndicator(Vector3)
    /// Will turn on the damage indicator to shows where the player clicked. Will only turn on one indicator per click
    /// </summary>
    /// <param name="direction"></param>
    public void DamageIndicator(Vector3 direction)
    {
        // The argument is a world position. Subtracting the camera position turns it into a
        // direction from the camera.
        direction -= _camera.transform.position;
        direction.Normalize();

        GameObject xFacedIndicator = null;
        GameObject zFacedIndicator = null;

        // Only world x and z are tested, not the camera's own axes. So the chosen indicator does
        // not follow the camera's yaw.
        if (0 > direction.x)
        {
            xFacedIndicator = _leftIndicator;
        }
        else
        {
            xFacedIndicator = _rightIndicator;
        }
        if (0 > direction.z)
        {
            zFacedIndicator = _downIndicator;
        }
        else
        {
            zFacedIndicator = _upIndicator;
        }

        // The larger of |x| and |z| decides the axis. A tie, such as a source straight above,
        // picks the z-facing indicator.
        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.z))
        {
            // Renderer.material makes a per-renderer copy, so fading here does not touch the
            // shared material.
            StartCoroutine(MaterialFadeInOut(xFacedIndicator.GetComponent<Renderer>().material, 0f, 1f, _fadeDuration, _indicatorDisplayDuration));
        }
        else
        {
            StartCoroutine(MaterialFadeInOut(zFacedIndicator.GetComponent<Renderer>().material, 0f, 1f, _fadeDuration, _indicatorDisplayDuration));
        }
    }

    private IEnumerator MaterialFadeInOut(Material fadeMaterial, float startAlpha, float endAlpha, float fadeDuration, float displayDuration)
    {
        
        Color indicatorColor = fadeMaterial.color;

        float duration = fadeDuration;
        while (duration > 0f)
        {
            // The fraction divides by the _fadeDuration field, not the parameter; the two match
            // only because every call passes the field.
            indicatorColor.a = Mathf.Lerp(startAlpha, endAlpha, (_fadeDuration - duration) / _fadeDuration);
            SetMaterialAlpha(fadeMaterial, indicatorColor);
            
            yield return null;
            duration -= Time.deltaTime;
        }
        indicatorColor.a = endAlpha;
        SetMaterialAlpha(fadeMaterial, indicatorColor);

        // The indicator holds full alpha for displayDuration before fading back out. Repeated hits
        // start overlapping coroutines on the same material.
        yield return new WaitForSeconds(displayDuration);

        duration = fadeDuration;
        while (duration > 0f)
        {
            indicatorColor.a = Mathf.Lerp(endAlpha, startAlpha, (_fadeDuration - duration) / _fadeDuration);
            SetMaterialAlpha(fadeMaterial, indicatorColor);

            yield return null;
            duration -= Time.deltaTime;
        }
        indicatorColor.a = startAlpha;
        SetMaterialAlpha(fadeMaterial, indicatorColor);
    }

    private void SetMaterialAlpha(Material mat, Color color)
    {
        // A material with neither property is left unchanged.
        if (mat.HasProperty("_Color"))
        {
            mat.SetColor("_Color", color);
        }
        else if (mat.HasProperty("_Alpha"))
        {
            mat.SetFloat("_Alpha", color.a);
        }
    }
}
