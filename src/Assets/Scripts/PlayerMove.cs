/*
 * Moves the Player transform along a waypoint list using a Steer helper, and keeps the camera
 * centred on it every frame. SetPath walks the list from its last element down to index 0, so
 * index 0 is the final target; each waypoint restarts steering from the current position.
 * PlayerMoving fires on each frame of movement, and PlayerMoved fires once when the final point is
 * reached, where the player snaps onto it. Both pass this component's own transform, not Player. A
 * waypoint value of -1 means idle.
 */
using UnityEngine;
using System.Collections.Generic;

public delegate void PlayerMoving(Transform player);
public delegate void PlayerMoved(Transform player);

public class PlayerMove : MonoBehaviour {

    public Transform Player;
    public Camera Camera;
    public PlayerMoved PlayerMoved;
    public PlayerMoving PlayerMoving;

    public float MaxSpeed = 1.6f;
    public float MaxSteeringForce = 14f;
    public float Mass = 0.075f;
    public float WaypointArrivalThreshold = 0.025f;
    public float WaypointArrivalDistance;

    public float TargetArrivalThreshold = 0.01f;
    public float TargetArrivalDistance = 1.0f;

    private List<Vector2> path;
    private int waypoint = -1;
    private Vector2 waypointPosition;

    private Steer steer = new Steer();

    void Start () {
        // Values are copied once here, so later changes to these fields do not reach the Steer.
        steer.MaxSpeed = MaxSpeed;
        steer.MaxSteeringForce = MaxSteeringForce;
        steer.Mass = Mass;
    }

    private void OnPlayerMoving() {
        if (PlayerMoving != null)
            PlayerMoving(transform);
    }

    private void OnPlayerMoved() {
        if (PlayerMoved != null)
            PlayerMoved(transform);
    }

    public void SetPath(List<Vector2> path) {
        this.path = path;

        if (path.Count > 0) {
            // Set one past the end because NextWaypoint decrements first; a 3-point path starts at
            // index 2.
            waypoint = path.Count;
            NextWaypoint();

        } else { 
            waypoint = -1;
        }
    }

    private void NextWaypoint() {

        waypoint--;

        if (waypoint >=0 ) {
            waypointPosition = path[waypoint];
            // Only the final point, index 0, uses the target thresholds. Intermediate points use
            // the waypoint ones, and WaypointArrivalDistance is 0 unless set.
            steer.ArrivalThreshold = waypoint == 0 ? TargetArrivalThreshold : WaypointArrivalThreshold;
            steer.ArrivalDistance = waypoint == 0 ? TargetArrivalDistance : WaypointArrivalDistance;
            steer.Start(Player.position, waypointPosition);
        } else {
            Debug.Log("Path complete");
        }
    }

    public void Stop() {
        // Only halts updates; PlayerMoved is not raised and the steering state is left as it was.
        waypoint = -1;
    }

    private void UpdateCameraPosition(Vector2 position) {
        Camera.transform.position = new Vector3(position.x, position.y, Camera.transform.position.z);
    }

    private void UpdatePlayer() {

        if (waypoint >= 0) {

            steer.Update(Time.deltaTime);

            if (steer.Arrived) {

                // Only the final point snaps exactly into place and ends the path; other arrivals
                // go straight to the next waypoint.
                if (waypoint <= 0) {
                    Player.position = waypointPosition;
                    Stop();
                    OnPlayerMoved();
                } else { 
                    NextWaypoint();
                }
            } else {

                Player.position = steer.Position;
                OnPlayerMoving();
            }
        }
    }

    void Update () {
        UpdatePlayer();
        UpdateCameraPosition(Player.position);
	}
}
