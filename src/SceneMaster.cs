/*
 * Gathers the SpawnPoint and Door components under LevelTriggers on Awake and moves the player to
 * the door or spawn point picked by static fields, which keep their values across scene loads.
 */
using UnityEngine;

public class SceneMaster : MonoBehaviour
{
     public static bool lastInDoor;
     public Door[] doors;
     public static int doorPoint;

     public SpawnPoint[] spawnPoints;

     public static int spawnAt;

     public void Enter()
     {
          Player.player.tr.position = doors[doorPoint].transform.position;
     }

     private void Awake()
     {

          spawnPoints = GameObject.Find("LevelTriggers").GetComponentsInChildren<SpawnPoint>();

          int at = 0;
          foreach (var point in spawnPoints)
          {
               // The index equals the point's place in the hierarchy order, which is the order
               // spawnAt indexes into.
               point.index = at;
               at++;
          }

          doors = GameObject.Find("LevelTriggers").GetComponentsInChildren<Door>();
     }

     public void Spawn()
     {
          // With neither kind present, the player is not moved. With only one kind present,
          // lastInDoor is forced to that kind.
          if (spawnPoints.Length != 0 || doors.Length != 0)
          {
               if (spawnPoints.Length == 0)
               {
                    lastInDoor = true;
               }
               else if (doors.Length == 0)
               {
                    lastInDoor = false;
               }

               if (lastInDoor)
               {
                    Player.player.tr.position = doors[doorPoint].transform.position;

                    return;
               }

               Player.player.tr.position = spawnPoints[spawnAt].transform.position;
          }


     }
}
