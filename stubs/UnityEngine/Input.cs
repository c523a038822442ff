// Stand-in for the Unity engine: keyboard and mouse input set by the host, Screen, Camera and a ground-plane Physics.Raycast.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();
        static Vector3 mouse, previousMouse;
        static float scroll;

        // Host only: the state the coming frames see; the state of the previous frame is kept for GetKeyDown and "Mouse X".
        public static void SetState(IEnumerable<KeyCode> heldKeys, Vector3 mousePosition, float scrollValue)
        {
            held = new HashSet<KeyCode>(heldKeys ?? Array.Empty<KeyCode>());
            mouse = mousePosition;
            scroll = scrollValue;
        }

        internal static void EndFrame() { previous = new HashSet<KeyCode>(held); previousMouse = mouse; }
        internal static void Reset() { held = new HashSet<KeyCode>(); previous = new HashSet<KeyCode>(); mouse = previousMouse = Vector3.zero; scroll = 0f; }

        public static Vector3 mousePosition => mouse;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !previous.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                // Keys give -1, 0 or 1 at once here, unlike Unity's default keyboard axes, which
                // GetAxis eases toward those values over several frames.
                case "Horizontal": return Axis(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return Axis(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
                case "Mouse ScrollWheel": return scroll;
                case "Mouse X": return mouse.x - previousMouse.x;
                default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        static float Axis(KeyCode plus, KeyCode plusAlt, KeyCode minus, KeyCode minusAlt) =>
            (GetKey(plus) || GetKey(plusAlt) ? 1f : 0f) - (GetKey(minus) || GetKey(minusAlt) ? 1f : 0f);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, unlike Unity, which reports the size of the actual
        /// window or screen.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }

        // The first enabled camera on an active scene object.
        public static Camera main
        {
            get
            {
                // Unlike Unity, where only a camera tagged MainCamera qualifies, any enabled
                // camera on an active object does here.
                foreach (var c in PlayerLoop.Cameras)
                    if (!c.destroyed && c.enabled && c.gameObject.activeInHierarchy && !c.gameObject.IsPrefab) return c;
                return null;
            }
        }

        // Perspective projection from the camera's transform looking along its local +z; the ray starts on the near plane.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = Screen.width / (float)Screen.height;
            var local = new Vector3((pos.x / Screen.width * 2f - 1f) * tanHalf * aspect, (pos.y / Screen.height * 2f - 1f) * tanHalf, 1f);
            var rot = transform.rotation;
            return new Ray(transform.position + rot * (local * nearClipPlane), rot * local);
        }
    }

    public static class Physics
    {
        // No colliders are simulated: only the ground plane y = 0 is hit, from above.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            var o = ray.origin; var d = ray.direction;
            if (d.y >= 0f || o.y < 0f) return false;
            float t = -o.y / d.y;
            if (t > maxDistance) return false;
            hitInfo.point = o + d * t;
            return true;
        }
    }
}
