/*
 * Moves the object back and forth along its own up axis. It waits a random time, moves for
 * _duration seconds at one unit per second, then reverses direction for the next cycle.
 */
using UnityEngine;

public class VerticalPositionChanger : MonoBehaviour
{
    [SerializeField] float _duration = 4.0f;
    [SerializeField] float _waitTimeMinimum = 5.0f;
    [SerializeField] float _waitTimeMaximum = 20.0f;

    float _waitTime;

    float _waitTimeElapsed;
    float _durationElapsed;

    bool _goingUp = true;

    void Start()
    {
        // Float Random.Range includes both ends, so with the defaults the wait is 5 to 20 seconds.
        _waitTime = Random.Range(_waitTimeMinimum, _waitTimeMaximum);
    }

    void Update()
    {
        if(_waitTimeElapsed <= _waitTime)
        {
            _waitTimeElapsed += Time.deltaTime;
            return;
        }

        if (_durationElapsed <= _duration)
        {
            if (_goingUp)
            {
                transform.position += transform.up * Time.deltaTime;
            }
            else
            {
                transform.position -= transform.up * Time.deltaTime;
            }

            _durationElapsed += Time.deltaTime;
        }
        else
        {
            // Resets both timers and flips direction. With the default 4-second duration, the
            // object rises about 4 units, then later sinks about 4 units.
            _durationElapsed = 0;
            _waitTimeElapsed = 0;
            _waitTime = Random.Range(_waitTimeMinimum, _waitTimeMaximum);
            _goingUp = !_goingUp;
        }

    }
}
