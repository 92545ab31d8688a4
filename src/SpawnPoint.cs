/*
 * When Player enters, this stores index as SceneMaster.spawnAt and clears lastInDoor, which Door
 * sets.
 */
using UnityEngine;

[System.Serializable]
public class SpawnPoint : MonoBehaviour
{
    public int index;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.name == "Player")
        {
            SceneMaster.spawnAt = index;
            SceneMaster.lastInDoor = false;
        }
    }
}
