/*
 * Turns player commands into calls on the Contender and keeps the UI panels in step. Every
 * selection path funnels into ArmySelectionEnd, which removes old selection sprites, hands the new
 * units to the contender, sorts its groups and rebuilds the training, group and capability panels.
 * The flags capabilityUse and waypointSet, together with the buildingModel preview, decide what a
 * cursor hit does: move a building preview, aim a capability, or set a rally waypoint.
 * CapabilityStart enters that mode and CapabilityEnd leaves it, refunding a build that was never
 * placed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Player : MonoBehaviour
{
	[Header("State")]
	public Transform buildingModel;
	/// <summary>
	/// Cleared by CapabilityEnd, which returns early when this is already false, so ending the mode
	/// twice does nothing extra.
	/// </summary>
	public bool capabilityUse;
	/// <summary>
	/// Chosen from Info.general.layer by the id passed to CapabilityStart and used as the raycast
	/// mask while the mode lasts.
	/// </summary>
	public LayerMask layerCapability;
	public bool waypointSet;

	[Header("Requirment")]
	public GameObject buildingTesterObject;
	public Contender contender;
	public GameObject selectionSprite;
	public UI ui;
	[HideInInspector]
	public Transform waypointTransform;

	/// <summary>
	/// Offset (.5, 0, .5) for even building sizes and zero for odd ones; set in BuildStart and used
	/// by BuildUpdate to snap the preview.
	/// </summary>
	private Vector3 positionAddition;

	private void ArmyAttack(Transform transform)
	{
		contender.ArmyAttack(transform);
	}

	public void ArmyDeselectAll()
	{
		//Zwolnienie wszystkich żołnierzy
		ArmySelectionEnd(new Data[] { });
	}

	private void ArmyFollow(Transform transform)
	{
		contender.ArmyFollow(transform);
	}

	public void ArmyMarch(Vector3 point, bool attack = true)
	{
		contender.ArmyMarch(point, attack);
	}

	public void ArmySelectAll()
	{
		//Zaznaczenie wszystkich żołnierzy
		WaypointEnd();
		ArmySelectionEnd(contender.armyUnit.ToArray());
	}

	public void ArmySelection(Vector3 point1, Vector3 point2, LayerMask layer)
	{
		//Zaznaczanie 2
		WaypointEnd();
		Vector3 point = Main.Vector3Center(point1, point2);
		// OverlapBox takes half extents, so size runs from point1 to the middle point; setting y
		// to 5 on both makes the box cover heights 0 to 10.
		Vector3 size = Main.Vector3DiffrenceAbs(point1, point);
		size.y = 5;
		point.y = 5;
		Collider[] result = Physics.OverlapBox(point, size, Quaternion.identity, layer);
		Data[] data = new Data[result.Length];
		int index = 0;
		foreach (Collider item in result)
		{
			data[index++] = item.GetComponent<Data>();
		}
		ArmySelectionEnd(data);
	}

	private void ArmySelectionEnd(Data[] data)
	{
		//Zaznaczenie żołnierzy (zakończenie)

		ArmyDeselectionSprite();
		//Uaktualnienie informacji o żołnierzach
		contender.ArmySelection(data);
		//Uaktualnienie informacji o jednostkach w kolejce do produkcji
		ui.TrainingStart(contender.ArmyGroupMembershipData(), contender);
		// Groups with more capabilities come first, with ties ordered by name, so index 0,
		// CapabilityUpdate's default, is the most capable group.
		if (contender.group.Count > 1)
		{
			contender.group = contender.group
				.OrderByDescending(o => o.statistic.capability.Length)
				.ThenBy(o => o.statistic.Name)
				.ToList();
			ui.GroupStart(contender);
		}
		else
		{
			ui.GroupEnd();
		}

		//Sprawdzenie dostępności zdolności specjalnych (budynki/rozwój...)
		if (!contender.IsGroupAvailability())
		{
			// On failure no selection sprites are drawn, though the contender already holds the
			// new selection.
			ui.CapabilityEnd();
			return;
		}

		ArmySelectionSprite();

		ui.CapabilityUpdate(contender);
	}

	public void BuildingSelectAlll()
	{
		//Zaznaczenie wszystkich budynków
		ArmySelectionEnd(contender.armyBuilding.ToArray());
	}

	public void GroupChoose(int id)
	{
		ui.CapabilityUpdate(contender, id);
	}

	public void GroupUpdateTry()
	{
		//Sprawdzenie dostępności zdolności specjalnych (budynki/rozwój...)
		if (!contender.IsGroupAvailability())
		{
			ui.GroupEnd();
			ui.TrainingEnd();
			ui.CapabilityEnd();
		}
		else if (ui.IsGroupActive())
		{
			ui.GroupUpdate(contender);
			ui.CapabilityUpdate(contender);
		}

		CapabilityEnd();
	}

	/// <summary>
	/// Same-team units are followed and other units attacked; a non-unit is selected when this
	/// contender owns it, attacked when it belongs to another team, and ignored when an allied
	/// contender owns it.
	/// </summary>
	public void ObjectChoosen(Transform transform)
	{
		Data data = transform.GetComponent<Data>();
		if (Info.IsUnit(transform.gameObject))
		{
			if (Info.SameTeam(data, contender))
				ArmyFollow(transform);
			else
				ArmyAttack(transform);
		}
		else
		{
			if (Info.SameContender(data, contender))
			{
				//Zaznaczenie obiektu budynek
				ArmySelectOne(data);
			}
			else
			{
				if (!Info.SameTeam(data, contender))
					ArmyAttack(transform);
			}
		}
	}

	public void TrainingCancel(int id)
	{
		//Anulowanie procesu produkcji
		ui.fabrication.ProductionCancel(id);
	}

	public void TrainingTryUpdate()
	{
		//Aktualizacja listy elementów produkowanych
		ui.TrainingStart(contender.ArmyGroupMembershipData(), contender);
	}

	/// <summary>
	/// Waypoint mode is a capability mode with waypointSet raised, and it still permits box
	/// selection.
	/// </summary>
	public bool AreaSelectionPossibility()
	{
		//Czy możliwe jest zaznaczanie
		return !capabilityUse || waypointSet;
	}

	private void BuildCancel()
	{
		//Anulowanie construction
		BuildingCommon();
		//Zwrot kosztu budowy
		contender.resources.RePay(contender.construction.buildingInfo);
		//Aktualizacja ilości surowców i limitu jedzenia
		ui.ResourcesUpdate(contender.resources, contender.foodLimit);
	}

	private void BuildingCommon()
	{
		Destroy(buildingModel.gameObject);
		buildingModel = null;
	}

	/// <summary>
	/// On success BuildingCommon clears buildingModel before CapabilityEnd runs, so BuildCancel's
	/// refund is skipped.
	/// </summary>
	public void BuildEnd()
	{
		//Budowa (koniec)

		//Sprawdzenie możliwości zbudowania budynku w podanym miejscu
		if (!BuildUpdate(buildingModel.position))
		{
			UI.Communique("Can't build here", contender);
			return;
		}
		//Rozpoczęcie procesu budowy
		contender.BuildStart(buildingModel.position);
		//Budowa (wspólna)
		BuildingCommon();
		//Zakończenie stanu budowy
		CapabilityEnd();
	}

	/// <summary>
	/// Tiles per gridSize: 3 gives zero offset, movement -1 and x, y from -1 to 1; 2 gives a .5
	/// offset, movement 0 by integer division, and 0 to 1; 4 gives a .5 offset and -1 to 2. The
	/// model waits at -100 on every axis until BuildUpdate moves it.
	/// </summary>
	private void BuildStart()
	{
		//Model do podglądu
		buildingModel = new GameObject().transform;
		//Wspólny budynek/part
		Building bi = contender.construction;
		//Skopiowanie
		GameObject clone = Instantiate(bi.prefab.transform.GetChild(0).gameObject);
		clone.transform.parent = buildingModel;

		//Zastępcza plansza
		Transform board = Instantiate(buildingTesterObject).transform;
		//Prefab
		GameObject tile = board.GetChild(0).gameObject;

		//Wielkość
		int size = bi.gridSize;
		//Dodatkowa pozycja jeżeli parzysta
		positionAddition = ((size + 1) % 2) * new Vector3(.5f, 0, .5f);
		//Pozycja
		board.localPosition = -positionAddition;
		//Pozycja liczbowa
		Grid.GetIntAxis(positionAddition, out int x, out int y);
		//Przesunięcie
		int movement = -size / 3;
		//Wielkość
		size += movement;
		//Generowanie kafelków podglądu
		for (x = movement; x < size; x++)
			for (y = movement; y < size; y++)
			{
				Transform t = Main.CanvasChildNew(board, Instantiate(tile));
				t.localPosition = new Vector3(x, y, -.01f);
			}

		//Przypisanie do rodzica
		board.SetParent(buildingModel);
		//Zniszczenie kafelka
		Destroy(tile);

		//Przesunięcie poza widoczny obszar
		buildingModel.position = Vector3.one * -100;
	}

	/// <summary>
	/// Adding positionAddition before Main.Vector3Round and subtracting it after shifts the snap by
	/// half a cell for even sizes, while odd sizes snap unshifted.
	/// </summary>
	private bool BuildUpdate(Vector3 point)
	{
		//Przesunięcie modelu
		buildingModel.position = Main.Vector3Round(point + positionAddition) - positionAddition;
		bool result = true;
		//Wszystkie kafelki
		Color[] colors = new Color[2] {
			new Color(.2f, .8f, .2f, .5f),
			new Color(.8f, .2f, .2f, .5f)
		};
		foreach (SpriteRenderer sr in buildingModel.GetComponentsInChildren<SpriteRenderer>())
		{
			Vector3 t = sr.transform.position;
			// A tile is blocked if the grid or fog-of-war check reports it, or if a blockade-layer
			// collider lies within .45 of its center, which is less than the 1-unit tile spacing;
			// every tile is tested so each gets its own color.
			bool check =
				Info.grid.GridCheck(t) ||
				Info.fogOfWar.Check(t) ||
				Physics.CheckSphere(t, .45f, Info.general.layerBuildingBlockade);
			//Sprawdzenie dostępności
			if (check) result = false;
			sr.color = colors[check.ToInt()];
		}
		return result;
	}

	public void CapabilityAction(RaycastHit hit)
	{
		// A hit only moves and recolors the preview; placement happens later through BuildEnd.
		if (buildingModel)
			BuildUpdate(hit.point);
		else
		{
			CapabilityTarget ct = new CapabilityTarget(hit.point);
			// Army targets are aimed at their transform and its position, not at the surface point
			// the ray struck.
			if (Extends.IsArmy(hit.transform.gameObject))
			{
				ct.transform = hit.transform;
				ct.point = hit.transform.position;
			}
			contender.CapabilityAction(ct);
			CapabilityEnd();
		}
	}

	public void CapabilityEnd()
	{
		//Zakończenie specjalnego stanu budowania
		if (!capabilityUse)
			return;
		capabilityUse = false;
		//Zniszczenie wszystkich opisów
		ui.CapabilityOptionsEnd();
		//Anulowanie budowy
		if (buildingModel)
			BuildCancel();
	}

	public void CapabilityStart(int id, bool build)
	{
		ui.CapabilityOptionsStart(build);
		layerCapability = Info.general.layer[id];
		capabilityUse = true;
		waypointSet = false;
		if (build)
			BuildStart();
	}

	public void WaypointEnd()
	{
		CapabilityEnd();
	}

	/// <summary>
	/// A destroyed Movement compares false and ends the loop; the marker then returns to the
	/// contender's stored waypoint.
	/// </summary>
	private IEnumerator WaypointFollow(Movement movement)
	{
		while (movement)
		{
			yield return new WaitForFixedUpdate();
			if (movement.move)
				waypointTransform.position = movement.data.collider.bounds.center;
		}
		waypointTransform.position = contender.waypoint.point.ToVector3();
	}

	public void WaypointSet(RaycastHit hit)
	{
		//Użycie zdolności na obiekcie
		Movement m = null;
		// The coroutine is started by name below, so this stops a marker still following an
		// earlier unit.
		StopCoroutine("WaypointFollow");
		if (Info.IsUnit(hit.transform.gameObject))
		{
			Data data = hit.transform.GetComponent<Data>();
			// Enemies and non-units leave m null, which gives a fixed waypoint at the hit point.
			if (Info.SameTeam(data, contender))
			{
				m = data.movement;
				StartCoroutine("WaypointFollow", m);
			}
		}
		waypointTransform.position = hit.point;
		contender.WaypointSet(new Waypoint(hit.point, m));
	}

	public void WaypointStart()
	{
		// Sets up the mask with layer id 2 and resets waypointSet, so the flag must be raised
		// after this call.
		CapabilityStart(2, false);
		waypointSet = true;
		//Zniszczenie wszystkich opisów
		ui.CapabilityOptionsEnd();
	}

	/// <summary>
	/// Runs while contender.group still holds the previous selection.
	/// </summary>
	private void ArmyDeselectionSprite()
	{
		foreach (ArmyGroup ag in contender.group)
		{
			foreach (Data d in ag.group)
			{
				Destroy(d.selectionSprite);
			}
		}
	}

	private void ArmySelectionSprite()
	{
		foreach (ArmyGroup ag in contender.group)
		{
			foreach (Data d in ag.group)
			{
				Creation.ArmySelectionSpriteNew(d, selectionSprite);
			}
		}
	}

	public void ArmySelectOne(Data data)
	{
		ArmySelectionEnd(new Data[] { data });
	}

	public void ResourcesUpdate()
	{
		ui.ResourcesUpdate(contender.resources, contender.foodLimit);
	}
}
