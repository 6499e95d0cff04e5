using System.Collections.Generic;

// The selected objects of one kind (one StatisticCommon).
[System.Serializable]
public class ArmyGroup {
    public int id;
    public List<Data> group;
    public StatisticCommon statistic;

    public ArmyGroup(int id, Data data) {
        this.id = id;
        group = new List<Data>();
        group.Add(data);
        statistic = data.statistic;
    }
}
