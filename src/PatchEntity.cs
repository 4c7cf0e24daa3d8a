using UnityEngine;

/// <summary>
/// A content patch as the server lists it: where to download it, its size and checksum (as
/// text), the version it belongs to (major version times 100 plus the patch number) and the
/// platform it is built for.
/// </summary>
public class PatchEntity
{
    public string PatchLocation { get; set; }

    public int PatchSize { get; set; }

    public string Hash { get; set; }

    public int GameVersion { get; set; }

    public RuntimePlatform GamePlatformType { get; set; }
}
