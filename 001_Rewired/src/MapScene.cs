using UnityEngine;

public class MapScene : MonoBehaviour {
	public static MapScene activeScene;
	public GameObject baseShipWaypoint;

	public GameObject humanPrefab;
	public SpriteOrderingGenerator humanOrderingGenerator;
	public ResourceLoader resourceLoader;

	public Canvas mainCanvas;

	void Awake() {
		activeScene = this;
		// Ordering generator for spawned humans; the argument's meaning lives in
		// SpriteOrderingGenerator.
		humanOrderingGenerator = new SpriteOrderingGenerator(3);
	}
	// Start is called before the first frame update
	void Start() {

	}

	// Update is called once per frame
	void Update() {
	}
}
