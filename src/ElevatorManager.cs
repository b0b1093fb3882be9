using System.Linq;
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// This class is used to control an elevator.
    /// </summary>
    public class ElevatorManager : MonoBehaviour
    {
        [SerializeField] private Elevator elevator;
        /// <summary>
        /// Index into stops. OnValidate sets it to the stop nearest the elevator.
        /// </summary>
        [SerializeField, Space(10f)] private int currentStop;

        [SerializeField] private Transform[] stops;

        public int StopCount => stops.Length;
        /// <summary>
        /// 1 while moving up, -1 while moving down, 0 once a stop is reached.
        /// </summary>
        public int Direction { get; private set; }


        private void Start()
        {
            elevator.stopReached += OnStopReached;
        }

        /// <summary>
        /// Editor-only: sorts the stops, then picks the stop nearest the elevator.
        /// </summary>
        private void OnValidate()
        {
            if (!elevator) return;

            SortStops();
            float closestDistance = float.PositiveInfinity;
            for (int i = 0; i < stops.Length; i++)
            {
                float distance = Vector2.Distance(elevator.transform.position, stops[i].position);
                if (distance >= closestDistance) continue;
                closestDistance = distance;
                currentStop = i;
            }
        }

        /// <summary>
        /// Sorts the stops from lowest to highest
        /// </summary>
        private void SortStops()
        {
            // Sorted by height, so index + 1 is always the next stop above.
            stops = stops.OrderBy(stop => stop.transform.position.y).ToArray();
        }

        /// <summary>
        /// Will be called when the elevator reaches a stop.
        /// </summary>
        private void OnStopReached()
        {
            Direction = 0;
        }

        private void SnapToCurrentStop() => elevator.transform.position = stops[currentStop].position;

        /// <summary>
        /// Initiate upwards movement
        /// </summary>
        public void GoUp()
        {
            // Requests are ignored unless the elevator is idle.
            if (elevator.CurrentState != Elevator.State.Idle) return;
            if (currentStop + 1 >= stops.Length) return;

            elevator.Move(stops[currentStop + 1]);
            // currentStop changes as soon as movement starts, not when the stop is reached.
            currentStop++;
            Direction = 1;
        }

        /// <summary>
        /// Initiate downwards movement
        /// </summary>
        public void GoDown()
        {
            if (elevator.CurrentState != Elevator.State.Idle) return;
            if (currentStop - 1 < 0) return;

            elevator.Move(stops[currentStop - 1]);
            currentStop--;
            Direction = -1;
        }

        /// <summary>
        /// Initiate movement to a specific stop
        /// </summary>
        /// <param name="stopIndex">Index of the stop to move to</param>
        public void GoToStop(int stopIndex = 0)
        {
            if (elevator.CurrentState != Elevator.State.Idle) return;
            if (stopIndex < 0 || stopIndex >= stops.Length)
            {
                Debug.LogError("Not a valid stop");
                return;
            }

            elevator.Move(stops[stopIndex]);
            Direction = stopIndex > currentStop ? 1 : -1;
            currentStop = stopIndex;
        }
    }
}
