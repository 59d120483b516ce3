/*
 * Lays island buildings and bridges out left to right from pooled prefabs. A running cursor,
 * lastX, moves by half a sprite width before each placement and by half minus 2 after it, so
 * neighbours overlap by two units. Init builds a whole island; AddTile appends a bridge and a
 * tile, with a drop-in and material fade when just built. Buildings are kept in islandList for
 * lookups by type or x position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class IslandRenderer : MonoBehaviour 
{
  public Canvas mainCanvas; // needed for effects

  SpriteOrderingGenerator islandOrderGenerator;

  public Material buildingMaterial;
  public Material normalMaterial;

  [System.Serializable]
  public struct IslandDisplay
  {
    public string buildingType;
    public GameObject[] buildingDisplay;
  }
  public IslandDisplay[] possibleIslandSprites;

	// Bridges
	public GameObject[] bridgeVariations;

  public List<GameObject> islandList;

  public MultipathConnector waypointConnector;
  private IslandMapStruct activeIsland;

  public float firstCalculatedCameraPos;

  private float lastX;
  public float rightBorder;

  public GameObject GetTileBuilding(string buildingName, int genome)
  {
    for (int i = 0; i < possibleIslandSprites.Length; i++)
    {
      if(possibleIslandSprites[i].buildingType.ToLower() == buildingName.ToLower())
      {
        // Type names match case-insensitively. genome picks a variant clamped to the last one, so
        // genome 5 with three variants uses index 2; if no type matches, the result is null.
        return possibleIslandSprites[i].buildingDisplay[Mathf.Min(possibleIslandSprites[i].buildingDisplay.Length - 1, genome)];
      }
    }
    return null;
  }

  public const float TILE_FLY_IN_TIME = 0.75f;
  public const float TILE_REVEAL_TIME = 1f;

  public void AddTileToChain(IslandTileStruct tile, bool justBuilt)
  {
    GameObject buildingPrefab = GetTileBuilding(tile.buildingType,tile.biome);

    float lastXToCurrentTileZero = lastX;

    if(tile.buildingType == "ixnenex_mansion")
    {
      // The mansion is placed 60 units past the cursor and later moves the cursor by its own
      // reported width, not by sprite halves.
      lastXToCurrentTileZero += 60;
    }
    else
    {
      SpriteRenderer newSR = buildingPrefab.GetComponent<SpriteRenderer>();
      // Worked: with lastX 0 and a 100-wide sprite, the centre goes at 50; after placement, lastX
      // becomes 98.
      lastX += newSR.sprite.rect.width / 2;
      lastXToCurrentTileZero = lastX;
    }

    float yCoordinate = 0;

    BuildingCoordinateAdjuster buildingCoordinateSetter = buildingPrefab.GetComponent<BuildingCoordinateAdjuster>();

    if (buildingCoordinateSetter != null)
    {
      yCoordinate = buildingCoordinateSetter.adjustedDrawCoordinates.y;
      // The adjuster's x shifts both this building and the cursor left; its y sets the building's
      // height, otherwise 0.
      lastX -= buildingCoordinateSetter.adjustedDrawCoordinates.x;
      lastXToCurrentTileZero -= buildingCoordinateSetter.adjustedDrawCoordinates.x;
      buildingCoordinateSetter.tileId = tile.tileId;
    }
    
    GameObject islandBase = IxnenexPoolManager.Create(buildingPrefab, new Vector3(lastXToCurrentTileZero, yCoordinate), Quaternion.identity);

    islandBase.GetComponentInChildren<BuildingInteractionIcon>().Init(tile);

    if (tile.buildingType == "ixnenex_mansion")
    { 
      lastX = lastXToCurrentTileZero + islandBase.GetComponent<MansionDisplay>().GetWidth();
    }
    else
    {
      SpriteRenderer isr = islandBase.GetComponent<SpriteRenderer>();

      isr.sortingOrder = islandOrderGenerator.RequestNewOrder();

      lastX += (isr.sprite.rect.width / 2) - 2;
    }

    islandList.Add(islandBase);

		if(justBuilt)
		{
			SingletonTemplate<ObserverEngine>.instance.SendGameMessage("", new ObserverEngine.ObserverMessage("BUILDING_BUILT_KEY"));
      // The coroutine starts before the 200-unit drop. Its first pass only swaps the material, and
      // it reads the screen position only after the fly-in wait.
      StartCoroutine(BuildBuilding(islandBase.GetComponent<SpriteRenderer>(), TILE_FLY_IN_TIME, TILE_REVEAL_TIME, buildingMaterial, normalMaterial));
			islandBase.transform.position -= new Vector3(0, 200);
			islandBase.transform.DOMoveY(islandBase.transform.position.y + 200, TILE_FLY_IN_TIME).SetEase(Ease.InSine).OnComplete(() =>
			{
				BuildingInteractionIcon icon = islandBase.GetComponentInChildren<BuildingInteractionIcon>();
				if (icon != null)
					icon.FadeIn();
			});
		}

    waypointConnector.connectedPaths.Add(islandBase.GetComponent<WaypointPathHolder>());
    rightBorder = lastX;
	}

	IEnumerator BuildBuilding(SpriteRenderer sr, float initialWait, float duration, Material initialMaterial, Material finalMaterial)
	{
    // Fades on a hidden copy of the material so the shared asset is untouched, and destroys the
    // copy at the end.
    Material createdMaterial = new Material(initialMaterial);
    createdMaterial.hideFlags = HideFlags.HideAndDontSave;

    sr.sharedMaterial = createdMaterial;
		sr.sharedMaterial.SetFloat("_OneColorStrength", 1);
    
		yield return new WaitForSeconds(initialWait/2);
		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.buildingBeingBuilt, 1f, 1f, 1.5f);

		yield return new WaitForSeconds(initialWait/2);

		float t = 0;
		// lastAppear starts at 0, so a burst appears on the loop's first frame and then every 0.1
		// seconds. Its value carries into the next loop, where bursts continue only for the first
		// quarter of the fade.
		float lastAppear = 0;

		while (t < 0.35f)
		{
			lastAppear -= Time.deltaTime;
			if (lastAppear < 0)
			{
        EffectDirector.activeDirector.CreateConvergingUI
				(
					EffectDirector.activeDirector.uiBurstParticlePrefabNoGlow,
          0.25f,
					5,
					EffectDirector.activeDirector.uiEffectHolder.transform,
					Color.white,
					true,
          Camera.main.WorldToScreenPoint(sr.gameObject.transform.position),
          ((sr.sprite.rect.size.x) * mainCanvas.transform.localScale.x)
        );
				lastAppear = 0.1f;
			}
			t += Time.deltaTime;
			yield return null;
		}

    t = 0;

		while (t < duration)
		{
			if (t < duration / 4)
			{
				lastAppear -= Time.deltaTime;
				if (lastAppear < 0)
				{
					EffectDirector.activeDirector.CreateConvergingUI
					(
					  EffectDirector.activeDirector.uiBurstParticlePrefabNoGlow,
					  0.25f,
					  5,
					  EffectDirector.activeDirector.uiEffectHolder.transform,
					  Color.white,
					  true,
            Camera.main.WorldToScreenPoint(sr.gameObject.transform.position),
            ((sr.sprite.rect.size.x) * mainCanvas.transform.localScale.x));
					lastAppear = 0.1f;
				}
			}

			t += Time.deltaTime;
			// The one-color strength falls linearly from 1 to 0; with duration 1, at t = 0.5 it is
			// 0.5.
			sr.sharedMaterial.SetFloat("_OneColorStrength", Mathf.Max(0, 1 - (t / duration)));
			yield return null;
		}
    DestroyImmediate(createdMaterial);
    sr.sharedMaterial = finalMaterial;
		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.buildingDoneBuilt, IslandRenderer.TILE_FLY_IN_TIME, 0.8f, 0.5f);
	}

  public void AddBridge(bool justBuilt, int biome = 0)
	{
    // Reads the last placed tile, so islandList must already hold at least one building.
    BuildingCoordinateAdjuster bca = islandList[islandList.Count - 1].GetComponent<BuildingCoordinateAdjuster>();

		GameObject bridreli = bridgeVariations[biome];
		SpriteRenderer bsr = bridreli.GetComponent<SpriteRenderer>();
    lastX += bsr.sprite.rect.width / 2;

		if (bca != null)
    {
      lastX += bca.adjustedDrawCoordinatesAfter.x;
    }

		// Bridges sit at a fixed y of -11 and are not added to islandList, so lookups only ever
		// see buildings.
		GameObject bridge = IxnenexPoolManager.Create(bridreli, new Vector3(lastX, -11), Quaternion.identity);
    SpriteRenderer sr = bridge.GetComponent<SpriteRenderer>();
    sr.sortingOrder = islandOrderGenerator.RequestNewOrder();

		if (justBuilt)
			bridge.GetComponent<Bridge>().GradualAppear(1.75f);
		
		lastX += (bsr.sprite.rect.width / 2) - 2;
  }

  public void Init(IslandMapStruct _drawableIsland)
  {
    islandOrderGenerator = new SpriteOrderingGenerator(2);

    activeIsland = _drawableIsland;

    float lastRightX = 0;

    for (int i = 0; i < activeIsland.tiles.Count; i++)
    {
      AddTileToChain(activeIsland.tiles[i], false);
      lastRightX = lastX;

      // Bridges go only between tiles, never after the last, and each one uses the first tile's
      // biome.
      if (i != activeIsland.tiles.Count - 1)
        AddBridge(false, _drawableIsland.tiles[0].biome); 
    }

    // The camera position is set only for a single-tile island, as half of its right edge.
    if (activeIsland.tiles.Count == 1)
      firstCalculatedCameraPos = lastRightX / 2;
  }

	internal void AddTile(IslandTileStruct tile, bool justBuilt)
	{
		// The bridge comes first so it links the previous tile to this one, always with the biome
		// 0 variant.
		AddBridge(justBuilt);
		AddTileToChain(tile, justBuilt);
  }

  public GameObject getTileWithType(string tileType)
  {
    for (int i = 0; i < islandList.Count; i++)
    {
      BuildingInteractionIcon bi = islandList[i].GetComponentInChildren<BuildingInteractionIcon>();
      if (bi != null)
      {
        // Unlike GetTileBuilding, this match is case-sensitive; the first matching building is
        // returned, or null if none matches.
        if (bi.islandTile.buildingType == tileType)
          return islandList[i];
      }
    }
    return null;
  }

	public int GetBuildingAt(float xPosition, float lookupRange)
	{
		for (int i = 0; i < islandList.Count; i++)
    {
      // Returns the first building whose x lies strictly inside the range. A building at 150
      // matches a query at 140 with range 20, since 120 < 150 < 160; no match gives -1.
      if (islandList[i].transform.position.x > xPosition - lookupRange && islandList[i].transform.position.x < xPosition + lookupRange)
			{
				return i;
			}
		}
		return -1;
	}
}
