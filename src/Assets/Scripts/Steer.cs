/*
 * Moves a point toward a target: each Update computes a desired velocity toward the target, limits
 * the velocity change by MaxSteeringForce and Mass, then integrates velocity and position over the
 * frame time. Start sets the target and clears Arrived; while Arrived is true, Update does
 * nothing.
 */
using UnityEngine;

public class Steer
{
    private Vector2 velocity;
    private Vector2 position;
    private Vector2 desiredPosition;
    private bool arrived = true;

    public float MaxSpeed = 1.6f;
    public float MaxSteeringForce = 14f;
    public float ArrivalDistance = 1f;
    public float ArrivalThreshold = 0.01f;
    public float ArrivalSpeedScale = 1f;
    public float Mass = 1f;

    public Vector2 Velocity
    {
        get { return velocity; }
    }

    public Vector2 Position
    {
        get { return position; }
    }

    public Vector2 DesiredPosition
    {
        get { return desiredPosition; }
    }

    public bool Arrived
    {
        get { return arrived; }
    }

    public float GetDistanceToDesiredPosition()
    {
        return Vector2.Distance(Position, DesiredPosition);
    }

    public Vector2 GetDirection()
    {
        return DesiredPosition - Position;
    }

    /// <summary>
    /// Point toward the target at most maxLength from the current position, never beyond the
    /// target.
    /// </summary>
    public Vector2 LineToTarget(float maxLength)
    {
        return Position + Vector2.ClampMagnitude(GetDirection(), Mathf.Min(maxLength, GetDistanceToDesiredPosition()));
    }

    public void Start(Vector2 position, Vector2 desiredPosition)
    {
        this.position = position;
        this.desiredPosition = desiredPosition;
        arrived = false;
    }

    /// <summary>
    /// One-dimensional use: both values sit on the x axis.
    /// </summary>
    public void Start(float position, float desiredPosition)
    {
        Start(new Vector2(position, 0), new Vector2(desiredPosition, 0));
    }

    public void Update(float deltaTime)
    {
        if (arrived)
            return;

        var positionToTarget = desiredPosition - position;
        var distanceToTarget = positionToTarget.magnitude;

        // Arrival is declared within ArrivalThreshold; the position snaps to the target only when
        // the threshold is below 0.01, so with the default 0.01 it is left as is.
        if (distanceToTarget < ArrivalThreshold)
        {
            if (ArrivalDistance > 0 && ArrivalThreshold < 0.01f)
                position = desiredPosition;
            arrived = true;
            return;
        }

        Vector2 desiredVelocity = positionToTarget.normalized * MaxSpeed;
        // Inside ArrivalDistance the desired speed scales with distance; with defaults, 0.5 units
        // out it is 1.6 * 0.5 = 0.8.
        if (distanceToTarget < ArrivalDistance)
        {
            desiredVelocity = Vector2.ClampMagnitude(desiredVelocity * (distanceToTarget / (ArrivalDistance * ArrivalSpeedScale)), MaxSpeed);
        }

        // The velocity change per second is capped at MaxSteeringForce, then divided by Mass.
        var steering = Vector2.ClampMagnitude(desiredVelocity - velocity, MaxSteeringForce) / Mass;

        velocity += steering * deltaTime;
        position += velocity * deltaTime;
    }
}
