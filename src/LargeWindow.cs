using UnityEngine;

/// <summary>
/// Marks a window that the close button closes.
/// </summary>
public class LargeWindow : MonoBehaviour {
}
