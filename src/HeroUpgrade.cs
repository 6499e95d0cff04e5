/*
 * An empty serializable class; the match scene gives General a new one.
 */
using System;

[Serializable]
public class HeroUpgrade
{
}
