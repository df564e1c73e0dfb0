/*
 * Shared static helpers for loading a text resource as a list of lines, destroying every child of
 * a transform, and testing whether the pointer is over a UI-layer object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.IO;
using UnityEngine.UI;

public static class Tools {

    /// <summary>
    /// The pointer event and hit list are reused across calls rather than allocated on every click.
    /// </summary>
    private static PointerEventData pointer;
    private static List<RaycastResult> hits = new List<RaycastResult>();

    public static List<string> LoadStringList(string assetName) {

        var list = new List<string>();
        // The resource must exist as a TextAsset; otherwise the cast yields null and reading text
        // throws.
        var text = Resources.Load(assetName) as TextAsset;
        using (StringReader reader = new StringReader(text.text)) {

            string line;

            while ((line = reader.ReadLine()) != null) {
                list.Add(line);
            }
        }

        return list;
    }

    public static void DestroyChildren(Transform parent) {
        foreach(Transform child in parent) {
            // Destruction is deferred to the end of the frame, so the children are still present
            // during the current frame.
            Object.Destroy(child.gameObject);
        }
    }

    public static bool InterfaceBlocks(Vector2 position) {
        // The cheap check runs first; the full raycast uses Input.mousePosition and returns true
        // only for a hit on the layer named "UI".
        if (EventSystem.current.IsPointerOverGameObject()) {

            if (pointer == null) {
                pointer = new PointerEventData(EventSystem.current);
            }

            pointer.position = Input.mousePosition;

            hits.Clear();
            EventSystem.current.RaycastAll(pointer, hits);

            for (int i=0; i <hits.Count; i++) {
                if (hits[i].gameObject.layer == LayerMask.NameToLayer("UI")) {
                    return true;
                }
            }
        }

        return false;
    }
}
