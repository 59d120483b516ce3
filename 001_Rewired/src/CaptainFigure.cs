/*
 * Walks a figure at a fixed height toward the main camera's x, and animates it only while it
 * moves. Update does nothing until Init supplies the island renderer. Travel is kept between a
 * left limit CAPTAIN_SPEED units before the first island and a right limit RIGHT_BORDER past the
 * last island.
 */
using UnityEngine;

public class CaptainFigure : MonoBehaviour {

	BasicAnimation animation;
	const float CAPTAIN_SPEED = 50;
	const float MIN_MOVE_DISTANCE = 5;
	float basePos;

	const float RIGHT_BORDER = 1;

	IslandRenderer iRenderer;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(iRenderer != null)
		{
			// Outside the open range between the two limits, the figure holds still with its
			// animation off.
			if(transform.position.x > iRenderer.islandList[0].transform.position.x - CAPTAIN_SPEED  && transform.position.x < iRenderer.islandList[iRenderer.islandList.Count-1].transform.position.x + RIGHT_BORDER)
			{
				// Moving needs the camera to be over MIN_MOVE_DISTANCE away and the figure to be
				// over that far from the limit it walks toward. For example, a first island at 100
				// gives a left limit of 50, so a figure at 53 following a camera at 0 stops.
				if(Mathf.Abs(Camera.main.transform.position.x - transform.position.x) > MIN_MOVE_DISTANCE && ((Camera.main.transform.position.x < transform.position.x && Mathf.Abs(transform.position.x - (iRenderer.islandList[0].transform.position.x - CAPTAIN_SPEED)) > MIN_MOVE_DISTANCE) || (Camera.main.transform.position.x > transform.position.x && Mathf.Abs(transform.position.x - (iRenderer.islandList[iRenderer.islandList.Count-1].transform.position.x + RIGHT_BORDER)) > MIN_MOVE_DISTANCE)))
				{
					if(!animation.enabled)
					{
						animation.enabled = true;
					}

					transform.position = Vector3.MoveTowards(transform.position, new Vector3(Camera.main.transform.position.x, basePos, transform.position.z), CAPTAIN_SPEED * Time.deltaTime);

					if(transform.position.x <= iRenderer.islandList[0].transform.position.x - CAPTAIN_SPEED)
					{
						transform.position = new Vector3(iRenderer.islandList[0].transform.position.x - 14, basePos, transform.position.z);
					}
					else if(transform.position.x >=  iRenderer.islandList[iRenderer.islandList.Count-1].transform.position.x + RIGHT_BORDER)
					{
						transform.position = new Vector3(iRenderer.islandList[iRenderer.islandList.Count-1].transform.position.x + RIGHT_BORDER - RIGHT_BORDER, basePos, transform.position.z);
					}
				}
				else
				{
					animation.enabled = false;
				}
			}
			else
			{
				if(animation.enabled)
				{
					animation.enabled = false;
				}
			}
		}
	}

	public void Init(IslandRenderer _renderer, float _basePos)
	{
		animation = GetComponent<BasicAnimation>();
		iRenderer = _renderer;
		basePos = _basePos;
	}
}
