/*
 * Describes one downloadable patch file, built either from a server PatchEntity via FromURL or
 * from a saved string via FromData. FromData reads the fields in exactly the order toData writes
 * them. The stored Version keeps only the last two digits of the game version, while
 * ObmeLorPatchSet uses the higher digits as its major version. HashInvalid checks downloaded bytes
 * against the stored checksum.
 */
using System;
using ObmeLor.Common;

public class ObmeLorPatch {

    public const int RELEASE_VERSION_DIVISOR = 100;

    /// <summary>
    /// Derives the name and local path from the URL's last path segment. For example,
    /// ".../maps_0203.bundle?v=2" gives tokens "maps_0203", extension ".bundle" and Name "maps". A
    /// file name without '_' makes the Substring call for Name throw.
    /// </summary>
    public static ObmeLorPatch FromURL(PatchEntity patch, string localDirectory) {

        ObmeLorPatch ret = new ObmeLorPatch();
        ret.DownloadURL = patch.PatchLocation;
        var tokens = ret.DownloadURL.Substring(ret.DownloadURL.LastIndexOf('/') + 1);
        if (tokens.LastIndexOf('?') > 0) {
            tokens = tokens.Substring(0, tokens.LastIndexOf('?'));
        }
        var dotIdx = tokens.LastIndexOf('.');
        var extension = string.Empty;
        if (dotIdx >= 0) {
            extension = tokens.Substring(dotIdx);
            tokens = tokens.Substring(0, dotIdx);
        }
        ret.FileSize = patch.PatchSize;
        ret.Hash = !string.IsNullOrEmpty(patch.Hash) ? uint.Parse(patch.Hash) : 0;
        // A game version of 1203 % 100 gives Version 3.
        ret.Version = patch.GameVersion % RELEASE_VERSION_DIVISOR;
        ret.Name = tokens.Substring(0, tokens.LastIndexOf('_'));
        // No separator is inserted here, so localDirectory must already end with one.
        ret.LocalPath = localDirectory + tokens + extension;
        ret.NeedsDownload = true;
        return ret;
    }

    public static ObmeLorPatch FromData(string data) {

        ObmeLorPatch ret = new ObmeLorPatch();
        string token = "\\|/";
        int startIdx = 0;
        // Fields are separated by backslash-pipe-slash. A missing separator makes the length
        // negative and Substring throws, and a field that contains the separator shifts every
        // later field.
        int endIdx = data.IndexOf(token) - startIdx;
        ret.Name = data.Substring(startIdx, endIdx);
        startIdx += endIdx + token.Length;
        endIdx = data.IndexOf(token, startIdx) - startIdx;
        ret.LocalPath = data.Substring(startIdx, endIdx);
        startIdx += endIdx + token.Length;
        endIdx = data.IndexOf(token, startIdx) - startIdx;
        ret.DownloadURL = data.Substring(startIdx, endIdx);
        startIdx += endIdx + token.Length;
        endIdx = data.IndexOf(token, startIdx) - startIdx;
        ret.FileSize = int.Parse(data.Substring(startIdx, endIdx));
        startIdx += endIdx + token.Length;
        endIdx = data.IndexOf(token, startIdx) - startIdx;
        ret.Hash = uint.Parse(data.Substring(startIdx, endIdx));
        startIdx += endIdx + token.Length;
        endIdx = data.IndexOf(token, startIdx) - startIdx;
        ret.Version = int.Parse(data.Substring(startIdx, endIdx));
        startIdx += endIdx + token.Length;
        // LoadedSuccessfully is not part of the saved form, so it starts as false.
        ret.NeedsDownload = bool.Parse(data.Substring(startIdx));
        return ret;
    }

    public string Name { get; private set; }
    public string LocalPath { get; private set; }
    public string DownloadURL { get; private set; }
    public int FileSize { get; private set; }
    public uint Hash { get; private set; }
    public int Version { get; private set; }
    public bool NeedsDownload { get; set; }
    public bool LoadedSuccessfully { get; set; }

    private ObmeLorPatch() {}

    public bool OutOfDate(ObmeLorPatch patch) {
        return Version < patch.Version;
    }

    public string toData() {
        string token = "\\|/";
        return Name + token + LocalPath + token + DownloadURL + token + FileSize + token + Hash + token + Version + token + NeedsDownload;
    }

    public bool HashInvalid(byte[] buffer) {
        var crc = Crc32.Compute(31337, buffer);
        return Hash != crc;
    }
}
