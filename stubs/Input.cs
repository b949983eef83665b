// Stand-in for Unity's Input and KeyCode (fed by Host.Frame), used so the game builds and runs without the engine.
namespace UnityEngine
{
    public static class Input
    {
        internal static int buttonDown = -1;
        internal static KeyCode keyDown = KeyCode.None;

        // Set by the host; stays until the host moves the mouse again.
        public static Vector3 mousePosition { get; set; }

        // Set by the host; back to zero after each frame.
        public static Vector2 mouseScrollDelta { get; set; }

        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button == buttonDown;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key != KeyCode.None && key == keyDown;
        }

        internal static void ClearFrame()
        {
            buttonDown = -1;
            keyDown = KeyCode.None;
            mouseScrollDelta = Vector2.zero;
        }
    }

    // Unity's values.
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
    }
}
