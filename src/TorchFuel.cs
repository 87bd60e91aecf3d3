using UnityEngine;

/// <summary>
/// The player torch's fuel; oil from the inventory adds to it.
/// </summary>
public class TorchFuel : MonoBehaviour
{
    public float Fuel = 1.0f;

    public void AddFuel(float amount)
    {
        Fuel += amount;
    }
}
