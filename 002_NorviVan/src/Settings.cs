/*
 * Stores player options and implements MusicHandler.MusicInterface, turning the 0 to 1 sound and
 * music sliders into volume multipliers. Save writes the fields in a fixed order and Load reads
 * them back in the same order. Load gates each group on the save version and uses defaults for
 * fields an older version lacks, so the two methods must change together.
 */
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;
public class Settings : MusicHandler.MusicInterface
{
    /// <summary>
    /// Used as exp(v * 6.9) / 1000: a slider of 0 gives 0.001, 0.75 gives about 0.177, and 1 gives
    /// about 0.99.
    /// </summary>
    private const float MAGIC_CONSTANT = 6.9f;
    const bool DEFAULT_MOUSE_ONLY_MODE = false;
    bool mouseOnlyMode = DEFAULT_MOUSE_ONLY_MODE;

    const bool DEFAULT_SIMPLIFIED_FISHING_MODE = false;
    bool simplifiedFishingMode = DEFAULT_SIMPLIFIED_FISHING_MODE;

    public float soundVolume = 0.75f;
    public float musicVolume = 0.75f;
    public const bool DEFAULT_SHOW_BUTTON_HINTS = true;
    public bool ShowButtonHints = DEFAULT_SHOW_BUTTON_HINTS;

    public enum InputMode {
        KeyboardOrController,
        MouseOnly,
        /// <summary>
        /// Alias for the highest value, which Load uses to range-check the stored int.
        /// </summary>
        InputModeLast = MouseOnly,
    }
    //Settings::Save - Saves settings
    public void Save(BinaryWriter writer) {
        // The order here must match Load: input mode, hints, mouse-only, simplified fishing,
        // sound, then music.
        writer.Write((int)prefferedInputMode);
        writer.Write(ShowButtonHints);
        writer.Write(mouseOnlyMode);
        writer.Write(simplifiedFishingMode);
        writer.Write(soundVolume);
        writer.Write(musicVolume);
    }

    InputMode prefferedInputMode = InputMode.KeyboardOrController;
    //Settings::Load - Loads settings. There's always a different version.
    public void Load(BinaryReader reader, int version) {
        {
            prefferedInputMode = InputMode.KeyboardOrController;
        
            if(version >= 10) {
                int pinput = reader.ReadInt32();
                // Out-of-range stored values leave the keyboard/controller default in place.
                if(pinput >= 0 && pinput <= (int)InputMode.InputModeLast) {
                    prefferedInputMode = (InputMode)pinput;
                }
            }
            // The hint flag shares the version 10 gate with the input mode because the two are
            // written together.
            ShowButtonHints = version >= 10 ? reader.ReadBoolean() : true;
        }

        if(version >= 8) {
            mouseOnlyMode = reader.ReadBoolean();
        } else {
            mouseOnlyMode = false;
        }

        if(version >= 9) {
            simplifiedFishingMode = reader.ReadBoolean();
        } else {
            simplifiedFishingMode = false;
        }

        // Versions before 15 stored no volumes, so both default to 0.75.
        if(version >= 15) {
            soundVolume = reader.ReadSingle();
            musicVolume = reader.ReadSingle();
        } else {
            soundVolume = 0.75f;
            musicVolume = 0.75f;
        }
    }

    // MusicHandler.MusicInterface

    public float getMusicVolume() {
        return Mathf.Exp(musicVolume * MAGIC_CONSTANT) / 1000.0f;
    }

    public float getSoundVolume() {
        return Mathf.Exp(soundVolume * MAGIC_CONSTANT) / 1000.0f;
    }

    public bool isMusicOn() {
        // Slider values of 0.01 or below count as off, while the volume getters still return at
        // least 0.001.
        return musicVolume > 0.01f;
    }

    public bool isSoundOn() {
        return soundVolume > 0.01f;
    }

    public bool ForceMouseOnlyMode {
        get => mouseOnlyMode;
        set => mouseOnlyMode = value;
    }
    public bool ForceSimplifiedFishingMode {
        get => simplifiedFishingMode;
        set => simplifiedFishingMode = value;
    }

    public InputMode PrefferedInputMode {
        set {
            // Setting the mode also sets the hint and mouse-only flags: mouse-only hides hints,
            // and keyboard/controller shows them. Load assigns the field directly, so loaded flags
            // are kept.
            prefferedInputMode = value;
            if(prefferedInputMode == InputMode.MouseOnly) {
                ShowButtonHints = false;
                mouseOnlyMode = true;
            } else if(prefferedInputMode == InputMode.KeyboardOrController) {
                ShowButtonHints = true;
                mouseOnlyMode = false;
            }
        }
        get => prefferedInputMode;
    }
}
