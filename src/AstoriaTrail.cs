/*
 * Lets a particle trail outlive what it is attached to: Dissipate detaches it, then Update stops
 * emission and waits until every particle has died.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class AstoriaTrail : MonoBehaviour
{
    bool _isDissipating;

    void Update()
    {
        if (_isDissipating)
        {
            if (GetComponent<ParticleSystem>().emissionRate > 0)
            {
                GetComponent<ParticleSystem>().emissionRate = 0f;
            }

            if (!GetComponent<ParticleSystem>().IsAlive())
            {
                // Destroys the detached trail GameObject along with this component.
                Destroy(gameObject);
            }
        }
    }

    public void Dissipate(DamageInfo info)
    {
        // Without unparenting, destroying the former parent would destroy the trail along with it.
        transform.parent = null;
        _isDissipating = true;
    }
}
