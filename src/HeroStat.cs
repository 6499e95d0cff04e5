using UnityEngine;

[System.Serializable]
public class HeroStat
{
    [Header("State")]
    public int exp;
    public int level = 1;
    public int[] spellLevel = new int[4];
    public int unused;
    [Header("Other")]
    public Data data;
    public Hero hero;

    private int spellId;

    public HeroStat(Spellcaster spellcaster)
    {
        this.data = spellcaster.data;
        this.hero = spellcaster.data.statistic as Hero;
        this.spellLevel[0] = 1; //yes first spell is default
    }

    /// <summary>
    /// Grants a flat 80 exp per call; at level 1 the bar is 450 and must be exceeded, so the sixth
    /// call (480) levels up keeping 30.
    /// </summary>
    public void Exp(Data victim)
    {
        if (level == 10)
            return;

        this.exp += 80;

        int needExp = 300 + (level * 150);

        if (this.exp > needExp)
        {
            this.exp -= needExp;
            this.LevelNew();
        }
    }

    public void LevelNew()
    {
        // Cycles through slots 1, 2, 0 while below level 6, then over all four slots; spellId
        // starts at 0, so the first level-up raises slot 1.
        this.spellId = (this.spellId + 1) % (3 + this.level / 6);
        this.spellLevel[this.spellId] ++;

        Upgrade upgrade = data.upgrade;

        upgrade.damage += hero.damage * 0.12f;

        int armor = (int)((hero.armor) * 0.1f);
        upgrade.armor += 1 + armor;

        int health = (int)(hero.health * 0.12f);
        upgrade.health += health;
        data.HealthState(health);

        this.level++;
        this.unused++;

        data.ActivePassive(hero.spell);
    }

    /// <summary>
    /// Rebinds data to the new spellcaster but keeps the hero stats taken at construction.
    /// </summary>
    public void Reborn(Spellcaster spellcaster)
    {
        spellcaster.heroStat = this;
        data = spellcaster.data;
        data.ActivePassive(hero.spell);
    }
}
