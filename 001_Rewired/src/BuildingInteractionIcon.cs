using DG.Tweening;
using UnityEngine;

/// <summary>
/// Clickable icon over a building of the island strip. A click shows the pressed sprite and opens
/// the building menu with the options of the building's processor.
/// </summary>
public class BuildingInteractionIcon : MonoBehaviour
{
    public Sprite pressedSprite;
    public Sprite unpressedSprite;
    public SpriteRenderer glow;
    [HideInInspector]
    public IslandTileStruct islandTile;

    const float PRESS_TIME = 0.15f;
    const float FADE_IN_TIME = 0.5f;

    public void Init(IslandTileStruct tile)
    {
        islandTile = tile;
    }

    void SetSprite(Sprite sprite)
    {
        GetComponent<SpriteRenderer>().sprite = sprite;
        if (glow != null)
        {
            glow.sprite = sprite;
        }
    }

    public void OnMouseDown()
    {
        // Ignored while the scene has its controls disabled (house designer).
        if (LocalMapScene.instance.sceneControls.disableControls)
        {
            return;
        }
        BuildingProcessor.BuildingInteractor processor = BuildingProcessorFactory.GetTileProcessor(islandTile);
        if (processor == null)
        {
            return;
        }
        MusicHolder.instance.PlayButtonConfirm();
        // Icons without pressed art keep their sprite.
        if (pressedSprite != null)
        {
            SetSprite(pressedSprite);
            DOTween.Sequence().AppendInterval(PRESS_TIME).AppendCallback(() => SetSprite(unpressedSprite));
        }
        BuildingInteractionMenu.activeMenu.Init(processor.getBuildingOptions());
    }

    public void FadeIn()
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        sr.color = new Color(1, 1, 1, 0);
        sr.DOFade(1, FADE_IN_TIME);
    }
}
