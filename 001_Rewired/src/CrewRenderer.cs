/*
 * Spawns pooled crew figures from prefabs: humans, the captain, customers and pack animals. Each
 * spawn asks the shared humanOrderingGenerator for its draw order. When a waypoint list is given,
 * its WaypointFollower starts on that list at speed 80 with the caller's last-waypoint callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrewRenderer : MonoBehaviour 
{
	public SpriteOrderingGenerator humanOrderingGenerator = new SpriteOrderingGenerator(3); // two persons can be at any point. human order is 1, player order is+1
	public GameObject humanPrefab;
	public GameObject captainPrefab;
	public GameObject cratePrefab;
	public GameObject[] customerPrefabs;
	public GameObject[] packAnimalPrefabs;
  
  public GameObject CreateHuman(List<Waypoint> waypointsToFollow, Vector3 position, ResourceContainer.StoredItem carriedItem, WaypointFollower.OnLastWaypointCallback wptCallback)
	{
		GameObject humanObject = IxnenexPoolManager.Create(humanPrefab, position, Quaternion.identity);
		humanObject.GetComponent<Human>().SetDrawOrder(humanOrderingGenerator.RequestNewOrder());
		if (waypointsToFollow != null)
		{
			humanObject.GetComponent<WaypointFollower>().Init(waypointsToFollow, 80f, wptCallback);
		}
		if (carriedItem != null)
		{
      // A carried item gets its own pooled crate object 3.5 units above the spawn point, paired
      // with the item data and handed to the Human to hold.
      Human.CarriedItem c = new Human.CarriedItem();
      c.crateObject = IxnenexPoolManager.Create(cratePrefab, position + new Vector3(0, 3.5f), Quaternion.identity);
      c.itemData = carriedItem;
      humanObject.GetComponent<Human>().Take(c);
		}
		return humanObject;
  }

	/// <summary>
	/// Takes position before the waypoint list, the reverse of CreateHuman and CreateCustomer, and
	/// never carries an item.
	/// </summary>
	public GameObject CreateCaptain(Vector3 position, List<Waypoint> waypointsToFollow, WaypointFollower.OnLastWaypointCallback wptCallback)
	{
		GameObject humanObject = IxnenexPoolManager.Create(captainPrefab, position, Quaternion.identity);
		humanObject.GetComponent<Human>().SetDrawOrder(humanOrderingGenerator.RequestNewOrder());
		if (waypointsToFollow != null)
		{
			humanObject.GetComponent<WaypointFollower>().Init(waypointsToFollow, 80f, wptCallback);
		}
		return humanObject;
  }

	public GameObject CreateCustomer(List<Waypoint> waypointsToFollow, Vector3 position, WaypointFollower.OnLastWaypointCallback wptCallback)
	{
    // Random.Range with integer arguments excludes the upper bound, so the index is always valid;
    // customerPrefabs must not be empty.
    GameObject customerObject = IxnenexPoolManager.Create(customerPrefabs[Random.Range(0, customerPrefabs.Length)], position, Quaternion.identity);
    customerObject.GetComponent<Human>().SetDrawOrder(humanOrderingGenerator.RequestNewOrder());
    if (waypointsToFollow != null)
		{
      // The walking animation runs only for customers given a path; standing ones stay still.
      customerObject.GetComponent<BasicAnimation>().enabled = true;
      customerObject.GetComponent<WaypointFollower>().Init(waypointsToFollow, 80f, wptCallback);
    }
    else
		{
      customerObject.GetComponent<BasicAnimation>().enabled = false;
    }
    return customerObject;
  }
    
	/// <summary>
	/// Pack animals get a random prefab and a draw order but no path or cargo.
	/// </summary>
	public GameObject CreatePackAnimal(Vector3 position)
	{
		GameObject packAnimal = IxnenexPoolManager.Create(packAnimalPrefabs[Random.Range(0, packAnimalPrefabs.Length)], position, Quaternion.identity);
		packAnimal.GetComponent<Human>().SetDrawOrder(humanOrderingGenerator.RequestNewOrder());
		return packAnimal;
	}
}
