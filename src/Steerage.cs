/*
 * Reads mouse and touch input each frame and turns it into camera panning, box selection and
 * commands on the Player. Update takes the mouse path when nothing touches the screen; one finger
 * pans or taps, and two fingers draw a selection box or give an alternate command. okres is a
 * frame countdown that blocks taps after a pan or selection, and it only decreases on frames
 * without a one- or two-finger touch. multiCheck is true while no selection gesture is in
 * progress. The public methods are button handlers that forward to Player.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class Steerage : MonoBehaviour
{
	[Header("Necessary ingredients")]
	public Camera camera;
	public Transform cameraObject;
	public Player player;
	public RectTransform areaSelection;

	private LayerMask layerArmy;
	private LayerMask layerTerrain;
	private bool multiCheck = true;
	private float multiStart;
	private int okres;
	private Vector2 positionOld;

	/// <summary>
	/// Screen aspect ratios used to scale viewport touch deltas; on a 1920×1080 screen propX is
	/// about 1.78 and propY is .5625.
	/// </summary>
	private float propX;
	private float propY;

	public static Vector2 cameraPositionMax = new Vector2(50, 50);

	private void Start()
	{
		layerArmy = Info.general.layerArmy;
		layerTerrain = Info.general.layerTerrain;

		propX = (float)Screen.width / Screen.height;
		propY = (float)Screen.height / Screen.width;
	}

	private void SpecialCameraMove()
	{
		//Skok pozycji camery
		cameraObject.position = player.contender.positionStart.ToVector3() - Vector3.forward * 4;
	}

	private void Update()
	{
		int touches = Input.touchCount;
		if (touches == 0)
			Myszka();
		if (touches == 1)
			TouchSingle();
		else if (touches == 2)
			TouchMulti();
		else if (okres > 0)
			okres--;
	}

	private void CameraPosition(Vector3 position)
	{
		//Pozycja camery (updatowana co klatkę)
		position = cameraObject.position + position;
		// x is kept in [6, max.x], z in [0, max.y] and the height fixed at 6; starting from x 49,
		// a step of 3 stops at 50.
		cameraObject.position = new Vector3(
			Mathf.Clamp(position.x, 6, cameraPositionMax.x),
			6,
			Mathf.Clamp(position.z, 0, cameraPositionMax.y)
		);
	}

	private void Cursor(Vector2 point, bool alt)
	{
		if (UI()) return;
		if (player.capabilityUse)
		{
			if (Hit(point, player.layerCapability, out RaycastHit hit))
			{
				// In capability mode the alternate input cancels the mode instead of acting, but
				// only when the ray hits the capability mask.
				if (!alt)
				{
					if (player.waypointSet)
						player.WaypointSet(hit);
					else
						player.CapabilityAction(hit);
				}
				else
				{
					if (!player.waypointSet)
						player.CapabilityEnd();
					else
						player.WaypointEnd();
				}
			}
		}
		else
		{
			if (Hit(point, layerArmy, out RaycastHit hit))
			{
				// Hits at height 0 or below are not treated as a chosen object and fall through to
				// a march on the terrain.
				if (hit.point.y > 0)
				{
					//Wybrano obiekt
					player.ObjectChoosen(hit.transform);
					return;
				}
			}
			if (Hit(point, layerTerrain, out hit))
				//Ruch
				player.ArmyMarch(hit.point, !alt);
		}
	}

	/// <summary>
	/// Corners are reordered to min and max so that dragging in any direction gives a positive
	/// size, and the rect is placed relative to Engine.screenHalf. On commit each corner is
	/// projected onto the terrain, and a corner that misses it becomes Vector3.zero.
	/// </summary>
	private void SelectionEdition(Vector2 point1, Vector2 point2, bool result)
	{
		//Podmiana wektorów
		Vector2 t = point1;
		Vector2 u = point2;

		//Korekta
		point1 = new Vector2(t.x < u.x ? t.x : u.x, t.y < u.y ? t.y : u.y);
		point2 = new Vector2(t.x > u.x ? t.x : u.x, t.y > u.y ? t.y : u.y);

		//Pozycja i wymiary
		Vector2 position = Main.Vector2Center(point1, point2) - Engine.screenHalf;
		Vector2 size = point2 - point1;

		//Przekształcenia
		areaSelection.localPosition = position;
		areaSelection.sizeDelta = size;

		if (result)
		{
			//Pobranie dwóch punktów na terenie
			player.ArmySelection(SelectionPoint(point1), SelectionPoint(point2), layerArmy);
			SelectionEnd();
		}
	}

	private void SelectionEnd()
	{
		//Ustawienie możliwości zagrania znów
		multiCheck = true;
		//Usunięcie zaznaczenia okna
		areaSelection.sizeDelta = Vector2.zero;
		// Taps are ignored for the next five frames that are not one- or two-finger frames.
		okres = 5;
	}

	private Vector3 SelectionPoint(Vector2 point)
	{
		//Zaznaczenie
		if (Hit(point, layerTerrain, out RaycastHit hit))
			return hit.point;
		return Vector3.zero;
	}

	private void Myszka()
	{
		//Ruch myszką
		MyszkaZaznaczanie();
		//Prawy przycisk myszy
		if (Input.GetMouseButtonUp(1))
			Cursor(Input.mousePosition, Input.GetKey(KeyCode.R));
		//Ruch kamery systemowy 
		CameraPosition(new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")) * .75f);
	}

	/// <summary>
	/// A press over UI starts nothing, and a release with no drag in progress only resets the box.
	/// </summary>
	private void MyszkaZaznaczanie()
	{
		//Sprawdzenie czy można zacząć zaznaczanie
		if (!player.AreaSelectionPossibility())
			return;

		//Wciśnięcie lewego przycisku myszy
		if (Input.GetMouseButtonDown(0) && !UI())
		{
			positionOld = Input.mousePosition;
			multiCheck = false;
		}
		//Ciągłe wciśnięcie lewego przycisku myszy
		if (Input.GetMouseButton(0) && !multiCheck)
			SelectionEdition(positionOld, Input.mousePosition, false);

		//Zakończenie trzymania lewego przycisku myszy
		if (Input.GetMouseButtonUp(0))
		{
			if (!multiCheck)
				SelectionEdition(positionOld, Input.mousePosition, true);
			else
				SelectionEnd();
		}
	}

	private void TouchSingle()
	{
		//Sterowanie myszką (zdolności/akcje)
		Touch t = Input.GetTouch(0);
		//Zebranie wektora i jego korekta
		Vector2 p = camera.ScreenToViewportPoint(t.deltaPosition);
		p = new Vector2(p.x * propX, p.y * propY);
		if (t.phase == TouchPhase.Moved)
		{
			//Przesuwanie kamery palcem
			if (okres == 4 || p.magnitude > .0048f)
			{
				// okres 4 marks an ongoing pan, so small moves keep panning and the tap on release
				// is refused because okres is above 0.
				okres = 4;
				//Dzielnik
				float divider = Time.deltaTime / t.deltaTime;
				// Scales the delta by frame time over touch time; a zero, NaN or infinite ratio
				// falls back to .1.
				if (divider == 0 || float.IsNaN(divider) || float.IsInfinity(divider))
					divider = .1f;
				p = p * divider;
				//Wielkość przesunięcia
				float movement = 20;
				// Negated so that the view moves with the finger; screen y drives world z.
				Vector3 position = new Vector3(-p.x * movement, 0, -p.y * movement);
				//Uaktualnienie pozycji kamery
				CameraPosition(position);
			}
		}
		else if (t.phase == TouchPhase.Ended)
		{
			//Akcja na obiekcie
			if (okres <= 0)
			{
				Cursor(t.position, false);
				okres = 10;
			}
		}
	}

	/// <summary>
	/// Holding two fingers past .2 s draws and commits a selection box; a shorter two-finger tap,
	/// or one made while selection is blocked, acts as an alternate command at the midpoint.
	/// </summary>
	private void TouchMulti()
	{
		if (multiCheck)
		{
			if (UI()) return;
			multiStart = Time.timeSinceLevelLoad;
			multiCheck = false;
		}
		//Podstawowe dane
		Touch a = Input.GetTouch(0);
		Touch b = Input.GetTouch(1);
		//Sprawdzenie czy zakończone
		bool result = a.phase == TouchPhase.Ended || b.phase == TouchPhase.Ended;
		//Zaznaczanie
		if (player.AreaSelectionPossibility() && multiStart + .2f < Time.timeSinceLevelLoad)
		{
			//Zaznaczanie
			SelectionEdition(a.position, b.position, result);
		}
		else
		{
			if (result)
			{
				//Sterowanie dotykiem dwoma palcami (zachowanie myszy)
				Cursor(Main.Vector2Center(a.position, b.position), true);
				SelectionEnd();
			}
		}
	}

	public void ArmySelectAll()
	{
		player.ArmySelectAll();
	}

	public void BuildingSelecAll()
	{
		player.BuildingSelectAlll();
		// Enters waypoint mode so that the next command hit sets the selected buildings' rally
		// point.
		player.WaypointStart();
	}

	public void ButtonApply()
	{
		player.BuildEnd();
	}

	public void ButtonCancel()
	{
		//Anulowanie akcji specjalnej
		player.CapabilityEnd();
	}

	public void CapabilityBeginning(Transform transform)
	{
		// The icon's sibling index is its position in contender.capability, matching the order in
		// which UI.CapabilityUpdate creates icons.
		player.contender.CapabilityBeginning(transform.GetSiblingIndex());
	}

	public void ConstructionMenu()
	{
		player.ArmyDeselectAll();
		player.CapabilityEnd();
		// build true lists the race's construction options instead of a group's capabilities.
		player.ui.CapabilityUpdate(player.contender, 0, true);
	}

	public void GroupChoose(int id)
	{
		player.GroupChoose(id);
	}

	public void TrainingCancel(int i)
	{
		player.TrainingCancel(i);
	}

	private bool UI()
	{
		//Czy zacinające na UI
		PointerEventData cursor = new PointerEventData(EventSystem.current)
		{
			position = new Vector2(Input.mousePosition.x, Input.mousePosition.y)
		};
		List<RaycastResult> raycastResults = new List<RaycastResult>();
		//Rzutowanie promienia
		EventSystem.current.RaycastAll(cursor, raycastResults);
		//Czy trafiony ellement UI
		return raycastResults.Count > 0;
	}

	private bool Hit(Vector2 pozycja, LayerMask maska, out RaycastHit hit)
	{
		//Punkt rzutu w przestrzeni 3D
		Ray ray = camera.ScreenPointToRay(pozycja);
		return Physics.Raycast(ray, out hit, float.PositiveInfinity, maska);
	}

	private Vector2 ViewportPointToCanvas(Vector2 pozycja)
	{
		return new Vector2(pozycja.x * 1920, pozycja.y * 1080);
	}
}
