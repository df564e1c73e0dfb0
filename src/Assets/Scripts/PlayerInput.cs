/*
 * Turns each new left click into a world-space point and passes it to the MouseDown delegate,
 * unless Tools.InterfaceBlocks finds a UI-layer object under the pointer. Camera must be assigned
 * for the conversion.
 */
using UnityEngine;

public delegate void MouseDownDelegate(Vector2 mousePosition);

public class PlayerInput : MonoBehaviour {

    public Camera Camera;
    public MouseDownDelegate MouseDown;

    private void OnMouseDown(Vector2 mousePosition) {
        if (MouseDown != null) 
            MouseDown.Invoke(mousePosition);
    }

    private void HandleInput() {

        if (Input.GetMouseButtonDown(0)) {

            if (Tools.InterfaceBlocks(Input.mousePosition)) 
                return;

            var mousePosition = (Vector2)Camera.ScreenToWorldPoint(Input.mousePosition);

            OnMouseDown(mousePosition);

        }

    }

    void Update () {

        HandleInput();

	}
}
