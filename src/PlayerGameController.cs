using UnityEngine;

/// <summary>
/// The player's health. Monster attacks take from it; when none is left the level ends as lost,
/// once.
/// </summary>
public class PlayerGameController : MonoBehaviour
{
    public float Health = 1.0f;

    private bool Dead;

    public void ApplyAttack(float damage)
    {
        Health -= damage;
        if (Health <= 0.0f && !Dead)
        {
            Dead = true;
            GameController.Get().EndLevel(false);
        }
    }
}
