/*
 * Sets up a match when its scene starts: instantiates the map prefab, publishes scene references
 * through Info and Environment, shifts the UI for the screen's aspect, sizes the ground, starts
 * fog of war, lets the map's MapInitializer create the contenders, then places the waypoint marker
 * and refreshes resources. The references are assigned first, so every later call runs with Info
 * already filled.
 */
using UnityEngine;

public class Initializer : MonoBehaviour {

	public Contender contender;
	public Controller controller;
	public Environment environment;
	public FogOfWar fogOfWar;
	public GameObject contenderModel;
	public Grid grid;
	public Player player;

	[Header("Other")]
	public Transform canvasGra;
	public Transform subsoil;

	[Header("Requirement")]
	public Light light;
	public GameObject waypointObject;
	public Material[] waypointMaterial;

	[Header("Temporary")]
	public GameObject mapGameObject;
	private Map map;

	/// <summary>
	/// Three computer-opponent plans, matching the 0..2 range MainMenu.AIType stores in
	/// Info.aiType; each plan's target and time arrays have equal lengths and its unit preferences
	/// sum to 1.
	/// </summary>
	public AIProductionInfo[] productionInfo = new [] {
		new AIProductionInfo(
			// Limit target, Limit time
			new [] { 0, 80 }, new [] { 0, 13 },
			// Gold target, Gold time
			new [] { 6, 12 }, new [] { 0, 3 },
			// Production tree
			new [] {
				"Guard Tower", "Guard Tower", "Barracks", "Blacksmith", "Guard Tower", "Workshop", "Tower", "Barracks", "Fortress", "Workshop"
			},
			// Unit preferences
			new [] { 0.25f, 0.25f, 0, 0.2f, 0.3f, 0 },
			// Wood target, Wood time
			new [] { 3, 4 }, new [] { 0, 1 }
		),
		new AIProductionInfo(
			// Limit target, Limit time
			new [] { 0, 40, 80 }, new [] { 0, 4, 5 },
			// Gold target, Gold time
			new [] { 3, 6, 12 }, new [] { 0, 1, 4 },
			// Production tree
			new [] {
				"Barracks", "Blacksmith", "Barracks", "Workshop", "Guard Tower", "Fortress", "Guard Tower", "Guard Tower"
			},
			// Unit preferences
			new [] { 0.3f, 0.3f, 0, 0.2f, 0.2f, 0 },
			// Wood target, Wood time
			new [] { 0, 3, 4 }, new [] { 0, 1, 4 }
		),
		new AIProductionInfo(
			// Limit target, Limit time
			new [] { 0, 30, 80 }, new [] { 0, 3, 5 },
			// Gold target, Gold time
			new [] { 3, 6, 12 }, new [] { 0, 1, 5 },
			// Production tree
			new [] {
				"Barracks", "Barracks", "Blacksmith", "Tower", "Barracks", "Guard Tower", "Guard Tower"
			},
			// Unit preferences
			new [] { 0.3f, 0.7f, 0, 0, 0, 0 },
			// Wood target, Wood time
			new [] { 1, 3, 4 }, new [] { 0, 1, 5 }
		)
	};

	void Start() {
		Engine.screenHalf = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		map = Instantiate(mapGameObject).GetComponent<Map>();
		Info.fogOfWar = fogOfWar;
		Info.controller = controller;
		Info.grid = grid;
		grid.map = map;
		Info.map = map;
		Info.player = player;
		Environment.environment = environment;
		UI();
		Subsoil();
		fogOfWar.Beginning(map);
		controller.contender = map.GetComponent<MapInitializer>().Beginning(this);
		Waypoint();
		player.ResourcesUpdate();
		// option0 is the first menu option; its value 1 shows as Off in MainMenu, and here it
		// turns shadows off.
		if (PlayerPrefs.GetInt("option0") == 1) {
			light.shadows = LightShadows.None;
		}
	}

	private void Subsoil() {
		subsoil.localScale = new Vector3(map.width, map.height, 1);
		// Cells lie at integer coordinates 0..width-1, so the centre is (width-1)/2: a 50-wide map
		// puts the ground at x 24.5.
		subsoil.position = new Vector3(map.width - 1, 0, map.height - 1) / 2;
	}

	void UI() {
		// Only aspects narrower than 1.777778 shift the UI: at 4:3 move is about 150.6, so an
		// element at y 540 rises by 150.6, one at -540 drops as much, and one at 0 stays put.
		float move = (1.777778f - Camera.main.aspect) * 338.9621f;
		if (move >= 1) {
			foreach (Transform transform in canvasGra) {
				Vector3 position = transform.localPosition;
				float yDifference = position.y / 540f;
				position.y += move * yDifference;
				transform.localPosition = position;
			}
		}
	}

	private void Waypoint() {
		GameObject gameObject = Instantiate(waypointObject);
		gameObject.GetComponent<Renderer>().material = waypointMaterial[contender.contenderId];
		// Parked at z -100, outside the map's non-negative cell coordinates.
		gameObject.transform.position = Vector3.back * 100;
		player.waypointTransform = gameObject.transform;
	}
}
