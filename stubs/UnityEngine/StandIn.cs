// Host-side entry of the Unity stand-in (not Unity API): the host steps frames, sets the mouse,
// lists the root objects, and forgets everything between tests.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class StandIn
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;
        internal static Vector3 mouse;
        internal static bool pressed;

        public static IReadOnlyList<GameObject> Roots => roots;

        /// <summary>The mouse at a screen point; a press lasts for the next frame.</summary>
        public static void SetMouse(Vector3 position, bool press)
        {
            mouse = position;
            pressed = press;
        }

        /// <summary>One frame of 0.02 s: Start where due, FixedUpdate, Update, then coroutines.</summary>
        public static void Step()
        {
            frame++;
            behaviours.RemoveAll(mb => mb.destroyed);
            var live = behaviours.ToArray();
            foreach (var mb in live)
            {
                if (!mb.started && mb.awoken && Running(mb)) { mb.started = true; mb.Call("Start"); }
            }
            foreach (var mb in live) if (mb.started && Running(mb)) mb.Call("FixedUpdate");
            foreach (var mb in live) if (mb.started && Running(mb)) mb.Call("Update");
            foreach (var coroutine in coroutines.ToArray())
            {
                if (!Running(coroutine.owner)) coroutines.Remove(coroutine);
                else if (frame > coroutine.lastFrame && Time.time >= coroutine.resumeAt && !coroutine.MoveNext()) coroutines.Remove(coroutine);
            }
            pressed = false;
        }

        static bool Running(MonoBehaviour mb) => mb && mb.gameObject.activeInHierarchy;

        /// <summary>Forgets every object and resets time and input.</summary>
        public static void Reset()
        {
            foreach (var root in roots.ToArray()) Object.Destroy(root);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            Camera.Forget();
            frame = 0;
            mouse = Vector3.zero;
            pressed = false;
        }
    }
}
