/*
 * Lets the player pick up an item by looking at it from close range. While idle, the item waits
 * for the look ray to hit its own collider within PickupDistance. It then disables that collider
 * and flies toward a point half a unit below the view. On arrival it adds one of its ItemType to
 * the player's Inventory, plays the sound and destroys itself. IsMoving separates the two phases.
 */
using UnityEngine;

public class Collectable : MonoBehaviour {
    public enum EItemType { Oil, Potion, Coin, Note}
    public EItemType ItemType;

    public AudioClip PickupSound;

    public float PickupDistance = 1.5f;

    public LayerMask LayerMask;

    private Transform PlayerLook;

    private bool IsMoving;

	// Use this for initialization
	void Start () {
        PlayerLook = GameObject.FindWithTag(Tags.LookDirection).transform;
        IsMoving = false;
	}

    void Update()
    {
        if(!IsMoving)
        {
            Vector3 Direction = PlayerLook.position - transform.position;
            // Zeroing y makes the proximity test horizontal, so the player's eye height does not
            // count.
            Direction.y = 0.0f;
            
            // Do proximity-to-player check
            if( Direction.sqrMagnitude <= PickupDistance * PickupDistance)
            {
                // Check for raycast too
                RaycastHit hit;
                // The hit must be this item's own collider, so another object on LayerMask
                // standing in front blocks the pickup.
                if(Physics.Raycast(PlayerLook.position, PlayerLook.forward, out hit, PickupDistance, LayerMask) && hit.collider == collider)
                {
                    IsMoving = true;
                    // With the collider off, the flying item no longer blocks the look ray or
                    // other casts.
                    collider.enabled = false;
                }
            }
        }
        else
        {
            // Move toward player
            Vector3 TargetPos = PlayerLook.position - Vector3.up * 0.5f;
            Vector3 Dist = TargetPos - transform.position;

            // 0.01 squared is 0.1 units, close enough to count as collected.
            if( Dist.sqrMagnitude <= 0.01f )
            {
                // Collected!
                GameObject.FindWithTag(Tags.Player).GetComponentInChildren<Inventory>().AddItem(ItemType, 1);
                AudioSource.PlayClipAtPoint(PickupSound, transform.position);
                Destroy(gameObject);
            }
            else
            {
                // The speed grows as the gap shrinks. At 2 units away, scale is 1 and the step is
                // 2 units per second; at 0.5 away, scale is 4 and it moves 8 units per second.
                float scale = 1.0f / (Dist.magnitude / 2.0f);
                transform.position = transform.position + Dist.normalized * scale * Time.deltaTime * 2.0f;
            }
        }
    }
}
