// A headless stand-in for the Unity engine's UI and event system: texts and images keep what the
// scripts set, and as nothing is drawn no UI element is ever under the pointer.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        // The first enabled event system in the scene.
        public static EventSystem current
        {
            get
            {
                foreach (Component c in Runtime.components)
                    if (c is EventSystem e && !c.destroyed && e.enabled && c.gameObject.activeInHierarchy) return e;
                return null;
            }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
    }

    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult { }
}
