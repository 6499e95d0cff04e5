/*
 * Raises a building out of the ground while it is built: each frame adds healthPerSecond times
 * deltaTime, lerps the model up by health over full health, reports the gain to HealthState, and
 * at full health starts the building and destroys itself.
 */
using UnityEngine;

public class Making : MonoBehaviour {

	Building building;
	Data data;
	Transform model;
	
	[Header("State")]
	float health;
	Vector3 target, start;
	float time;

	void Update() {
		// A site destroyed this frame stays until the frame ends; it must not die twice.
		if (data.destruction) {
			return;
		}
		float healthPerSecond = building.healthPerSecond * Time.deltaTime;
		health += healthPerSecond;
		model.position = Vector3.Lerp(start, target, health / building.health);
		if (health >= building.health) {
			// Caps the final gain: with full health 100 and 103 reached after a gain of 5, only 2
			// is reported.
			healthPerSecond += building.health - health;
			Finish();
		}
		data.HealthState(healthPerSecond);
	}

	public void Beginning(Data data, Building building) {
		data.undetectable = true;
		model = data.GetModel();
		this.data = data;
		this.building = building;
		start = target = model.position;
		start.y = -data.collider.bounds.max.y;
		Update();
	}

	public void Finish() {
		data.BuildingStart();
		Destroy(gameObject);
	}

}
