/*
 * Component holding a label object, a build-info file name and a ten-character SHA limit; Update
 * does no work.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildInfoLoader : MonoBehaviour {

    [SerializeField]
    private GameObject _labelObject;

    private const string BUILD_INFO_FILE_NAME = "BuildDateAndSHA.txt";
    private const int SHA_MAX_LENGTH = 10;

    UnityEngine.UI.Text _buildInfoLabel;
    bool _loadingInfoLabel = false;

    void Update()
    {
    }
}
