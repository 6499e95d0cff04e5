/*
 * Drives the on-screen panels: resource counters, group icons, the capability icon grid and its
 * options bar, the training queue with its progress belt, and a fading message line. Player calls
 * the Start, Update and End methods. CapabilityUpdate fills contender.capability in the same order
 * it lays out icons, so an icon's index identifies its capability. A coroutine tracks the current
 * Fabrication and redraws the queue when its length changes, and a counter makes a newer message
 * stop an older fade.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UI : MonoBehaviour
{
	[Header("State")]
	public Fabrication fabrication;
	/// <summary>
	/// Queue length last drawn; TrainingControlState redraws when the live count differs.
	/// </summary>
	public int fabricationQueueAmount;

	[Header("Requirment")]
	public GameObject capabilityObject;
	public Transform capabilityOptions;
	public Transform capabilityParent;
	public Text communique;
	public Image[] groupImage;
	public GameObject groupParent;
	public Text[] resources;
	public Image[] trainingImage;
	public GameObject trainingParent;
	public RectTransform trainingStateBelt;
	private uint communiqueId;

	public void CapabilityEnd()
	{
		CapabilityCommon(false);
	}

	/// <summary>
	/// Icons are destroyed on every call, while visibility only changes when it differs from
	/// result.
	/// </summary>
	private void CapabilityCommon(bool result)
	{
		//Zniszczenie obiektów zdolności
		foreach (Transform child in capabilityParent)
			Destroy(child.gameObject);
		//Sprawdzenie czy widoczne
		if (IsCapabilityActive() == result)
			return;
		capabilityParent.gameObject.SetActive(result);
	}

	private void CapabilityStart()
	{
		CapabilityCommon(true);
	}

	public void CapabilityUpdate(Contender contender, int id = 0, bool build = false)
	{
		int amount;

		if (!build)
		{
			// The first member of group id decides which of the group's capabilities are offered.
			ArmyGroup ag = contender.group[id];
			Data data = ag.group[0];

			contender.groupId = id;
			contender.capability = ag.statistic.capability
				.Where(o => o.Check(data))
				.ToArray();
			amount = contender.capability.Length;
			//Czy jakakolwiek dostępna zdolność
			if (amount == 0)
			{
				CapabilityEnd();
				return;
			}
		}
		else
		{
			//Specjalny stan do budowania
			contender.capability = contender.race.construction;
			amount = contender.capability.Length;
		}

		//Widoczne
		CapabilityStart();

		//Liczba wypełnionych pozycji
		int count = 0;

		Vector2 multiplier = new Vector2(110, 110);

		//Utworzenie odpowiedniej liczby Iconek
		for (int y = 0; y < 2; y++)
		{
			// Two rows of four, with columns going left 110 units apart: with five capabilities,
			// row 0 gets x 0 to -330 and the fifth sits at (0, 110); at most eight icons are
			// placed.
			for (int x = 0; x > -4; x--)
			{
				InformationCommon ic = contender.capability[count].GetInformation();
				Transform t = Main.CanvasChildNew(capabilityParent, Instantiate(capabilityObject), new Vector2(x, y) * multiplier);
				t.GetComponent<Image>().sprite = ic.icon;
				t.name = ic.Name;
				t.gameObject.SetActive(true);
				if (++count == amount)
					return;
			}
		}
	}

	public void CapabilityOptionsEnd()
	{
		capabilityOptions.gameObject.SetActive(false);
	}

	public void CapabilityOptionsStart(bool build)
	{
		capabilityOptions.gameObject.SetActive(true);
		// The first child is shown only in build mode.
		capabilityOptions.GetChild(0).gameObject.SetActive(build);
	}

	public void GroupEnd()
	{
		if (!IsGroupActive()) return;
		groupParent.SetActive(false);
	}

	public void GroupStart(Contender contender)
	{
		if (!IsGroupActive())
			groupParent.SetActive(true);
		//Aktualizacja obrazków
		GroupUpdate(contender);
	}

	public void GroupUpdate(Contender contender)
	{
		// Slots beyond the group count are hidden, and groups beyond the slot count get no icon.
		int current = contender.group.Count;
		int index = 0;
		//Ustawienie obrazków
		foreach (Image image in groupImage)
		{
			bool result = index < current;
			if (result)
				image.sprite = contender.group[index].statistic.icon;

			image.gameObject.SetActive(result);
			index++;
		}
	}

	public void ResourcesUpdate(Price price, int limit)
	{
		resources[0].text = price.gold.ToString();
		resources[1].text = price.wood.ToString();
		// Food is shown against the limit, for example 12/20.
		resources[2].text = price.food + "/" + limit;
	}

	private IEnumerator TrainingControlState()
	{
		while (fabrication)
		{
			if (fabrication.loop)
			{
				float time = Time.timeSinceLevelLoad - fabrication.productionStart;
				float perc = time / fabrication.production.GetInformation().GetBuildingInfo(fabrication.data.contender).time;
				// Belt width is 740 times the fraction done: 3 s into a 10 s job gives 222.
				trainingStateBelt.sizeDelta = new Vector2(740 * perc, 80);
			}
			// TrainingUpdate stores the new count, so the next pass yields; the loop waits only
			// while the queue is unchanged.
			if (fabrication.queue.Count == fabricationQueueAmount)
				yield return new WaitForEndOfFrame();
			else
				TrainingUpdate();
		}
		TrainingEnd();
	}

	public void TrainingEnd()
	{
		if (!fabrication) return;
		fabrication = null;
		trainingParent.SetActive(false);
	}

	public void TrainingStart(Data data, Contender contender)
	{
		if (!data || !data.fabrication || !contender.IsGroupMembershipContainsOne())
		{
			TrainingEnd();
			return;
		}

		// The coroutine starts only when no fabrication was tracked; switching buildings reuses it
		// with the new target.
		bool result = !fabrication;
		fabrication = data.fabrication;
		TrainingUpdate();

		if (result)
		{
			trainingParent.SetActive(true);
			StartCoroutine(TrainingControlState());
		}
	}

	private void TrainingUpdate()
	{
		//Wszystkie dane kolejki
		List<IProduction> queue = fabrication.queue;
		int current = queue.Count;
		int index = 0;
		//Ustawienie obrazków
		foreach (Image image in trainingImage)
		{
			bool result = index < current;
			if (result)
				image.sprite = queue[index].GetIcon();

			image.gameObject.SetActive(result);
			index++;
		}
		trainingStateBelt.gameObject.SetActive(current > 0);
		fabricationQueueAmount = current;
	}

	public static void Communique(string message, Contender contender)
	{
		if (contender.player)
		{
			contender.player.ui.CommuniqueStart(message);
		}
	}

	private void CommuniqueColor(Color color, float alfa)
	{
		color.a = alfa;
		communique.color = color;
	}

	private IEnumerator CommuniqueCoroutine()
	{
		uint id = ++communiqueId;

		Color color = communique.color;
		CommuniqueColor(color, 1);
		yield return new WaitForSeconds(2);

		// The message stays opaque for 2 s, then fades over about a second; a newer message
		// changes communiqueId and stops this fade.
		for (float i = 1; i > 0; i -= Time.deltaTime)
		{
			yield return new WaitForEndOfFrame();
			if (id != communiqueId)
				yield break;
			CommuniqueColor(color, i);
		}
	}

	private void CommuniqueStart(string message)
	{
		communique.text = message;
		StartCoroutine(CommuniqueCoroutine());
	}

	private bool IsCapabilityActive()
	{
		return capabilityParent.gameObject.activeSelf;
	}

	public bool IsGroupActive()
	{
		return groupParent.activeSelf;
	}
}
