using System;

// The player's progress parameters as SaveGame keeps them: the field names are the save keys.
[Serializable]
public class Parameters {
    /// <summary>
    /// Renaming this field changes its save key, so values in existing saves no longer load into
    /// it.
    /// </summary>
    public int prestige;
}
