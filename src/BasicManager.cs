/*
 * Abstract contract for level-part managers: JSON serialize and populate, GUI and label hooks, an
 * untyped object list, rescanning the scene, placing an object at a point, and cleanup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObmeLor.Common.JsonParser;

public abstract class BasicManager {
    public abstract void Serialize (JsonWriter writer);
    public abstract void Populate (JsonReader reader);
    public abstract void ShowGUI ();
    public abstract IList Objects { get; set; }
    public abstract void UpdateObjects ();
    public abstract void ShowLabel (GUIStyle style);
    public abstract GameObject AddAtPosition (Vector3 position);
    public abstract void CleanUp ();
}
