using UnityEngine;

/// <summary>
/// Moves a spawned enemy straight toward the player. SpawnManager links the player when it spawns
/// the enemy; each enemy prefab sets its own speed.
/// </summary>
public class EnemyMovement : MonoBehaviour
{
    public Transform player;
    public float speed; // Units per second

    // Update is called once per frame
    void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, player.position, speed * Time.deltaTime);
    }
}
