/*
 * Holds the map's resources, blocked-cell grid and AI placement lists, and pairs collectors with
 * free resources: ResourceSet takes the nearest unoccupied gold mine or tree within the Engine
 * search distance, or queues the collector when none qualifies.
 */
using System.Collections.Generic;
using UnityEngine;

public class Map : MonoBehaviour {

	[Header("State")]
	public GoldMine[] goldMine;
	public List<Data> collectingQueue;
	public Tree[] tree;

	[Header("State - AI")]
	public List<Vector2> aiBuilding;
	public Dictionary<GoldMine, List <Vector2>> aiGoldMine;
	public List<Vector2> aiTree;

	public bool[,] grid;
	public int height = 50, width = 50;
	
	public GoldMine GoldMineFind(Vector2 position) {
		return (GoldMine)ResourceFind (goldMine, position, float.PositiveInfinity);
	}

	public void ResourceSet(Collecting collecting, Transform transform, int id) {
		if (id == 0) {
			return;
		}
		ResourceCommon resource;
		if (id == 1) {
			resource = ResourceFind(goldMine, transform.position.ToVector2(), Engine.goldDistance);
		}
		else {
			resource = ResourceFind(tree, transform.position.ToVector2(), Engine.lumberDistance);
		}
		if (resource == null) {
			collectingQueue.Add(collecting.data);
			return;
		}
		resource.CollectStart(collecting.data.contender);
		collecting.CollectStart(resource);
	}

	/// <summary>
	/// min starts as the search radius and shrinks to each closer find, so only free resources
	/// strictly inside it qualify, ties keep the first, and none gives null; GoldMineFind passes
	/// infinity to search any distance.
	/// </summary>
	ResourceCommon ResourceFind (ResourceCommon[] resource, Vector2 position, float min) {
		ResourceCommon r = null;
		foreach (ResourceCommon i in resource) {
			if (i.occupied) {
				continue;
			}
			float distance = Vector2.Distance(position, i.position);
			if (distance < min) {
				min = distance;
				r = i;
			}
		}
		return r;
	}
}
