/*
 * Stores region settings: two toggles, an internal 32 by 32 by 32 size, and per-axis density
 * values of 10.
 */
using System;
using UnityEngine;

public class LightProbeRegion : MonoBehaviour
{
	public Boolean Distribute;
	public Boolean ShowDensityField;

	internal Single width = 32f;
	internal Single height = 32f;
	internal Single depth = 32f;

	public Single hDensity = 10f;
	public Single wDensity = 10f;
	public Single dDensity = 10f;
}
