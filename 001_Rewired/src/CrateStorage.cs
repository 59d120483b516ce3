/*
 * Takes the crate a Human carries when it reaches the active waypoint, lays the crate out in a
 * grid under this object and credits its item data to relevantContainer. TakeCrate hands the most
 * recently stored crate back out.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrateStorage : MonoBehaviour
{
  public int cratesPerRow;
  public int maxCrateRows = 0;
  public List<GameObject> crates;
  public Waypoint activeWaypoint;

  public Vector3 baseCratePos;
  [HideInInspector]
  public ResourceContainer relevantContainer;

  // Use this for initialization
  void Start()
  {
    activeWaypoint.reachWaypointCallback = PutCrate;
  }

  // Update is called once per frame
  void Update()
  {

  }

  public void PutCrate(GameObject visitingObject)
  {
    Human h = visitingObject.GetComponent<Human>();
    if(h != null)
    {
      Human.CarriedItem crate = h.TakeItem();

      if (crate != null)
      {
        crate.crateObject.transform.SetParent(transform);

        SpriteRenderer sr = crate.crateObject.GetComponent<SpriteRenderer>();
        crate.crateObject.transform.localScale = Vector3.one;
        // The grid slot comes from the count before adding. With cratesPerRow 3 and 4 stored
        // crates, column 4 % 3 = 1 and row 4 / 3 = 1, so the crate sits one sprite width and one
        // height from baseCratePos. cratesPerRow must be above zero.
        crate.crateObject.transform.localPosition = new Vector3(baseCratePos.x + sr.sprite.rect.width * (crates.Count % cratesPerRow), baseCratePos.y + sr.sprite.rect.height * (crates.Count / cratesPerRow));

        crates.Add(crate.crateObject);

        if(crate != null)
          relevantContainer.Add(crate.itemData.key, crate.itemData.amount, ResourceLoader.activeLoader.GetResource(crate.itemData.key).maxStackSize);
      }
    }
  }


  public GameObject TakeCrate()
  {
    GameObject returned = null;

    if(crates.Count > 0)
    {
      // Last in, first out; an empty list returns null.
      returned = crates[crates.Count - 1];
      crates.RemoveAt(crates.Count - 1);
    }
    return returned;
  }

}
