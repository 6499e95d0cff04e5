/*
 * Provides static helpers for game logic: team and enemy filters over the controller's contenders,
 * army damage and alarms, corpse searches, canvas parenting, random numbers and vector maths that
 * mostly ignore height. ArmyUnit and ArmyUnitInRange take an ArmyCommon subclass as the filter,
 * and UnitAlarm routes idle units through Info.grid's shared path.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Main {

	/// <summary>
	/// Enemy matches every contender whose team differs from the construction contender's, and Team
	/// matches every contender on the same team, that contender included.
	/// </summary>
	public class Enemy : ArmyCommon {
		public Enemy(Contender contender) : base(contender) {}

		public override bool Equals(Contender contender) {
			if (contender.team != this.contender.team) {
				return true;
			}
			return false;
		}
	}

	public class Team : ArmyCommon {
		public Team(Contender contender) : base(contender) {}

		public override bool Equals(Contender contender) {
			if (contender.team == this.contender.team) {
				return true;
			}
			return false;
		}
	}

	public class ArmyCommon {

		protected Contender contender;

		public ArmyCommon(Contender contender) {
			this.contender = contender;
		}

		public bool Equals(Data other) {
			return Equals(other.contender);
		}
		/// <summary>
		/// The base filter matches nothing, so a plain ArmyCommon makes ArmyUnit return an empty
		/// list.
		/// </summary>
		public virtual bool Equals(Contender contender) {return false;}

	}

	public static void UnitAlarm(Contender contender, Vector3 position, Vector3 target, float range) {
		foreach (Data unit in contender.armyUnit) {
			if (unit.movement.IsFree() && Vector3Distance(position, unit.transform.position) < range) {
				// PathFind leaves its route in the shared Info.grid.path, so the route is passed
				// on right after the call and before the next unit's search.
				Info.grid.PathFind(unit.transform.position, target);
				unit.movement.MovementStart(Info.grid.path);
			}
		}
	}

	public static List<Data> ArmyUnit(ArmyCommon army) {
		List <Data> list = new List<Data>();
		foreach (Contender contender in Info.controller.contender) {
			if (army.Equals(contender)) {
				list.AddRange(contender.armyUnit);
			}
		}
		return list;
	}

	public static void ArmyUnitHealth(List<Data> list, Data source, float value) {
		foreach (Data unit in list) {
			unit.Health(source, value);
		}
	}

	public static List<Data> ArmyUnitInRange(ArmyCommon army, Vector3 position, float range) {
		List<Data> list = ArmyUnit(army);
		for (int i = list.Count-1;i>=0;i--) {
			Data unit = list[i];
			// A unit is dropped when its distance exceeds range minus its size, so larger units
			// must be closer: with range 5, a unit of size 1 at distance 4.5 is removed.
			if (Vector3Distance(position, unit.transform.position) > range - unit.statistic.size) {
				list.Remove(unit);
			}
		}
		return list;
	}

	public static Transform CanvasChildNew(Transform parent, GameObject child) {
		Transform transform = child.transform;
		transform.SetParent(parent);
		// SetParent keeps the world transform by default, so scale and rotation are reset to seat
		// the child at unit scale under the parent.
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;
		return transform;
	}

	public static Transform CanvasChildNew(Transform parent, GameObject child, Vector2 position) {
		Transform transform = CanvasChildNew(parent, child);
		transform.localPosition = position;
		return transform;
	}

	public static List<Corpse> CorpseOwnInRange(Contender contender, Vector3 position, float range) {
		List <Corpse> list = new List<Corpse>();
		foreach (Corpse corpse in Info.controller.corpse) {
			// Uses full 3D distance, unlike the flattened Vector3Distance, and keeps only corpses
			// of the given contender.
			if (corpse.contender == contender && Vector3.Distance(position, corpse.transform.position) < range) {
				list.Add(corpse);
			}
		}
		return list;
	}

	public static List<Corpse> CorpseInRange(Vector3 position, float range) {
		List <Corpse> list = new List<Corpse>();
		foreach (Corpse corpse in Info.controller.corpse) {
			if (Vector3.Distance(position, corpse.transform.position) < range) {
				list.Add(corpse);
			}
		}
		return list;
	}

	public static float RandomBetweenOne() {
		return (Random.value - 0.5f) * 2f;
	}

	public static int RandomSign() {
		// The int Random.Range excludes its upper bound, so it yields 0 or 1, giving -1 or 1.
		return (Random.Range(0, 2) * 2) - 1;
	}

	public static bool IsVisible(GameObject gameObject) {
		return gameObject.GetComponentInChildren<Renderer>().isVisible;
	}

	public static Vector3 MovementListClosestPoint(List<Movement> list, Vector3 target) {
		return Vector3ClosestPoint(MovementListToVector2Array(list), target);
	}

	public static Vector3[] MovementListToVector2Array(List<Movement> list) {
		int count = list.Count;
		Vector3[] target = new Vector3[count];
		for (int i = 0;i<count;i++) {
			target[i] = list[i].transform.position;
		}
		return target;
	}

	public static List<Vector2> MovementPathEmpty(Transform transform) {
		List<Vector2> list = new List <Vector2>();
		list.Add(transform.position.ToVector2());
		return list;
	}

	public static Vector2 Vector2Center(Vector2 point1, Vector2 point2) {
		return (point1 + point2) * 0.5f;
	}

	public static Vector3 Vector3Center(Vector3 point1, Vector3 point2) {
		return (point1 + point2) * 0.5f;
	}

	public static Vector3 Vector3Diffrence(Vector3 start, Vector3 target) {
		Vector3 difference = target - start;
		// Flattening y makes this the horizontal offset; Vector3Direction normalises it, giving
		// zero when start and target share x and z.
		difference.y = 0;
		return difference;
	}

	public static Vector3 Vector3DiffrenceAbs(Vector3 start, Vector3 target) {
		Vector3 difference = Vector3Diffrence(start, target);
		return new Vector3(difference.x.Abs(), 0, difference.z.Abs());
	}

	public static Vector3 Vector3Direction(Vector3 start, Vector3 target) {
		return Vector3Diffrence(start, target).normalized;
	}

	public static float Vector3Distance(Vector3 a, Vector3 b) {
		return Vector2.Distance(a.ToVector2(), b.ToVector2());
	}

	public static Vector3 Vector3ClosestPoint(Vector3[] array, Vector3 target) {
		Vector3 result = Vector3.zero;
		// Points 10000 or more away are never picked, ties keep the earlier point, and an empty
		// array returns Vector3.zero.
		float min = 10000;
		foreach (Vector3 vector in array) {
			float distance = Vector3.Distance(vector, target);
			if (distance < min) {
				min = distance;
				result = vector;
			}
		}
		return result;
	}

	public static Vector3 Vector3Round(Vector3 vector) {
		// Mathf.Round sends halves to the even integer, so 2.5 becomes 2 and 3.5 becomes 4; y is
		// set to 0.
		return new Vector3(Mathf.Round(vector.x), 0, Mathf.Round(vector.z));
	}

}
