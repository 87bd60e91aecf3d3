/*
 * Spawn marker for collectables. At start it asks the CollectableSpawnController on the game
 * controller for a prefab. If one comes back, it places an instance under the same parent with its
 * rotation. It then destroys itself whether or not anything spawned.
 */
using UnityEngine;

public class CollectableSpawn : MonoBehaviour {
    public float SpawnProbability = 0.8f;
    
	// Use this for initialization
	void Start () {
        // Find spawn controller
        CollectableSpawnController spawncontrol = GameObject.FindWithTag(Tags.GameController).GetComponent<CollectableSpawnController>();

        GameObject prefab = null;
        if(spawncontrol)
        {
            prefab = spawncontrol.GetCollectable();
        }
        if(prefab)
        {
            GameObject spawnedObj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            spawnedObj.transform.parent = this.transform.parent;
            // Lowers the item by half this marker's rendered height less 0.007. For a marker 0.2
            // tall, that is 0.093 units down, near the bottom of its bounds.
            spawnedObj.transform.position = transform.position - Vector3.up*( renderer.bounds.size.y/2.0f -0.007f);
            spawnedObj.transform.rotation = transform.rotation;
        }

        Destroy(gameObject);

	}
}
