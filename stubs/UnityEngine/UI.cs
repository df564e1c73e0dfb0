// Stand-in for the Unity engine's UI and event system, with only the members the game's scripts and the example call.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI {

    public class Text : Component {

        public string text;
    }

    public class Image : Component {

        public Color color;
    }
}

namespace UnityEngine.EventSystems {

    public class EventSystem : Component {

        public EventSystem() {
            current = this;
        }

        public static EventSystem current { get; private set; }

        public bool IsPointerOverGameObject() {
            var hits = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, hits);
            return hits.Count > 0;
        }

        // Hits every shown object whose RectTransform (centred on its position, in screen pixels) holds the pointer.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) {
            foreach (var gameObject in Engine.objects) {
                var rect = gameObject.transform as RectTransform;
                if (rect != null && gameObject.activeInHierarchy
                    && Math.Abs(eventData.position.x - rect.position.x) * 2 <= rect.sizeDelta.x
                    && Math.Abs(eventData.position.y - rect.position.y) * 2 <= rect.sizeDelta.y) {
                    raycastResults.Add(new RaycastResult { gameObject = gameObject });
                }
            }
        }
    }

    public class PointerEventData {

        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) {
        }
    }

    public struct RaycastResult {

        public GameObject gameObject;
    }
}
