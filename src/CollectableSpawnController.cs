/*
 * Chooses which collectable prefab each spawn point gets. First, the chance SpawnProbability
 * decides whether anything spawns at all. A second roll then picks treasure, oil or note by
 * cumulative thresholds. A random prefab is taken from that category's array, and the category's
 * Total counter is bumped.
 */
using UnityEngine;

public class CollectableSpawnController : MonoBehaviour {

    public GameObject[] TreasuryPrefabs;
    public GameObject[] OilPrefabs;
    public GameObject[] NotesPrefabs;
    
    public int TotalTreasury;
    public int TotalOil;
    public int TotalNotes;

    public float SpawnProbability = 0.8f;
    public float ProbTreasury = 0.5f;
    public float ProbOil = 0.4f;
    public float ProbNote = 0.1f;
    
    public GameObject GetCollectable()
    {
        GameObject result = null;
        if(Random.value < SpawnProbability)
        {
            GameObject[] list = null;
            float spawnprob = Random.value;
            // The thresholds stack. With the defaults, a roll up to 0.5 gives treasure and up to
            // 0.9 gives oil. Notes take whatever lies above ProbTreasury plus ProbOil.
            if (spawnprob <= ProbTreasury)
            {
                list = TreasuryPrefabs;
                TotalTreasury++;
            }
            else if (spawnprob <= ProbTreasury + ProbOil)
            {
                list = OilPrefabs;
                TotalOil++;
            }
            else
            {
                list = NotesPrefabs;
                TotalNotes++;
            }

            // The integer upper bound is exclusive, so any index of the array can come out.
            result = list[Random.Range(0, list.Length)];
        }

        return result;
    }
}
