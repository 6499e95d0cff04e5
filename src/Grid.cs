/*
 * Answers occupancy questions on the map's grid of blocked cells, where true means blocked, and
 * finds paths across it. PathFind runs a best-first search on a copy of the grid, storing each
 * expanded cell with the index of the cell that queued it; SciezkaWytyczenie follows those indices
 * back from the target and SciezkaTworzenie drops cells that SkrotMozliwosc can cut across. The
 * route is left in the public path field, and the static width and height bound every range check.
 */
using System.Collections.Generic;
using UnityEngine;

public class Grid : MonoBehaviour {

	[Header("Actual values")]
	public List<Vector2> path = new List<Vector2>();

	[Header("Actual ingredients")]
	public Map map;

	public static int height, width;

	// Internal
	private Vector2[] kierunek = new [] {
		Vector2.up, Vector2.down, Vector2.right, Vector2.left
	};

	public bool GridCheck(Vector3 position) {
		return IsOutOfRange(position) || map.grid[(int)position.x, (int)position.z];
	}

	public bool GridCheckSize(Vector3 position, int size) {
		int posX, posZ;
		GetIntAxis(position, out posX, out posZ);
		// The footprint starts at -size/3 with integer division: size 3 covers offsets -1..1, size
		// 4 covers -1..2 and size 2 covers 0..1.
		int offset = -size / 3;
		size += offset;
		for (int i = offset;i<size;i++) {
			for (int j = offset;j<size;j++) {
				if (GridCheck(new Vector3(i + posX, 0, j + posZ))) {
					return true;
				}
			}
		}
		return false;
	}

	public Vector2 GridNearPoint(Vector2 point) {
		int count = 0;
		while (true) {
			// Each pass tests the cells count steps away (|x| + |z| == count), from the -x side
			// on: for (5,7) with (5,7) and (6,7) blocked it returns (4,7).
			for (int x = -count;x<=count;x++) {
				int minZ = count - Mathf.Abs(x);
				int newX = (int)point.x + x;
				if (IsOutOfRangeX(newX)) {
					continue;
				}
				for (int z = -minZ;z<=minZ;z++) {
					int newZ = (int)point.y + z;
					if (IsOutOfRangeZ(newZ) || Mathf.Abs(z) != minZ) {
						continue;
					}
					if (map.grid[newX, newZ]) {
						continue;
					}
					return new Vector2(newX, newZ);
				}
			}
			count++;
		}
	}

	/// <summary>
	/// Uses the GridCheckSize footprint without range checks, so the whole footprint must lie
	/// inside the grid.
	/// </summary>
	public void GridSet(Vector3 position, int size, bool result, bool[,] grid = null) {
		int posX, posZ;
		GetIntAxis(position, out posX, out posZ);
		if (grid == null) {
			grid = map.grid;
		}
		int offset = -size / 3;
		size += offset;
		for (int i = offset;i<size;i++) {
			for (int j = offset;j<size;j++) {
				grid[i + posX, j + posZ] = result;
			}
		}
	}

	public static void GetIntAxis(Vector3 position, out int x, out int z) {
		x = (int)position.x;
		z = (int)position.z;
	}

	public bool PathFind(Vector3 start, Vector3 meta, Data enemy = null) {
		Vector2 target = new Vector2(Mathf.Round(meta.x), Mathf.Round(meta.z));
		Vector2 source = new Vector2(Mathf.Round(start.x), Mathf.Round(start.z));
		if (IsOutOfRange(target) || (enemy == null && map.grid[(int)target.x, (int)target.y])) {
			return false;
		}
		List <Vector2> szkic = new List<Vector2>();
		List <int> szkicTworca = new List<int>();
		List <Vector2> lista = new List<Vector2>();
		List <float> listaDystans = new List<float>();
		List <int> listaTworca = new List<int>();
		int id = 0;
		bool[,] grid = (bool[,])map.grid.Clone();
		// Clearing a building enemy's footprint in the copy lets the search enter it and reach the
		// target.
		if (enemy != null && enemy.statistic.building) {
			GridSet(enemy.transform.position, enemy.GetBuilding().gridSize, false, grid);
		}
		lista.Add(source);
		listaDystans.Add(0);
		listaTworca.Add(0);
		// Cells are marked when queued, so the copy doubles as the visited set and each cell is
		// queued at most once.
		grid[(int)source.x, (int)source.y] = true;
		while (true) {
			Vector2 position;
			int index = -1;
			float min = 10000;
			int iFor = 0;
			// Linear scan for the lowest score, ties keeping the earliest; an empty open list
			// leaves index at -1, meaning no path.
			foreach (float i in listaDystans) {
				if (min > i) {
					min = i;
					index = iFor;
				}
				iFor++;
			}
			if (index < 0) {
				return false;
			}
			position = lista[index];
			// szkic grows once per expansion and id counts expansions, so id is this cell's index
			// in szkic and the parent indices stored below point into it.
			szkic.Add(position);
			szkicTworca.Add(listaTworca[index]);
			lista.RemoveAt(index);
			listaDystans.RemoveAt(index);
			listaTworca.RemoveAt(index);
			if (position == target) {
				SciezkaWytyczenie(szkic, szkicTworca, id, source, target);
				return true;
			}
			iFor = 0;
			for (;iFor < 4;iFor++) {
				Vector2 pozycjaDoSprawdzenia = position + kierunek[iFor];
				if (IsOutOfRange(pozycjaDoSprawdzenia)) {
					continue;
				}
				if (grid[(int)pozycjaDoSprawdzenia.x, (int)pozycjaDoSprawdzenia.y]) {
					continue;
				}
				lista.Add(pozycjaDoSprawdzenia);
				// The score is straight-line distance to target plus to source, not steps
				// travelled: from (0,0) to (4,0), neighbour (1,0) scores 4 and (0,1) about 5.12,
				// so (1,0) goes first.
				listaDystans.Add(Vector2.Distance(pozycjaDoSprawdzenia, target) + Vector2.Distance(pozycjaDoSprawdzenia, source));
				listaTworca.Add(id);
				grid[(int)pozycjaDoSprawdzenia.x, (int)pozycjaDoSprawdzenia.y] = true;
			}
			id++;
		}
	}

	private void SciezkaWytyczenie(List<Vector2> lista, List<int> listaTworca, int id, Vector2 start, Vector2 meta) {
		List <Vector2> szkic = new List<Vector2>();
		Vector2 pozycja = meta;
		do {
			szkic.Add(pozycja);
			// The list comes out target first and ends with start; the source's parent index is 0,
			// its own.
			id = listaTworca[id];
			pozycja = lista[id];
		} while (pozycja != start);
		szkic.Add(start);
		SciezkaTworzenie(szkic);
	}

	private void SciezkaTworzenie(List<Vector2> szkic) {
		List<Vector2> nowaSciezka = new List<Vector2>();
		int iLast = szkic.Count - 1;
		for (int i = 0;i<iLast;i++) {
			Vector2 start = szkic[i];
			for (int j = iLast;j>i;j--) {
				Vector2 meta = szkic[j];
				if (!SkrotMozliwosc(start, meta)) {
					continue;
				}
				// Greedy: from each kept cell it jumps to the farthest later cell reachable
				// directly; the source, last in the list, is never added, so after Reverse the
				// path runs from the first waypoint beyond the source to the target.
				i = j - 1;
				nowaSciezka.Add(start);
				break;
			}
		}
		nowaSciezka.Reverse();
		path = nowaSciezka;
	}

	/// <summary>
	/// Walks single steps along whichever axis lands nearer meta, ties going to x, and fails on any
	/// blocked cell in map.grid. From (0,0) to (2,1) it tries (1,0), (2,0), (2,1); if the side cell
	/// (1,1) is blocked at the second step, checkX is set and the turn at (2,0) fails.
	/// </summary>
	private bool SkrotMozliwosc(Vector2 start, Vector2 meta) {
		Vector2 position = start;
		Vector2[] positions = new Vector2[2];
		float[] distances = new float[2];
		Vector2[] directions = new [] {
			KierunekZwracanie((int)start.x, (int)meta.x, 2), KierunekZwracanie((int)start.y, (int)meta.y, 0)
		};
		int count = 0;
		bool checkX = false;
		int directionsLast = -1;
		bool directionsChange = false;
		do {
			for (int i = 0;i<2;i++) {
				positions[i] = position + directions[i];
				distances[i] = Vector2.Distance(positions[i], meta);
			}
			int first = 0;
			if (distances[0] > distances[1]) {
				first = 1;
			}
			if (!directionsChange) {
				if (directionsLast >= 0) {
					if (directionsLast != first) {
						if (count > 1) {
							if (checkX) {
								return false;
							}
							directionsChange = true;
						}
					}
					else if (!checkX) {
						int second = (first + 1) % 2;
						if (IsOutOfRange(positions[second]) || map.grid[(int)positions[second].x, (int)positions[second].y]) {
							checkX = true;
						}
					}
				}
				else {
					directionsLast = first;
				}
			}
			else {
				if (first == directionsLast) {
					Vector2 pozycjaSprawdzenie = position - kierunek[(first + 1) % 2];
					if (IsOutOfRange(pozycjaSprawdzenie) || map.grid[(int)pozycjaSprawdzenie.x, (int)pozycjaSprawdzenie.y]) {
						return false;
					} 
				}
				directionsLast = first;
			}
			if (map.grid[(int)positions[first].x, (int)positions[first].y]) {
				return false;
			}
			position = positions[first];
			count++;
		} while (position != meta);
		return true;
	}

	/// <summary>
	/// kierunek holds up, down, right, left, so id 0 yields +y or -y and id 2 yields +x or -x, a
	/// negative difference taking the second of the pair; equal coordinates give a zero step.
	/// </summary>
	private Vector2 KierunekZwracanie(int start, int meta, int id) {
		int distance = meta - start;
		if (distance == 0) {
			return Vector2.zero;
		}
		int xZ = 0;
		if (distance < 0) {
			xZ = 1;
		}
		return kierunek[xZ + id];
	}

	public static bool IsOutOfRange(int x, int z) {
		if (x < 0 || x >= width || z < 0 || z >= height) {
			return true;
		}
		return false;
	}

	public static bool IsOutOfRange(Vector2 pozycja) {
		// Truncation sends -0.5 to 0, so slightly negative coordinates count as inside; the
		// Vector2 overload reads y as the z axis.
		int x = (int)pozycja.x;
		int z = (int)pozycja.y;
		return IsOutOfRange(x, z);
	}

	public static bool IsOutOfRange(Vector3 pozycja) {
		int x = (int)pozycja.x;
		int z = (int)pozycja.z;
		return IsOutOfRange(x, z);
	}

	public static bool IsOutOfRangeX(int x) {
		if (x < 0 || x >= width) {
			return true;
		}
		return false;
	}

	public static bool IsOutOfRangeZ(int z) {
		if (z < 0 || z >= height) {
			return true;
		}
		return false;
	}
}
