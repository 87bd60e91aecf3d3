using UnityEngine;

public class MinimapHider : MonoBehaviour
{
    public float HideFactor = 1.0f; // Amount to hide the minimap on raycast touch
}
