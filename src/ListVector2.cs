using System;
using System.Collections.Generic;
using UnityEngine;

// A list the inspector can show inside an array: the computer's building spots at one gold mine.
[Serializable]
public class ListVector2
{
    public List<Vector2> list;
}
