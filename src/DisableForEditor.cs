/*
 * Defines a MonoBehaviour whose Awake is empty, so attaching it changes nothing.
 */
using UnityEngine;

public class DisableForEditor : MonoBehaviour 
{


	private void Awake ()
	{
	}

}
