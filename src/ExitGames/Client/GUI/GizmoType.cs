using ExitGames.Client.GUI;
using UnityEngine;

namespace ExitGames.Client.GUI {
    /// <summary>
    /// The type of Gizmo to draw
    /// </summary>
    public enum GizmoType {
        /// <summary>
        /// Filled and wire forms of sphere and cube.
        /// </summary>
        WireSphere, Sphere, WireCube, Cube
    }
}
