/*
 * Stores audio, display and input options, starting from defaults and the current Unity screen
 * state, and writes them as a fixed sequence of binary fields. Load reads that sequence back.
 * Fields missing from older save versions are filled with defaults so the stream position stays
 * aligned.
 */
using UnityEngine;
using System.IO;

public class Settings : MusicHandler.MusicInterface
{
  
    public float soundVolume = 1f;
    public float musicVolume = 0.5f;

    /// <summary>
    /// Screen state is sampled when the object is created, so these fields start from whatever
    /// resolution and mode are active then.
    /// </summary>
    public bool fullScreenMode = Screen.fullScreen;
    public int screenW = Screen.width;
    public int screenH = Screen.height;
    public int displayIndex = 0;
    public int frameLimitIndex = 1;
    public bool dockingAnimations = true;
    public int islandScrollSensitivity = 3;
    public int mouseScrollwheelSensitivity = 1;
    public bool hardwareCursor = false;
    public bool showWeeklySummary = true;
    public bool showUpgradeCosts = true;
    public bool fixedIslandScrollSpeed = false;
    /// <summary>
    /// frameLimitIndex selects an entry here; the default index 1 maps to 60.
    /// </summary>
    public static readonly int[] FRAMERATE_CAPS = {30, 60, 90, 120, 144, -1 };
    private const float MAGIC_CONSTANT = 6.9f;

    public float getMusicVolume()
    {
        // Maps the 0 to 1 slider value exponentially: 0.5 gives about exp(3.45)/1000 ≈ 0.0315, and
        // 1 gives about 0.99. 0 gives 0.001, which isMusicOn treats as off.
        return (Mathf.Exp(MAGIC_CONSTANT * musicVolume)) / 1000.0f;
    }

    public float getSoundVolume()
    {
        return (Mathf.Exp(MAGIC_CONSTANT * soundVolume)) / 1000.0f;
    }

    public bool isMusicOn()
    {
        // Slider values of 0.01 or less count as off.
        return musicVolume > 0.01f;
    }

    public bool isSoundOn()
    {
        return soundVolume > 0.01f;
    }


    public void Save(BinaryWriter writer)
    {
        // Field order here defines the save layout; Load must read the same types in the same
        // order.
        writer.Write(soundVolume);
        writer.Write(musicVolume);

        writer.Write(screenW);
        writer.Write(screenH);
        writer.Write(fullScreenMode);

        writer.Write(frameLimitIndex);
        writer.Write(dockingAnimations);
        writer.Write(islandScrollSensitivity);
        writer.Write(mouseScrollwheelSensitivity);
        writer.Write(hardwareCursor);

        writer.Write(showWeeklySummary);
        writer.Write(showUpgradeCosts);

        writer.Write(fixedIslandScrollSpeed);
    }

    public void Load(BinaryReader reader, int saveVer)
    {
        soundVolume = reader.ReadSingle();
        musicVolume = reader.ReadSingle();
        screenW = reader.ReadInt32();
        screenH = reader.ReadInt32();
        fullScreenMode = reader.ReadBoolean();
        // Saves before version 10 stop after fullScreenMode, so these fields get defaults instead
        // of being read.
        if (saveVer < 10)
        {
            frameLimitIndex = 1; // Default 60 fps
            dockingAnimations = true;
            islandScrollSensitivity = 3;
            mouseScrollwheelSensitivity = 1;
            hardwareCursor = false;
            showWeeklySummary = true;
            showUpgradeCosts = true;
        }
        else
        {
            frameLimitIndex = reader.ReadInt32();
            dockingAnimations = reader.ReadBoolean();
            islandScrollSensitivity = reader.ReadInt32();
            mouseScrollwheelSensitivity = reader.ReadInt32();
            hardwareCursor = reader.ReadBoolean();
            showWeeklySummary = reader.ReadBoolean();
            showUpgradeCosts = reader.ReadBoolean();
        }
        // Only streams of version 13 or newer contain this flag; older ones get false without
        // reading.
        if (saveVer < 13)
            fixedIslandScrollSpeed = false;
        else
            fixedIslandScrollSpeed = reader.ReadBoolean();
    }

}
