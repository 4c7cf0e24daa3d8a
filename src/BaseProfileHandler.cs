/*
 * Base MonoBehaviour for components that react to a profile through HandleBaseProfile.
 */
using UnityEngine;

public abstract class BaseProfileHandler : MonoBehaviour
{
    public abstract void HandleBaseProfile(BaseProfile profile);
}
