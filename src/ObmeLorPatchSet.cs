/*
 * Keeps the known patches keyed by name, plus a major version, and persists them as JSON through
 * SaveData and LoadData. PushServerPatch merges server patches, replacing a stored one only when
 * the incoming minor version is higher.
 */
using System;
using System.Collections.Generic;
using ObmeLor.Common.JsonParser;
using ObmeLorEngine.Core.Data;
using UnityEngine;

public class ObmeLorPatchSet : ILocalGameDataComponent {
    public int MajorVersion { get; private set; }
    public Dictionary<string, ObmeLorPatch> Patches { get; private set; }

    public ObmeLorPatchSet()
    {
        MajorVersion = 0;
        Patches = new Dictionary<string, ObmeLorPatch>();
        LabelName = "patchSet";
    }

    public bool SaveData(object writer, DataType dataType)
    {
        // Live data is neither written nor read; only other data types persist the set.
        if (dataType == DataType.Live) {
			return false;
        }

        Write(writer, "version", MajorVersion.ToString());

        int idx = 0;
        // Patches are saved under keys p0, p1 and so on, in dictionary order, and LoadData accepts
        // any key starting with "p".
        foreach (var patch in Patches.Values) {
            Write(writer, "p" + idx++, patch.toData());
        }
		return true;
	}

	private void Write(object writer, string name, string savedValue) {
		((JsonWriter)writer).WritePropertyName(name);
		((JsonWriter)writer).Write(savedValue);
	}

	public bool LoadData(string key, object reader, DataType dataType) {
		if (dataType == DataType.Live) {
			return false;
		}

		((JsonReader)reader).Read();

		var val = ((JsonReader)reader).Value.ToString();

        if (val != null) {
            if (key == "version") {
                MajorVersion = int.Parse(val);
            } else if (key.StartsWith("p")) {
                var patch = ObmeLorPatch.FromData(val);
                // Add throws if two saved entries carry the same Name.
                Patches.Add(patch.Name, patch);
            }
            // Returns true for any key that yields a value, including keys it ignores.
            return true;
        }

		return false;
	}

    public string LabelName { get; set; }


    public bool NeedsUpdate(int serverVersion) {
        return MajorVersion < serverVersion;
    }

    public void PushServerPatch(PatchEntity patchEntity, string localDirectory) {

        ObmeLorPatch patch = ObmeLorPatch.FromURL(patchEntity, localDirectory);
        // Integer division keeps the higher digits, so GameVersion 1203 gives 12, and MajorVersion
        // never decreases.
        MajorVersion = Mathf.Max(MajorVersion, patchEntity.GameVersion / ObmeLorPatch.RELEASE_VERSION_DIVISOR);
        if (Patches.ContainsKey(patch.Name)) {
            // An equal version keeps the stored entry, including its NeedsDownload flag.
            if (Patches[patch.Name].OutOfDate(patch)) {
                Patches[patch.Name] = patch;
            }
        } else {
            Patches.Add(patch.Name, patch);
        }
    }
}
