/*
 * Runs an AI opponent's economy. After Beginning loads a production plan, the Thinking coroutine
 * calls ThinkingProcess every 0.25 seconds, which asks ProductionDecision what to make and tries
 * to start it. The order of priority is food buildings and army units while food is under
 * foodLimitTarget, then gold expansion or upgrades, then wood buildings, then the ordered
 * productionTree. productionId and productionProgressCheck are shared between that loop and the
 * public BuildingProduction and CapabilityProduction, which drop the started tree entry.
 * BuildingEnd and BuildingDestroy keep the building lists and the pools of free build spots in
 * step with the world.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AI_Economy : MonoBehaviour
{
    [Header("State")]
    public int foodLimitFuture;

    public int foodLimitTarget;
    public int goldExtractionTarget;
    public int woodExtractionTarget;


    [Header("Requirement")]
    public AI ai;

    [HideInInspector]
    public List<Data> goldBuilding = new List<Data>();
    [HideInInspector]
    public List<Data> woodBuilding = new List<Data>();
    public Dictionary<Building, List<Data>> buildingGroup = new Dictionary<Building, List<Data>>();

    /// <summary>
    /// Buildings started but not yet finished or lost; the IsXIsBuilding helpers query it so a
    /// duplicate is not started.
    /// </summary>
    private List<Data> buildingProducing = new List<Data>();
    /// <summary>
    /// Index into productionTree reached by the current ThinkingProcess pass; ProductionTreeRemove
    /// deletes the entry at this index.
    /// </summary>
    private int productionId;

    private List<IProduction> productionTree = new List<IProduction>();
    /// <summary>
    /// Kept parallel to productionTree: true once EconomyNecessary has been asked for that entry,
    /// so each entry is asked only once.
    /// </summary>
    private List<bool> productionTreeChecked = new List<bool>();
    /// <summary>
    /// Count of tree progress steps; the time lists are compared against it to decide when the next
    /// target takes effect.
    /// </summary>
    private int productionTreeId;

    /// <summary>
    /// True when the last decision came from productionTree. It gates ProductionProgressCheck and
    /// ProductionTreeRemove, so other productions neither advance the schedule nor delete a tree
    /// entry. It starts true so that Beginning applies the targets for step 0.
    /// </summary>
    private bool productionProgressCheck = true;

    // Decision
    private Amelioration goldExtractionProduction;

    private Building woodExtractionProduction;
    private Building foodBuilding;

    private GoldMine goldMineDream;
    private Building mainBuilding;
    private IProduction drawnUnit;
    private List<int> armyLimitTime;
    private List<int> armyLimitTarget;
    private float[] unitPreferences;
    private int unitPreferencesLength;
    private int goldExtraction;
    private List<int> goldExtractionTimeList;
    private List<int> goldExtractionTargetList;
    private int woodExtraction;
    private List<int> woodExtractionTimeList;
    private List<int> woodExtractionTargetList;

    /// <summary>
    /// Must run before any building exists, so that the buildingGroup lookups in BuildingEnd and
    /// ArmyDecision always find their key.
    /// </summary>
    public void PreBeginning()
    {
        foreach (var o in ai.contender.race.building)
        {
            buildingGroup.Add(o, new List<Data>());
        }
    }

    public void Beginning(AIProductionInfo productionInfo)
    {
        foreach (var name in productionInfo.productionTree)
        {
            // Single throws unless exactly one race building has that name.
            ProductionTreeAdd(ai.contender.race.building.Where(o => o.Name == name).Single());
        }

        foodBuilding = ai.contender.race.building[2];
        // goldBuilding must already hold the starting main building, or index 0 throws.
        mainBuilding = goldBuilding[0].GetBuilding();

        goldExtractionProduction = ai.contender.race.amelioration[0];
        woodExtractionProduction = ai.contender.race.building[1];

        unitPreferencesLength = productionInfo.unitPreferences.Length;
        // Holds running sums of every weight except the last, which takes what is left. Weights
        // 0.5, 0.3 and 0.2 give [0.5, 0.8].
        unitPreferences = new float[--unitPreferencesLength];
        float sum = 0;
        for (int i = 0; i < unitPreferencesLength; i++)
        {
            sum += productionInfo.unitPreferences[i];
            unitPreferences[i] = sum;
        }

        armyLimitTime = productionInfo.armyLimitTime.ToList();
        armyLimitTarget = productionInfo.armyLimitTarget.ToList();

        goldExtractionTimeList = productionInfo.goldExtractionTime.ToList();
        goldExtractionTargetList = productionInfo.goldExtractionTarget.ToList();
        woodExtractionTimeList = productionInfo.woodExtractionTime.ToList();
        woodExtractionTargetList = productionInfo.woodExtractionTarget.ToList();

        ProductionProgressCheck();

        foodLimitFuture = ai.contender.foodLimit;

        StartCoroutine(Thinking());
    }

    private IEnumerator Thinking()
    {
        while (true)
        {
            ThinkingProcess();
            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Tries productions until one starts or none can be paid for. The first try uses the full
    /// priority order. After a failed start it walks productionTree from productionId on, and only
    /// moves past an entry when the failed choice came from the tree. It ends once the tree runs
    /// out, because the id overload then returns null.
    /// </summary>
    private void ThinkingProcess()
    {
        bool waitResult = false;
        productionId = 0;

        productionProgressCheck = false;

        while (true)
        {
            var production = !waitResult ? ProductionDecision(null) : ProductionDecision(null, productionId);

            if (production == null || !ai.contender.PurchaseAvailability(production.GetBuildingInfo()))
            {
                return;
            }

            if (production.EconomyStart(production, this))
            {
                ProductionProgressCheck();
                return;
            }

            // Pays back the price of the production whose start failed before the next choice is
            // tried.
            ai.contender.resources.RePay(production.GetBuildingInfo());
            if (productionProgressCheck) productionId++;
            waitResult = true; // wait for resource
        }
    }

    /// <summary>
    /// While food is under foodLimitTarget it returns a food building if planned capacity is short
    /// too, otherwise it tries ArmyDecision. When that handles the army it returns the null passed
    /// in, which ends the ThinkingProcess pass. Wood is chosen only while no wood building is in
    /// progress and a tree spot is left.
    /// </summary>
    private IProduction ProductionDecision(IProduction production)
    {
        if (ai.Food() < foodLimitTarget)
        {
            if (foodLimitFuture < foodLimitTarget)
            {
                return foodBuilding;
            }
            if (ArmyDecision(production))
            {
                return production;
            }
        }

        if (goldExtraction < goldExtractionTarget)
        {
            production = GoldExtractionDecision();
            if (production != null) return production;
        }

        if (woodExtraction < woodExtractionTarget && !IsWoodBuildingIsBuilding() && Info.map.aiTree.Count > 0)
        {
            return woodExtractionProduction;
        }
        return ProductionDecision(production, 0);
    }

    /// <summary>
    /// The first time entry id is seen, its prerequisite is inserted in front of it already marked
    /// as checked and is returned, so the original entry moves to id + 1. Past the end of the tree
    /// it returns the production it was given.
    /// </summary>
    private IProduction ProductionDecision(IProduction production, int id)
    {
        if (productionTree.Count > id)
        {
            productionProgressCheck = true;
            if (!productionTreeChecked[id])
            {
                productionTreeChecked[id] = true;
                IProduction requirements = productionTree[id].EconomyNecessary(this);
                if (requirements != null)
                {
                    ProductionTreeInsert(requirements, true, id);

                    return requirements;
                }
            }

            return productionTree[id];
        }
        return production;
    }

    private void ProductionProgressCheck()
    {
        if (!productionProgressCheck) return;

        goldExtractionTarget = LimitTarget(goldExtractionTarget, goldExtractionTargetList, goldExtractionTimeList, 0);
        woodExtractionTarget = LimitTarget(woodExtractionTarget, woodExtractionTargetList, woodExtractionTimeList, 1);
        foodLimitTarget = LimitTarget(foodLimitTarget, armyLimitTarget, armyLimitTime, 2);

        productionTreeId++;
    }

    /// <summary>
    /// Example: times [0, 3] and targets [1, 2]. At step 0 the target becomes 1 and that pair is
    /// dropped, steps 1 and 2 keep 1, and step 3 sets 2. Each call uses at most the head pair, and
    /// an empty list keeps the current target.
    /// </summary>
    private int LimitTarget(int limitTarget, List<int> limitTargetList, List<int> limitTimeList, int id)
    {
        if (limitTimeList.Count == 0 || productionTreeId < limitTimeList[0]) return limitTarget;

        limitTarget = limitTargetList[0];
        limitTimeList.RemoveAt(0);
        limitTargetList.RemoveAt(0);

        if (id == 2)
        {
            ai.SetFoodTarget(limitTarget);
        }

        return limitTarget;
    }

    /// <summary>
    /// True means the army was handled in this pass: either a unit started, or one is held in
    /// drawnUnit while money is awaited.
    /// </summary>
    private bool ArmyDecision(IProduction production)
    {
        // A held unit is retried until it can be paid, but it is dropped once no producer building
        // is free.
        if (drawnUnit != null)
        {
            Fabrication fab = ai.contender.abilitiesMethod.FabricationFree(buildingGroup[CapabilityProductionSearch(drawnUnit)], drawnUnit);
            if (!fab)
            {
                drawnUnit = null;
                return false;
            }

            if (ai.contender.PurchaseAvailability(drawnUnit.GetBuildingInfo()))
            {
                fab.ProductionNew(drawnUnit);
                drawnUnit = null;
            }
            return true;
        }

        int i = 0;
        // With sums [0.5, 0.8], a value of 0.65 stops at i = 1, while 0.9 passes both and lands on
        // the last category, i = 2.
        float probability = UnityEngine.Random.value;
        for (; i < unitPreferencesLength; i++)
        {
            if (probability < unitPreferences[i]) break;
        }

        var unitCategory = ai.contender.race.aiUnitCategory[i];
        // Only the first unit that passes Check and has a free producer is tried, because the loop
        // returns on it.
        foreach (var o in unitCategory.production)
        {
            var information = o as InformationCommon;

            if (!information.Check(ai.contender)) continue;

            Fabrication fab = ai.contender.abilitiesMethod.FabricationFree(buildingGroup[CapabilityProductionSearch(o)], o);
            if (!fab) continue;

            var purchased = ai.contender.PurchaseAvailability(o.GetBuildingInfo());

            if (purchased)
            {
                fab.ProductionNew(o);
            }
            else if (ai.Food() + o.GetBuildingInfo().food < foodLimitTarget)
            {
                drawnUnit = o;
                return true;
            }

            return purchased || ai.Food() + o.GetBuildingInfo().food < foodLimitTarget;
        }

        return false;
    }

    /// <summary>
    /// Example: with 2 gold buildings, limit 3 and goldExtraction 8, 8 - 2 = 6 &gt;= 2 * 3, so a
    /// new main building is chosen at the mine GoldMineFind returns. Otherwise any gold building
    /// with an empty queue gets the upgrade. It returns null while a main building is in progress
    /// or when no mine is found.
    /// </summary>
    private IProduction GoldExtractionDecision()
    {
        if (goldExtraction - goldBuilding.Count >= goldBuilding.Count * goldExtractionProduction.limit)
        {
            if (IsMainBuildingIsBuilding()) return null;

            goldMineDream = Info.map.GoldMineFind(ai.contender.positionStart);

            if (goldMineDream == null) return null;

            return mainBuilding;
        }

        if (goldBuilding.Any(o => o.fabrication.queue.Count == 0))
        {
            return goldExtractionProduction;
        }

        return null;
    }

    /// <summary>
    /// Type 1 adds (1 - 2) * -m * level = m * level to gold and 0 to wood. Type 2 adds 0 to gold
    /// and m * level to wood.
    /// </summary>
    public void ResourceExtractionLevel(int type, int level, int multipler)
    {
        goldExtraction += (type - 2) * -multipler * level;
        woodExtraction += (type - 1) * multipler * level;
    }

    public void BuildingEnd(Building building, Data data)
    {
        BuildingProductionEnd(building, data);

        buildingGroup[building].Add(data);

        if (Info.IsGoldBuilding(building))
        {
            goldBuilding.Add(data);
        }
        else if (Info.IsWoodBuilding(building))
        {
            woodBuilding.Add(data);
        }
    }

    private Data BuildingCreate(Vector2 position, Building building)
    {
        ai.contender.construction = building;
        return ai.contender.BuildStart(position.ToVector3());
    }

    /// <summary>
    /// Planned food drops by the building's production, and its lists are updated unless it is
    /// undetectable. Only at zero health does its spot go back to a pool: a main building's spot to
    /// its mine, or to goldMineDream, a wood building's to the tree spots, and any other building's
    /// to the general spots.
    /// </summary>
    public void BuildingDestroy(Building building, Data data)
    {
        BuildingProductionEnd(building, data);
        foodLimitFuture -= building.foodProduction;
        if (!data.undetectable)
        {
            buildingGroup[building].Remove(data);
            if (Info.IsGoldBuilding(building))
            {
                goldBuilding.Remove(data);
            }
            else if (Info.IsWoodBuilding(building))
            {
                woodBuilding.Remove(data);
            }
        }

        if (data.health > 0) return;

        List<Vector2> list = Info.map.aiBuilding;

        if (Info.IsMainBuilding(data))
        {
            if (data.collecting.HaveResource())
            {
                list = Info.map.aiGoldMine[data.collecting.GetGoldMine()];
            }
            else if (data.undetectable)
            {
                list = Info.map.aiGoldMine[goldMineDream];
            }
        }
        else if (Info.IsWoodBuilding(data.GetBuilding()))
        {
            list = Info.map.aiTree;
        }
        else
        {
            // The building lands at index 0 after its queue, so it is rebuilt first and the queue
            // follows in reverse order. productionTreeId steps back once per re-added entry.
            int count = 1;
            if (data.fabrication)
            {
                foreach (var production in data.fabrication.queue)
                {
                    ProductionTreeInsert(production, true);
                }
                count += data.fabrication.queue.Count;
            }
            ProductionTreeInsert(data.GetBuilding(), false);
            productionTreeId -= count;
        }

        // Adds PositionChange back to undo the offset that BuildingProduction subtracted, so the
        // pool keeps the original spot.
        list.Add(data.transform.position.ToVector2() + PositionChange(data.statistic));
    }

    private void BuildingProductionEnd(Building building, Data data)
    {
        buildingProducing.Remove(data);
    }

    /// <summary>
    /// Builds at the pooled spot nearest the start position: a mine spot for a main building, a
    /// tree spot for a wood building, otherwise a general spot. The spot is taken out of its pool,
    /// and the method always returns true.
    /// </summary>
    public bool BuildingProduction(IProduction production)
    {
        var building = production as Building;

        var list = Info.map.aiBuilding;

        if (Info.IsMainBuilding(building))
        {
            list = Info.map.aiGoldMine[goldMineDream];
        }
        else if (Info.IsWoodBuilding(building))
        {
            list = Info.map.aiTree;
        }

        var data = BuildingCreate(PositionClosest(list) - PositionChange(building), building);
        // Counted from the start of construction, so ProductionDecision orders no further food
        // building while this one is under way.
        foodLimitFuture += data.GetBuilding().foodProduction;

        buildingProducing.Add(data);

        ProductionTreeRemove();

        return true;
    }

    public bool IsBuildingIsBuilding(Building building)
    {
        return buildingProducing.Any(o => o.GetBuilding() == building);
    }

    public bool IsMainBuildingIsBuilding()
    {
        return buildingProducing.Any(o => o.GetBuilding() == mainBuilding);
    }

    public bool IsWoodBuildingIsBuilding()
    {
        return buildingProducing.Any(o => o.GetBuilding() == woodExtractionProduction);
    }

    public List<Building> AmeliorationProductionSearch(Amelioration amelioration)
    {
        return ai.contender.race.ameliorationBuilding[amelioration];
    }

    /// <summary>
    /// Starts the production in a free producer from the list and drops the tree entry; returns
    /// whether a producer was found.
    /// </summary>
    public bool CapabilityProduction(IProduction production, List<Data> list)
    {
        Fabrication fab = ai.contender.abilitiesMethod.FabricationFree(list, production);
        if (fab)
        {
            fab.ProductionNew(production);
            ProductionTreeRemove();
        }

        return fab;
    }

    public Building CapabilityProductionSearch(IProduction production)
    {
        return ai.contender.race.productionBuilding[production];
    }

    public Vector2 PositionChange(StatisticCommon statistic)
    {
        // gridSize 2 gives 3 % 2 = 1, so (0.5, 0.5); gridSize 3 gives no offset.
        return ((statistic as Building).gridSize + 1) %2 * new Vector2(0.5f, 0.5f);
    }

    /// <summary>
    /// Returns the point nearest the start position and removes it from the list; an empty list
    /// yields the zero vector.
    /// </summary>
    public Vector2 PositionClosest(List<Vector2> list)
    {
        float minDistance = 100000;
        Vector2 result = Vector2.zero;
        foreach (var o in list)
        {
            var dist = Vector2.Distance(o, ai.contender.positionStart);
            if (dist < minDistance)
            {
                minDistance = dist;
                result = o;
            }
        }
        list.Remove(result);
        return result;
    }

    private void ProductionTreeAdd(IProduction production)
    {
        productionTree.Add(production);
        productionTreeChecked.Add(false);
    }

    private void ProductionTreeInsert(IProduction production, bool result, int id = 0)
    {
        productionTree.Insert(id, production);
        productionTreeChecked.Insert(id, result);
    }

    private void ProductionTreeRemove()
    {
        // Removes only entries reached through the tree, at the index the current pass has
        // reached.
        if (!productionProgressCheck) return;
        productionTree.RemoveAt(productionId);
        productionTreeChecked.RemoveAt(productionId);
    }
}

internal class ProductionLost
{
    public Building building;
    public int id;

    public ProductionLost(Building building, int id)
    {
        this.building = building;
        this.id = id;
    }
}

internal class ProductionLostComparator : IComparer<ProductionLost>
{
    /// <summary>
    /// Orders by id, lowest first.
    /// </summary>
    public int Compare(ProductionLost x, ProductionLost y)
    {
        return x.id.CompareTo(y.id);
    }
}
