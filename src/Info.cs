/*
 * Gathers scene-wide references into static fields, most of them filled by Initializer.Start, and
 * offers small predicates about buildings, units and ownership that read those fields or the
 * objects passed in.
 */
using UnityEngine;

public static class Info {

	public static FogOfWar fogOfWar;
	public static Controller controller;
	public static General general;
	public static Grid grid;
	public static Map map;
	public static Transform objectEmpty;
	public static Player player;
	public static Quaternion cameraRotation;
	public static float gameTime;
	public static int aiType;

	public static IAttackEffect attackEffectNull;
	public static int[] contenderRace = new int[2];

	// Static

	public static bool IsBuildingProducing(Data data) {
		// Find returns a Transform that Unity converts to bool, so this is true only when a direct
		// child with that name exists.
		return data.transform.Find("Budowa");
	}

	/// <summary>
	/// The collecting code splits buildings into 0 (none), 1 (gold) and 2 (wood), the same ids
	/// Map.ResourceSet handles.
	/// </summary>
	public static bool IsGoldBuilding(Building building) {
		return building.collecting == 1;
	}

	public static bool IsMainBuilding(Building building) {
		return building.collecting == 1 && !building.modernization;
	}

	public static bool IsMainBuilding(Data data) {
		return IsMainBuilding(data.GetBuilding());
	}

	public static bool IsNotCollectingBuilding(Building building) {
		return building.collecting == 0;
	}

	public static bool IsUnit(GameObject gameObject) {
		return general.layerUnit.Contains(gameObject.layer);
	}

	public static bool IsWoodBuilding(Building building) {
		return building.collecting == 2;
	}

	/// <summary>
	/// Compares contenderId, while SameTeam compares team, so distinct contenders can still share a
	/// team.
	/// </summary>
	public static bool SameContender(Data target, Contender contender) {
		return target.contender.contenderId == contender.contenderId;
	}

	public static bool SameTeam(Data target, Contender contender) {
		return target.contender.team == contender.team;
	}

	public static bool SameTeam(Data target, Data source) {
		return SameTeam(target, source.contender);
	}

	public static bool SameTeam(Collider collider, Contender contender) {
		return SameTeam(collider.GetComponent<Data>(), contender);
	}

}
