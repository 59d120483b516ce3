/*
 * Keeps an island's sprites and walking chicken in step with its ShipWreckChickenTileStruct.
 * Refresh runs once on Start and again whenever ShipWreckProcessor changes the tile. Each call
 * returns any previous chicken to the pool, sets the island and icon sprites for the current
 * status, spawns a pooled chicken variant where the status needs one, and finally copies the
 * unpressed sprite onto the icon and its glow.
 */
using DG.Tweening;
using UnityEngine;

public class ShipwreckChicken : MonoBehaviour
{

    public BuildingInteractionIcon targetIcon;
    public SpriteRenderer sr;
    public Sprite normalEmpty;
    public Sprite pressedEmpty;
    public Sprite wreckNormal;
    
    public Sprite wreckPressed;

    public Sprite chickenNormal;
    public Sprite chickenPressed;
    public BasicAnimation wreckedisle;

    public GameObject debris;

    public Sprite wreckedClear;
    public Sprite chickenPrep;

    public GameObject walkingChicken;
    /// <summary>
    /// Ordered by growth: growing chickens use every entry except the last, which is kept for the
    /// CHICKEN status.
    /// </summary>
    public GameObject[] chickenPrefabVariants;

    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        ShipWreckChickenTileStruct tileStruct = targetIcon.islandTile as ShipWreckChickenTileStruct;
        // Runs before the switch, so each Refresh replaces the pooled chicken instead of stacking
        // a new one beside it.
        if (walkingChicken != null) IxnenexPoolManager.Return(walkingChicken);
        switch (tileStruct.status)
        {
            // The empty island only changes the icon sprites; sr keeps whatever sprite it already
            // had.
            case ShipWreckChickenTileStruct.ISLAND_STATUS.NORMAL:
                targetIcon.pressedSprite = pressedEmpty;
                targetIcon.unpressedSprite = normalEmpty;
                break;
            case ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN:
                if (tileStruct.chickenStage == ShipWreckChickenTileStruct.CHICKEN_STAGE.EMPTY)
                {
                    sr.sprite = wreckedClear;
                }
                else
                {
                    sr.sprite = chickenPrep;
                    // if chicken is still growing spawn a walking, cute sprite like chickens
                    if (tileStruct.chickenStage == ShipWreckChickenTileStruct.CHICKEN_STAGE.GROWING)
                    {
                        // Maps growth 0 to 15 onto the variant indices. With four variants, growth
                        // 7 gives floor(7/15*3) = 1, and growth 15 gives 3, which the next line
                        // lowers to 2 so the last variant stays reserved.
                        int chickenGrowthIndex = Mathf.FloorToInt(tileStruct.chickenGrowth / 15f * (chickenPrefabVariants.Length - 1));
                        
                        if(chickenGrowthIndex == chickenPrefabVariants.Length - 1) chickenGrowthIndex--;
                        // Each Refresh spawns a new pooled chicken and reparents it; the previous
                        // walkingChicken went back to the pool above.
                        GameObject chicken = IxnenexPoolManager.Create(chickenPrefabVariants[chickenGrowthIndex], transform.position, Quaternion.identity);
                        chicken.transform.SetParent(transform);
                        chicken.GetComponent<ChickenCharacter>().Init(sr);
                        walkingChicken = chicken;
                    }
                }

                targetIcon.pressedSprite = chickenPressed;
                targetIcon.unpressedSprite = chickenNormal;
                break;
            case ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN:
                sr.sprite = chickenPrep;
                targetIcon.pressedSprite = chickenPressed;
                targetIcon.unpressedSprite = chickenNormal;
                // spawn the biggest chicken variant at last stage
                GameObject snitch = IxnenexPoolManager.Create(chickenPrefabVariants[chickenPrefabVariants.Length - 1], transform.position, Quaternion.identity);
                snitch.transform.SetParent(transform);
                snitch.GetComponent<ChickenCharacter>().Init(sr);
                walkingChicken = snitch;
                break;
            // Only this status turns on the debris object and the wreck animation.
            case ShipWreckChickenTileStruct.ISLAND_STATUS.SHIPWRECKED:
                targetIcon.pressedSprite = wreckPressed;
                targetIcon.unpressedSprite = wreckNormal;
                debris.gameObject.SetActive(true);
                wreckedisle.enabled = true;
                break;
        }
        //update the sprites normal, non-highlighted version
        targetIcon.GetComponent<SpriteRenderer>().sprite = targetIcon.unpressedSprite;
        if (targetIcon.glow != null)
        {
            targetIcon.glow.sprite = targetIcon.unpressedSprite;
        }
    }
}
