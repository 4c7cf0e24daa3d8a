/*
 * Endlessly replays particle clouds chosen at random from the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SporeCloudRotator : MonoBehaviour
{
    [SerializeField] ParticleSystem[] _sporeClouds;

    void Start()
    {
        StartCoroutine(PlaySporeClouds());
    }

    public IEnumerator PlaySporeClouds()
    {
            while(true)
            {
                    if (_sporeClouds != null && _sporeClouds.Length > 0)
                    {
                            // Integer Random.Range excludes the maximum, so this index is always
                            // valid. A cloud that is still alive is skipped for this round.
                            ParticleSystem sporeCloud = _sporeClouds[Random.Range(0, _sporeClouds.Length)];
                            if (!sporeCloud.IsAlive())
                            {
                                    float sporeCloudAnimationTime = sporeCloud.duration;
                                    sporeCloud.Stop();
                                    sporeCloud.Clear();
                                    sporeCloud.Play();
                                    // Waits for the cloud's full duration before the extra pause,
                                    // so the next pick comes at least duration plus 1 second
                                    // later.
                                    yield return new WaitForSeconds(sporeCloudAnimationTime);
                            }
                    }
                    // Integer Random.Range(1, 3) yields a pause of 1 or 2 seconds.
                    yield return new WaitForSeconds(Random.Range(1, 3));
            }
    }
}
