using UnityEngine;

/// <summary>
/// On the exit prefab: its Unlockable sends Open once the lock is picked, which wins the level.
/// </summary>
public class Exit : MonoBehaviour
{
    void Open()
    {
        GameController.Get().EndLevel(true);
    }
}
