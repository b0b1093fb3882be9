// Stand-in for the A* Pathfinding Project (AIPath, Seeker, Path, PathInterpolator): no graph; a
// path is the one segment from the agent to its target, and AIPath steers straight along it.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    /// <summary>A list of points; here always found, never an error.</summary>
    public class Path
    {
        public bool error;
        public string errorLog = "";
        public List<Vector3> vectorPath = new List<Vector3>();

        public Path(Vector3 start, Vector3 end)
        {
            vectorPath.Add(start);
            vectorPath.Add(end);
        }

        public void Claim(object o) { }
        public void Release(object o) { }

        public float GetTotalLength()
        {
            float length = 0f;
            for (int i = 1; i < vectorPath.Count; i++) length += Vector3.Distance(vectorPath[i - 1], vectorPath[i]);
            return length;
        }
    }

    /// <summary>Finds the straight path at once and hands it to the callback.</summary>
    public class Seeker : MonoBehaviour
    {
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            var path = new Path(start, end);
            callback?.Invoke(path);
            return path;
        }
    }

    /// <summary>Walks a path; its cursor at the start reports the whole length as remaining.</summary>
    public class PathInterpolator
    {
        private List<Vector3> _path;

        public struct Cursor
        {
            public bool valid;
            public float remainingDistance;
        }

        public void SetPath(List<Vector3> path) => _path = path;

        public Cursor start
        {
            get
            {
                var cursor = new Cursor { valid = _path is { Count: > 1 } };
                for (int i = 1; cursor.valid && i < _path.Count; i++) cursor.remainingDistance += Vector3.Distance(_path[i - 1], _path[i]);
                return cursor;
            }
        }
    }

    /// <summary>
    /// Moves towards target at maxSpeed, straight: by itself each physics step while enabled, or
    /// when the owner calls MovementUpdate and FinalizeMovement; canMove false holds it in place.
    /// </summary>
    public class AIPath : MonoBehaviour
    {
        public bool canMove = true;
        public float maxSpeed = 1f;
        public float maxAcceleration = -2.5f;
        public Vector3 gravity;
        public LayerMask groundMask = -1;
        public Transform target;
        public Path path;
        public PathInterpolator.Cursor interpolator;

        private readonly PathInterpolator _interpolator = new PathInterpolator();

        /// <summary>The point the agent steers to: the end of the path.</summary>
        public Vector3 steeringTarget => interpolator.valid ? path.vectorPath[^1] : transform.position;

        /// <summary>Repaths to the target and gives the position one step of maxSpeed along the path, in XY.</summary>
        public void MovementUpdate(float deltaTime, out Vector3 nextPosition, out Quaternion nextRotation)
        {
            nextPosition = transform.position;
            nextRotation = transform.rotation;
            if (!target)
            {
                interpolator = default;
                return;
            }
            path = new Path(transform.position, target.position);
            _interpolator.SetPath(path.vectorPath);
            interpolator = _interpolator.start;
            // Steers in the XY plane and keeps z, as A*'s 2D movement plane does.
            if (canMove) nextPosition = (Vector3)Vector2.MoveTowards(nextPosition, steeringTarget, maxSpeed * deltaTime) + Vector3.forward * nextPosition.z;
        }

        /// <summary>An enabled agent that can move steers itself each physics step.</summary>
        private void FixedUpdate()
        {
            if (!canMove) return;
            MovementUpdate(Time.deltaTime, out var nextPosition, out var nextRotation);
            FinalizeMovement(nextPosition, nextRotation);
        }

        /// <summary>Moves the body (or the transform) to the position; an unchanged one leaves the body to gravity.</summary>
        public void FinalizeMovement(Vector3 nextPosition, Quaternion nextRotation)
        {
            if (nextPosition == transform.position) return;
            var body = GetComponent<Rigidbody2D>();
            if (body) body.MovePosition(nextPosition);
            else transform.position = nextPosition;
        }
    }
}

// Namespaces the game imports and uses nothing from; a namespace exists for other assemblies
// only through a type in it.
namespace Pathfinding.RVO { internal static class Namespace { } }
namespace Pathfinding.Util { internal static class Namespace { } }
