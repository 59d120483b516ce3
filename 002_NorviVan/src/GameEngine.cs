/*
 * Sets up per-scene globals: Awake touches the SceneSwitcher singleton, connects the music handler
 * to the profile settings and sets a 60 frame target with vsync, then Start plays the soundtrack.
 */
using UnityEngine;
using NorviVan;

public class GameEngine : MonoBehaviour
{
    public ParallaxBackground frontWaterBackground;
    public ParallaxBackground backWaterBackground;
    public ParallaxBackground frontCloudBackground;
    public ParallaxBackground backCloudBackground;

    public AudioClip soundtrack;

    void Awake() 
    {
        var switcher = SceneSwitcher.instance;
        MusicHandler.currentHandler.Connect(Profile.getInstance().data.settings);

        Application.targetFrameRate = 60;
        QualitySettings.vSyncCount = 1;
    }
    void Start()
    {
        MusicHandler.currentHandler.PlayMusic(soundtrack, 1f, true, 0.5f);
    }

    void Update()
    {

    }
}
