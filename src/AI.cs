/*
 * Ties an AI contender to its army and economy parts, and keeps the army's food target two below
 * the value given.
 */
using UnityEngine;

public class AI : MonoBehaviour
{
    [Header("Requirement")]
    public AI_Army army;

    public Contender contender;
    public AI_Economy economy;

    public void SetFoodTarget(int value)
    {
        if (army)
        {
            army.foodTarget = value - 2;
        }
    }

    public int Food()
    {
        return contender.resources.food;
    }
}
