/*
 * Turns groups of scene objects on and off by how near the player is to each chunk's centre. Awake
 * finds the player, Start launches a coroutine that after every physics step checks each entry of
 * positions and calls Enable or Disable on the chunk at the same index, and the editor draws a
 * wire box at every position. positions and chunks are paired only by index, so chunks must hold
 * at least as many entries as positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChunkMaster : MonoBehaviour
{
    [HideInInspector]
    public List<GameObject> objects;
    [HideInInspector]
    public Vector2 listSize;

    [HideInInspector]
    public List<Vector2> positions;

    public List<Chunk> chunks;

    Transform player;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;

        foreach (var item in positions)
        {
            // The drawn box is 100 units square, while Fixed tests a 500-unit square around the
            // same point.
            Gizmos.DrawWireCube(item, new Vector3(100, 100));
        }
    }

    void Start()
    {
        StartCoroutine(Fixed());
    }

    IEnumerator Fixed()
    {
        while (true)
        {
            yield return new WaitForFixedUpdate();
            //For each position in list
            int i = 0;
            foreach (var item in positions)
            {
                //Check if player is close
                if (player.position.x < item.x + 250 && player.position.x > item.x - 250)
                {
                    if (player.position.y < item.y + 250 && player.position.y > item.y - 250)
                    {
                        chunks[i].Enable();
                    }
                    else
                    {
                        chunks[i].Disable();
                    }
                }
                else
                {
                    chunks[i].Disable();
                }
                i++;
            }
        }
    }

    void Awake()
    {
        // Awake runs before Start, so the transform is set before the coroutine first reads it.
        player = GameObject.Find("Player").transform;
    }

    [System.Serializable]
    public class Chunk
    {
        public List<GameObject> objects;
        public List<bool> OriginalActive;
        public List<SpriteRenderer> spriteRenderers;
        /// <summary>
        /// This starts true, so Enable does nothing until a Disable has run. The guard in each
        /// method makes the repeated calls from every physics step do nothing while the state is
        /// unchanged.
        /// </summary>
        public bool active = true;

        public void Enable()
        {
            if (active)
                return;
            active = true;
            Debug.Log("Enable");
            foreach (var item in spriteRenderers)
            {
                item.enabled = true;
            }

            foreach (var item in objects)
            {
                item.SetActive(true);
            }
        }

        public void Disable()
        {
            if (!active)
                return;
            active = false;
            foreach (var item in spriteRenderers)
            {
                item.enabled = false;
            }

            foreach (var item in objects)
            {
                item.SetActive(false);
            }
        }
    }
}
