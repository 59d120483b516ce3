/*
 * Runs a gathering job. After one of the StartGathering overloads sets a mode, Update sends crew
 * along crewPath through crewRenderer, one every 3 seconds while fewer than assignedCrew are out,
 * and each dispatch uses up one unit of gatherAmount. Start wires chopWaypoint to
 * GathererVisiting. That method holds an empty-handed worker for 2.5 seconds with effects, then
 * gives it a crate item: either a random amount of resourceType or one taken from a source
 * container. The worker comes back through ReturnCrew, which stores the item in targetContainer.
 * Once no crew is out and nothing is left, ReturnCrew grants captain experience, clears the mode
 * and calls the done callback.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DG.Tweening;

public class ResourceGatheringPoint : MonoBehaviour {

	/// <summary>
	/// ReturnCrew invokes this once, when the last crew member comes back and no dispatches remain.
	/// </summary>
	public delegate void OnDoneCallback();

	public Waypoint chopWaypoint;
	public AudioClip[] gatheringSounds;
	public Color gatheringParticleColor;
	public GameObject resourcePrefab;

	/// <summary>
	/// Both StartGathering overloads set this; GathererVisiting ignores every visitor while it is
	/// false.
	/// </summary>
	[HideInInspector] public bool gatheringEnabled;

	/// <summary>
	/// Grows in Update whenever no crew member can be sent, and is reset to zero on each dispatch.
	/// </summary>
	float timeSinceLastCrewSent = 0f;

	const float INTERVAL_BETWEEN_CREW_ASSIGNMENTS = 3f;

	/// <summary>
	/// assignedCrew caps how many crew are out at once; crewInUse goes up in Update and down in
	/// ReturnCrew.
	/// </summary>
	int assignedCrew;
	int crewInUse;

	CrewRenderer crewRenderer;
	List<Waypoint> crewPath;

	/// <summary>
	/// Supplies items in FirstIslandSweep mode only.
	/// </summary>
	ResourceContainer preDefinedGatherContainer;

	GatherMode resourceGatheringMode;

	ResourceContainer targetContainer;

    string resourceType;
    /// <summary>
    /// Counts the crew dispatches still allowed, not an amount of resource; Update subtracts one
    /// per crew member sent.
    /// </summary>
    int gatherAmount;
    /// <summary>
    /// Inclusive bounds for the random amount carried per trip in NaturalResources mode.
    /// </summary>
    int amountPerPieceMin;
	int amountPerPieceMax;

	OnDoneCallback onDoneCb;

	enum GatherMode {
		None,
        NaturalResources,
		FirstIslandSweep
	}

	// Use this for initialization
	void Start () {
		chopWaypoint.reachWaypointCallback = GathererVisiting;
    }

	/// <summary>
	/// The mode is None before any StartGathering call and after ReturnCrew ends the job, so this
	/// returns false then; otherwise it stays true while dispatches remain.
	/// </summary>
	bool canGather() {
		if (resourceGatheringMode == GatherMode.None) {
			return false;
		} else {
			return (gatherAmount > 0);
		}
	}

	// Update is called once per frame
	void Update () {
		if (canGather()) {
			// The timer keeps growing while all crew are out, so a crew member who returns after
			// the interval is sent again on the next frame. Example: assignedCrew 2 and
			// gatherAmount 5 give five trips, with at most two crew out at once.
			if (timeSinceLastCrewSent > INTERVAL_BETWEEN_CREW_ASSIGNMENTS && crewInUse < assignedCrew) {
				timeSinceLastCrewSent = 0f;
				crewInUse += 1;
				// ReturnCrew is passed as the callback that receives the crew object when it comes
				// back.
				crewRenderer.CreateHuman(crewPath, crewPath[0].transform.position, null, ReturnCrew);
				gatherAmount -= 1;
			} else {
				timeSinceLastCrewSent += Time.deltaTime;
			}
		}
	}

	public void ReturnCrew(GameObject crewMan) {
		crewInUse -= 1;

		// The item is handled only if the crew object has a Human that carries something; the crew
		// object goes back to the pool either way.
		Human returningHuman = crewMan.GetComponent<Human>();

		if (returningHuman != null) {
			Human.CarriedItem ci = returningHuman.TakeItem();

			if (ci != null) {
				// show pickup effect
				GameObject flyingText = IxnenexPoolManager.Create(EffectDirector.activeDirector.flyingTextPrefab, Camera.main.WorldToScreenPoint(crewMan.transform.position), Quaternion.identity);
				flyingText.GetComponent<FlyUpText>().Init("+" + ci.itemData.amount.ToString(), ResourceLoader.activeLoader.GetResource(ci.itemData.key).icon);
				// The text appears at the crew member's screen position, under the UI effect
				// holder, at double scale.
				flyingText.transform.SetParent(EffectDirector.activeDirector.uiEffectHolder.transform);
				flyingText.transform.localScale = Vector3.one * 2;

				// The stack size comes from ResourceLoader, which gives 0 when no loader is
				// active.
				targetContainer.Add(ci.itemData.key, ci.itemData.amount, ResourceLoader.GetMaxStackSize(ci.itemData.key));
				MusicHolder.instance.PlayItemPlacedSound();
				// The crate goes back to the pool once its contents are stored.
				IxnenexPoolManager.Return(ci.crateObject);
			}
		}

		IxnenexPoolManager.Return(crewMan);

		// gatherAmount can reach zero while crew are still walking back, so the job ends only when
		// the last of them returns.
		if (crewInUse == 0 && !canGather()) {
			// done gathering
			Profile.getInstance().activeSession.captain.captainExp.GainExp(50);
			// Clearing the mode makes canGather false, so Update stops dispatching.
			resourceGatheringMode = GatherMode.None;
			onDoneCb();
		}
	}

	public void StartGathering(ResourceContainer _targetContainer, int _assignedCrew, CrewRenderer _crewRenderer, List<Waypoint> _crewPath, string _resourceType, int _gatherAmount, int _amountPerPieceMin, int _amountPerPieceMax, OnDoneCallback _onDoneCb) {
		// With the timer already equal to the interval, the strict comparison in Update fails on
		// the first frame, which adds deltaTime. The first crew member therefore leaves on the
		// second frame.
		timeSinceLastCrewSent = INTERVAL_BETWEEN_CREW_ASSIGNMENTS;

		resourceType = _resourceType;
		amountPerPieceMax = _amountPerPieceMax;
		amountPerPieceMin = _amountPerPieceMin;
		onDoneCb = _onDoneCb;
		targetContainer = _targetContainer;
		crewInUse = 0;
		gatheringEnabled = true;

		assignedCrew = _assignedCrew;
		crewRenderer = _crewRenderer;
		crewPath = _crewPath;
		gatherAmount = _gatherAmount;

		resourceGatheringMode = GatherMode.NaturalResources;
	}

	public void StartGathering(ResourceContainer _targetContainer, ResourceContainer _sourceContainer, int _assignedCrew, CrewRenderer _crewRenderer, List<Waypoint> _crewPath, OnDoneCallback _onDoneCb) {
		timeSinceLastCrewSent = INTERVAL_BETWEEN_CREW_ASSIGNMENTS;

		onDoneCb = _onDoneCb;
		targetContainer = _targetContainer;
		crewInUse = 0;
		gatheringEnabled = true;

		assignedCrew = _assignedCrew;
		crewRenderer = _crewRenderer;
		crewPath = _crewPath;
		// The dispatch count equals the source's ItemAmount(), and each visit removes one unit
		// through RemoveAt(index, 1).
		gatherAmount = _sourceContainer.ItemAmount();
		preDefinedGatherContainer = _sourceContainer;

		resourceGatheringMode = GatherMode.FirstIslandSweep;
	}

	void PlayGatherEffect(GameObject worker) {
		// gathering effects
		if (gatheringSounds.Length > 0) {
			EffectDirector.activeDirector.CreateResourceBurst(worker.transform.position, 1f, gatheringParticleColor);
			// Random.Range with ints excludes its upper bound, so any clip index from 0 to
			// Length-1 can be picked.
			MusicHandler.currentHandler.PlayAudio(gatheringSounds[Random.Range(0, gatheringSounds.Length)], 1f, 1f, 0.5f, true, false, false, false, 0.1f);
		}
	}

	const float WAIT_INTERVAL = 2.5f;
	/// <summary>
	/// This is 0.625 s, so the three effects fire at 0, 0.625 and 1.25 seconds into the 2.5 second
	/// hold.
	/// </summary>
	const float WAIT_INTERVAL_QUARTER = WAIT_INTERVAL / 4.0f;

	public void GathererVisiting(GameObject potentialGatherer) {
		if (gatheringEnabled) {
			Human worker = potentialGatherer.GetComponent<Human>();

			// Only Humans with no carried item are held, so a worker already carrying a crate
			// passes the waypoint untouched.
			if (worker != null && worker.carriedItem == null) {
				IxnenexPoolManager.Create(EffectDirector.activeDirector.thinkingPrefab, worker.transform.position + new Vector3(0, 10), Quaternion.identity);

				// evenly spread the gather sounds over the entire gather period
				if (gatheringSounds.Length > 0) {
					var sequence = DOTween.Sequence();
					sequence.AppendCallback(() => PlayGatherEffect(potentialGatherer));
					sequence.AppendInterval(WAIT_INTERVAL_QUARTER);
					sequence.AppendCallback(() => PlayGatherEffect(potentialGatherer));
					sequence.AppendInterval(WAIT_INTERVAL_QUARTER);
					sequence.AppendCallback(() => PlayGatherEffect(potentialGatherer));
				}

				// wait until done gathering, then give the gatherer an item to work with
				worker.GetComponent<WaypointFollower>().HoldUp(
					WAIT_INTERVAL,
					delegate (GameObject human) {
						// The mode is read when the hold ends, not when the worker arrives.
						if (resourceGatheringMode == GatherMode.FirstIslandSweep) {

							int randomIndex = preDefinedGatherContainer.GetRandomItemIndex();

							// With -1 no item is taken, and this worker gets nothing to carry.
							if (randomIndex != -1) {
								ResourceContainer.StoredItem itemToGather = preDefinedGatherContainer.RemoveAt(randomIndex, 1);

								Human.CarriedItem ci = new Human.CarriedItem();
								ci.crateObject = IxnenexPoolManager.Create(resourcePrefab, worker.transform.position + new Vector3(0, 3.5f), Quaternion.identity);
								ci.itemData = itemToGather;

								human.GetComponent<Human>().Take(ci);
							}
						} else {
							// The int upper bound is exclusive, so the +1 makes the maximum
							// reachable: min 2 and max 4 give 2, 3 or 4.
							int randomAmount = Random.Range(amountPerPieceMin, amountPerPieceMax + 1);
							ResourceContainer.StoredItem itemToGather = new ResourceContainer.StoredItem(resourceType, randomAmount);

							Human.CarriedItem ci = new Human.CarriedItem();
							ci.crateObject = IxnenexPoolManager.Create(resourcePrefab, worker.transform.position + new Vector3(0, 3.5f), Quaternion.identity);
							ci.itemData = itemToGather;

							human.GetComponent<Human>().Take(ci);
						}
					}
				);
			}
		}
	}
}
