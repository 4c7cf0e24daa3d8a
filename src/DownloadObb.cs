/*
 * Immediately hands off to the scene named Bootloader when started.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class DownloadObb:MonoBehaviour
{
    void Start() {
        Application.LoadLevel("Bootloader");
    }
}
