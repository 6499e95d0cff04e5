/*
 * Upgrade bonuses of armor, damage and health tied to one statistic.
 */
using System;

[Serializable]
public class Upgrade {
    public StatisticCommon statistic;
    public int armor;
    public float damage;
    public int health;

    public Upgrade(StatisticCommon statistic) {
        this.statistic = statistic;
    }
}
