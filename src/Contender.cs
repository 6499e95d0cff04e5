/*
 * Holds one side's game state: resources and food cap, the current selection split into groups by
 * group id, upgrades, hero stats, and hooks to its optional player and AI. ArmySelection rebuilds
 * the selection and prefers units over buildings; groupId indexes the active group for ability
 * casts and UI updates, and ArmyGroupDeselect keeps groups and groupId in step when members leave.
 * ArmyMarch turns a target point into one path per unit, each ending at a slot from
 * FormationCreate laid out along the direction of the last path step. Player and AI hooks run only
 * when those components are set.
 */
using UnityEngine;
using System.Collections.Generic;

public class Contender : MonoBehaviour {
    [Header("Data")]
    public int               contenderId;
    public int               team;
    [Header("Resources")]
    public int               foodLimit;
    public Price             resources;
    [Header("State")]
    public List<Movement>    army;
    public List<Data>        armyBuilding;
    public List<Data>        armyUnit;
    public ICapability       [] capability;
    public Vector2           [] formation;
    public List<ArmyGroup>   group;
    public List<HeroStat>    heroStat;
    /// <summary>
    /// Hero most recently put into production through HeroProduction.
    /// </summary>
    public Hero              HeroUncomplited { get; private set; }
    public Vector2           positionStart;
    public Race              race;
    public Waypoint          waypoint;
    [Header("Upgrade")]
    public List<string>      complited;
    public List<string>      uncomplited;
    public Upgrade           [] upgrade;
    [Header("Optional")]
    public AI                ai;
    public Player            player;
    [Header("Requirment")]
    public AbilitiesMethod   abilitiesMethod;
    [HideInInspector]
    public Building          construction;
    [HideInInspector]
    public int               groupId;

    /// <summary>
    /// Sum of all food capacity before FoodLimit caps it at 80.
    /// </summary>
    int foodAll;
    int heroProductionAmount;
    [HideInInspector]
    public int fabricationMax = 9;

    /// <summary>
    /// The transform must carry Data. Units that cannot attack air follow a flying target instead
    /// of attacking it; all others set it as their attack target.
    /// </summary>
    public void ArmyAttack(Transform transform) {
        Data data = transform.GetComponent<Data>();
        bool isTargetFlying = data.statistic.fly;
        foreach(Movement unit in army) {
            if(isTargetFlying && !unit.unit.attackAir) {
                unit.FollowStart(data.movement, true);
            }
            else {
                unit.attack.TargetSet(data);
            }
        }
    }

    public void ArmyFollow(Transform transform) {
        Movement movement = transform.GetComponent<Movement>();
        foreach(Movement unit in army) {
            unit.FollowStart(movement, true);
        }
    }

    /// <summary>
    /// Paths from the army's point closest to the target, then gives each unit its own path: a grid
    /// path to the first node of the shared path followed by the shared path, with the last node
    /// replaced by the unit's formation slot. Slots are offsets along the two axes from
    /// FormationDirection; a slot whose rounded cell is outside the grid falls back to the target
    /// point. The formation is rebuilt only when its size differs from the army size, and a unit
    /// whose own search fails uses a copy of the shared path.
    /// </summary>
    public void ArmyMarch(Vector3 point, bool attack = true) {
        int amount = army.Count;
        if(amount == 0) {
            return;
        }
        Vector3 start = Main.MovementListClosestPoint(army, point);
        if(!Info.grid.PathFind(start, point)) {
            return;
        }
        if(formation.Length != amount) {
            FormationCreate();
        }
        Vector2 down, right;
        List<Vector2> path = new List<Vector2>(Info.grid.path);
        FormationDirection(start, point, out down, out right, path.Count);
        int current = 0;
        // Drops z, since grid cells use x and y.
        point = point.ToVector2();
        Vector3 lastPoint = path[0].ToVector3();
        foreach(Movement unit in army) {
            Vector2 position = formation[current++];
            Vector3 delta = point + (Vector3)(position.x * right) + (Vector3)(position.y * down);
            Vector2 cell = new Vector2(Mathf.Round(delta.x), Mathf.Round(delta.y));
            if(Grid.IsOutOfRange(cell)) {
                delta = point;
            }
            List<Vector2> currentPath = new List<Vector2>(path);
            if(Info.grid.PathFind(unit.transform.position, lastPoint)) {
                Info.grid.path.AddRange(currentPath);
                currentPath = Info.grid.path;
            }
            currentPath[currentPath.Count - 1] = delta;
            unit.MovementStart(currentPath, attack);
            unit.data.OrderNew();
        }
        // Clears the grid's path, whose last contents were handed to a unit.
        Info.grid.path = null;
    }

    /// <summary>
    /// army holds the Movement parts ordered by ArmyMarch, ArmyAttack and ArmyFollow; it is filled
    /// only when at least one own unit was selected, so a selection of buildings only leaves it
    /// empty.
    /// </summary>
    public void ArmySelection(Data[] data) {
        List<Transform> list = new List<Transform>();
        army = new List<Movement>();
        groupId = 0;
        bool isDataAbleSelected = ArmyGroup(data, list);
        if(!isDataAbleSelected) {
            formation = new Vector2[0];
            list.ForEach(o => army.Add(o.GetComponent<Movement>()));
        }
    }

    /// <summary>
    /// Skips data of other contenders and undetectable data. Buildings are collected until the
    /// first unit appears; then groups and list are cleared and only units are added. Returns true
    /// when no unit was kept.
    /// </summary>
    bool ArmyGroup(Data[] data, List<Transform> list) {
        bool addBuilding = true;
        group = new List<ArmyGroup>();
        foreach(Data current in data) {
            if(current.contender != this || current.undetectable) {
                continue;
            }
            StatisticCommon statistic = current.statistic;
            if(statistic.building) {
                if(!addBuilding) {
                    continue;
                }
                ArmyGroupAdd(list, current);
            }
            else {
                if(addBuilding) {
                    addBuilding = false;
                    group.Clear();
                    list.Clear();
                }
                ArmyGroupAdd(list, current);
            }
        }
        return addBuilding;
    }

    void ArmyGroupAdd(List<Transform> list, Data data) {
        list.Add(data.transform);
        ArmyGroup currentGroup = ArmyGroupMembership(data, true);
        if(currentGroup == null) {
            currentGroup = new ArmyGroup(data.statistic.groupId, data);
            group.Add(currentGroup);
        }
        else {
            currentGroup.group.Add(data);
        }
    }

    /// <summary>
    /// With add true, finds a group with the data's group id that does not yet hold it; with add
    /// false, the group that does hold it. Null when none matches, and ArmyGroupAdd then starts a
    /// new group.
    /// </summary>
    ArmyGroup ArmyGroupMembership(Data data, bool add) {
        int id = data.statistic.groupId;
        foreach(ArmyGroup membership in group) {
            if(membership.id == id && membership.group.Contains(data) != add) {
                return membership;
            }
        }
        return null;
    }

    /// <summary>
    /// When the last member leaves, the group is removed and groupId goes back to the first group
    /// before the player refreshes groups and training.
    /// </summary>
    public void ArmyGroupDeselect(Data data) {
        ArmyGroup membership = ArmyGroupMembership(data, false);
        if(membership == null) {
            return;
        }
        List<Data> groupCurrent = membership.group;
        groupCurrent.Remove(data);
        if(groupCurrent.Count <= 0) {
            groupId = 0;
            group.Remove(membership);
            if(player) {
                player.GroupUpdateTry();
            }
        }
        if(player) {
            player.TrainingTryUpdate();
        }
    }

    public void ArmyBuildingDeselect(Data data) {
        armyBuilding.Remove(data);
    }

    public void ArmyUnitAdd(Data data) {
        armyUnit.Add(data);
        ArmyNumberChanged(data);
    }

    public void ArmyUnitDeselect(Movement movement) {
        armyUnit.Remove(movement.data);
        army.Remove(movement);
    }

    /// <summary>
    /// Casts with the active group, group[groupId].
    /// </summary>
    public void CapabilityAction(CapabilityTarget target) {
        abilitiesMethod.OrderExecutive(ArmyGroupMembership(), target);
    }

    public void CapabilityBeginning(int id) {
        abilitiesMethod.Beginning(id);
    }

    /// <summary>
    /// Creates the stored construction type at position and wraps it in a building field.
    /// </summary>
    public Data BuildStart(Vector3 position) {
        Building building = construction;
        return Creation.BuildingFieldNew(Creation.BuildingNew(building, this, position, true), building, false);
    }

    /// <summary>
    /// Pays first and checks the balance afterwards, so a failed check must RePay to undo it.
    /// Checks run gold, wood, then food against foodLimit, and only the first shortage is reported.
    /// Example: with 50 gold and a 60-gold price, gold drops to -10, the message reads Not enough
    /// gold, and the 60 is restored.
    /// </summary>
    public bool PurchaseAvailability(Price price) {
        resources.Pay(price, 1);
        string exception = "Not enough ";
        if(resources.gold < 0) {
            exception += "gold";
        }
        else if(resources.wood < 0) {
            exception += "wood";
        }
        else if(resources.food > foodLimit) {
            exception += "food";
        }
        else {
            ResourcesUpdate();
            return true;
        }
        resources.RePay(price);
        UI.Communique(exception, this);
        return false;
    }

    /// <summary>
    /// Builds one slot per army unit in three rows indexed by formationPosition, which must be 0, 1
    /// or 2, with at most four units per line. x is depth: row index minus empty rows before it,
    /// pushed back one line for each extra line of earlier rows. y is the lateral place, centered
    /// per line. Example: row 0 with 6 units and row 1 with 1 gives row 0 x 0 at y -1.5, -0.5, 0.5,
    /// 1.5, then x 1 at y -1.5, -0.5, and row 1 at x 2, y 0.
    /// </summary>
    void FormationCreate() {
        int amountToSet = 4;
        int[] count = {
                          amountToSet,
                          amountToSet,
                          amountToSet
                      };
        int lenght = count.Length;
        float[] sum = new float[lenght];
        formation = new Vector2[army.Count];
        foreach(Movement unit in army) {
            sum[unit.unit.formationPosition] ++;
        }
        int rowEmpty = 0;
        int amountZeroPrevious = 0;
        int[] amount = new int[lenght + 1];
        int[] offset = new int[lenght];
        for(int i = 0; i < lenght; i++) {
            float summary = sum[i];
            // Each extra block of four moves every later row back by one line.
            if(summary > amountToSet) {
                while(summary > amountToSet) {
                    summary -= amountToSet;
                    for(int j = amountZeroPrevious + 1; j < lenght; j++) {
                        offset[j]--;
                    }
                }
                summary = amountToSet;
            }
            if(summary == 0) {
                rowEmpty ++;
            }
            else {
                if(summary > 1) {
                    // Start value chosen so the increments before use center the line: 4 units
                    // start at -2.5 and take -1.5 to 1.5, 2 units take -0.5 and 0.5, and a single
                    // unit starting at -1 lands on 0.
                    summary = -(1.5f + (summary - 2) * 0.5f);
                }
                else {
                    summary = -1;
                }
            }
            amountZeroPrevious ++;
            // amount[i + 1] counts empty rows among rows 0 to i, so later rows close up over empty
            // ones.
            amount[amountZeroPrevious] = rowEmpty;
            sum[i] = summary;
        }
        rowEmpty = 0;
        foreach(Movement unit in army) {
            int current = unit.unit.formationPosition;
            sum[current] ++;
            formation[rowEmpty] = new Vector2(current - amount[current] - offset[current], sum[current]);
            rowEmpty ++;
            count[current] --;
            // After a full line the lateral position restarts at the line's start and the row's
            // depth grows by one.
            if(count[current] == 0) {
                count[current] = amountToSet;
                sum[current] -= amountToSet;
                amount[current] --;
            }
        }
    }

    /// <summary>
    /// Uses the shared Info.objectEmpty transform as scratch, placed at the second-to-last node of
    /// Info.grid.path, or at start for a one-node path, and turned toward the target; it reads that
    /// path, so it must run before the per-unit searches in ArmyMarch. right is the backward
    /// direction and down the negative transform right, both in 2D, so formation depth spreads
    /// units back from the target.
    /// </summary>
    void FormationDirection(Vector3 start, Vector3 target, out Vector2 down, out Vector2 right, int amount) {
        Transform transform = Info.objectEmpty;
        if(amount > 1) {
            transform.position = Info.grid.path[amount - 2];
        }
        else {
            transform.position = start;
        }
        transform.LookAt(target);
        down = (-transform.right).ToVector2();
        right = (-transform.forward).ToVector2();
    }

    /// <summary>
    /// The hero id is the index its stat takes in heroStat.
    /// </summary>
    public void HeroAdd(Spellcaster spellcaster) {
        HeroStat heroStat = new HeroStat(spellcaster);
        spellcaster.heroId = this.heroStat.Count;
        spellcaster.heroStat = heroStat;
        this.heroStat.Add(heroStat);
    }

    /// <summary>
    /// Buildings give no experience; each hero whose unit still exists within 20 of the victim,
    /// measured on ToVector2 positions, gains it.
    /// </summary>
    public void HeroExp(Data victim) {
        if(victim.statistic.building) {
            return;
        }
        Vector2 position = victim.transform.position.ToVector2();
        foreach(HeroStat heroCurrent in heroStat) {
            if(heroCurrent.data && Vector2.Distance(heroCurrent.data.transform.position.ToVector2(), position) < 20) {
                heroCurrent.Exp(victim);
            }
        }
    }

    public void HeroProduction(Hero hero, int value) {
        HeroUncomplited = hero;
        heroProductionAmount += value;
    }

    /// <summary>
    /// Takes at most what is left and returns false when the request reaches or passes the
    /// remainder: with 5 left, a request of 5 takes 5 and returns false, a request of 3 returns
    /// true.
    /// </summary>
    public bool ResourcesCollect(ResourceCommon resource, int amount) {
        bool isNotLack = amount < resource.value;
        if(isNotLack == false) {
            amount = resource.value;
        }
        resource.value -= amount;
        resource.CollectAction(resources, amount);
        ResourcesUpdate();
        return isNotLack;
    }

    /// <summary>
    /// foodAll keeps the full sum while foodLimit is capped at 80: sources worth 90 give a limit of
    /// 80, and a later loss is subtracted from 90.
    /// </summary>
    public void FoodLimit(int value) {
        foodAll += value;
        foodLimit = foodAll;
        if(foodAll > 80) {
            foodLimit = 80;
        }
        ResourcesUpdate();
    }

    public void ResourcesUpdate() {
        if(player) {
            player.ResourcesUpdate();
        }
    }

    public void WaypointSet(Waypoint target) {
        waypoint = target;
    }

    /// <summary>
    /// New units follow the waypoint's unit if it has one, else walk to its point as a one-node
    /// path; nothing happens without a waypoint.
    /// </summary>
    public void WaypointUnit(Data data) {
        if(waypoint == null) {
            return;
        }
        if(waypoint.movement) {
            data.movement.FollowStart(waypoint.movement, true);
        }
        else {
            Movement move = data.movement;
            List<Vector2> list = new List<Vector2>();
            list.Add(waypoint.point);
            move.MovementStart(list, true);
        }
    }

    public bool IsArmyEmpty() {
        return armyUnit.Count == 0;
    }

    public bool IsGroupAvailability() {
        return group.Count > 0;
    }

    /// <summary>
    /// True when exactly one group exists and it holds one member.
    /// </summary>
    public bool IsGroupMembershipContainsOne() {
        return (group.Count == 1) && (ArmyGroupMembership().group.Count == 1);
    }

    public bool IsProduced(string name) {
        return complited.Contains(name);
    }

    public bool IsProducing(string name) {
        return uncomplited.Contains(name);
    }

    public bool IsSelectedBuilding() {
        return army.Count != 0;
    }

    /// <summary>
    /// Throws when no group exists; ArmyGroupMembershipData guards with IsGroupAvailability.
    /// </summary>
    public ArmyGroup ArmyGroupMembership() {
        return group[groupId];
    }

    public Data ArmyGroupMembershipData() {
        if(!IsGroupAvailability()) {
            return null;
        }
        return group[groupId].group[0];
    }

    void ArmyNumberChanged(Data data) {
        if(IsAIHaveArmy()) {
            ai.army.ArmyNumberChanged(data.statistic.buildingInfo.food);
        }
    }

    public void BuildingAIEnd(Building building, Data data) {
        // Reported to the AI economy only when the contender has one.
        if(IsAIHaveEconomy()) {
            ai.economy.BuildingEnd(building, data);
        }
    }

    public void BuildingLost(Building building, Data data) {
        if(IsAIHaveEconomy()) {
            ai.economy.BuildingDestroy(building, data);
        }
    }

    bool IsAIHaveArmy() {
        return ai && ai.army;
    }

    public bool IsAIHaveEconomy() {
        return ai && ai.economy;
    }

    public void ResourceCollectStatusChange(int type, int level, int multipler) {
        if(IsAIHaveEconomy()) {
            ai.economy.ResourceExtractionLevel(type, level, multipler);
        }
    }

    public void CapabilityUpdate() {
        if(player) {
            player.ui.CapabilityUpdate(this, groupId, false);
        }
    }

    /// <summary>
    /// Refreshes the ability panel only if the active group's first member has the same contender
    /// and statistic as data.
    /// </summary>
    public void CapabilityUpdateIfVisible(Data data) {
        if(!player) {
            return;
        }
        Data current = ArmyGroupMembershipData();
        if(!current) {
            return;
        }
        if(current.contender != data.contender || current.statistic != data.statistic) {
            return;
        }
        player.ui.CapabilityUpdate(this, groupId, false);
    }

    /// <summary>
    /// Reveals fog only for contenders with a player.
    /// </summary>
    public void TerrainReveal(Data data, int result = 1) {
        if(player) {
            Info.fogOfWar.RevealStatic(data, result);
        }
    }
}
