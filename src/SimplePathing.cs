using UnityEngine;
using System.Linq;

/// <summary>
/// Used for making objects follow a predefined path
/// </summary>
public class SimplePathing : MonoBehaviour
{
    /// <summary>
    /// Prefab containing the different road styles and the transform path
    /// </summary>
    public LevelPath Path { get; set; }

    [SerializeField]
    private float _speed = 1.0f;

    private void Start()
    {
        // Movement only starts when a path with at least one point is set before Start runs;
        // setting Path afterwards has no effect.
        if(Path != null && Path.Points.Count > 0)
        {
            iTween.Init(gameObject);
            // With ping-pong looping, the object travels back and forth along the points
            // indefinitely at a constant speed.
            iTween.MoveTo(gameObject, iTween.Hash("path", Path.Points.ToArray(), "speed", _speed, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.linear));
        }
    }
}
