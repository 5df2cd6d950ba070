// Stand-in for the EasyTouch plug-in (HedgehogTeam.EasyTouch): the host raises On_Drag for a typed drag.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 position;
        public Vector2 startPosition;
    }

    public static class EasyTouch
    {
        public delegate void DragHandler(Gesture gesture);
        public static event DragHandler On_Drag;

        /// <summary>The host's side: a finger dragged from start to end (screen pixels).</summary>
        public static void Drag(Vector2 start, Vector2 end)
        {
            On_Drag?.Invoke(new Gesture { startPosition = start, position = end });
        }
    }
}
