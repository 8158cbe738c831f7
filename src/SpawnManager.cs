using UnityEngine;
using TMPro;

/// <summary>
/// Runs four enemy spawners, each on its own InvokeRepeating schedule, and advances the round
/// number.
/// </summary>
public class SpawnManager : MonoBehaviour
{
    private float startDelay = 2f;
    public float spawnInterval = 6f; // Time between spawns
    public float spawnInterval2 = 15f;
    public float spawnInterval3 = 8f;
    public float spawnInterval4 = 25f;

    public GameObject[] enemy;
    public Transform player;

    public float timer1;
    public float timer2;
    public float timer3;
    public float timer4;
    public float timer5;

    public int counter;
    public int counter2;
    public int counter3;

    public TextMeshProUGUI roundText;

    void Start()
    {
        counter = 1;
        counter2 = 1;
        counter3 = 1;

        // All four start here, but the Update checks cancel the side and Enemy1 spawners on the
        // first frame until their rounds arrive.
        InvokeRepeating("SpawnFastEnemy", startDelay, spawnInterval); // Spawn enemies at fixed intervals
        InvokeRepeating("SpawnFastEnemyLeft", startDelay, spawnInterval2);
        InvokeRepeating("SpawnFastEnemyRight", startDelay, spawnInterval4);
        InvokeRepeating("SpawnEnemy1", startDelay, spawnInterval3);
    }

    void Update()
    {
        timer1 += Time.deltaTime;
        EnemySpawns();

        roundText.text = "Round: " + counter.ToString();
    }

    void EnemySpawns()
    {
        //Middle spawn - Round 1
        if (timer1 > 60)
        {
            CancelInvoke("SpawnFastEnemy");

            timer2 += Time.deltaTime;
            if(timer2 > 15)
            {
                timer1 = 0;
                timer2 = 0;

                counter++;
                counter2++;
                counter3++;
                // Each round shortens the middle interval by 0.5 seconds, from 6, to a floor of 3.
                spawnInterval = Mathf.Max(spawnInterval - 0.5f, 3f);
                InvokeRepeating("SpawnFastEnemy", startDelay, spawnInterval);
            }
        }

        if(counter >= 6)
        {
            timer3 += Time.deltaTime;

            // The restart happens once, on the first frame of each cycle, when the timer holds
            // only that frame's time.
            if(timer3 <= Time.deltaTime)
            {
                InvokeRepeating("SpawnFastEnemyLeft", startDelay, spawnInterval2); //Left spawn - Round 6
            } else if(timer3 > 60)
            {
                // Each side spawner follows the same 60-second active, 15-second idle cycle as the
                // rounds, but runs on its own timer.
                CancelInvoke("SpawnFastEnemyLeft"); //Stop spawning
            }

            if(timer3 > 75)
            {
                timer3 = 0;
                // The new interval takes effect at the next restart. Decreases of 0.5 seconds are
                // floored at 3 seconds.
                spawnInterval2 -= 0.5f;
            }
        }

        if(counter2 >= 11)
        {
            timer4 += Time.deltaTime;

            if (timer4 <= Time.deltaTime)
            {
                InvokeRepeating("SpawnFastEnemyRight", startDelay, spawnInterval4); // Right spawn - Round 11
            }
            else if (timer4 > 60)
            {
                CancelInvoke("SpawnFastEnemyRight"); // Stop spawning
            }

            if (timer4 > 75)
            {
                timer4 = 0;
                spawnInterval4 -= 0.5f;
            }
        }

        if(counter3 >= 16)
        {
            timer5 += Time.deltaTime;
            if(timer5 <= Time.deltaTime)
            {
                // Unlike the other spawners, the Enemy1 interval stays fixed at 8 seconds.
                InvokeRepeating("SpawnEnemy1", startDelay, spawnInterval3); // Normal spawn - Round 16
            } else if (timer5 > 60f)
            {
                CancelInvoke("SpawnEnemy1");
            }


            if(timer5 > 75)
            {
                timer5 = 0;
            }
        }

        // These keep spawners inactive before their start round and must stay after the start
        // checks above.
        if (counter < 6)
        {
            CancelInvoke("SpawnFastEnemyLeft");
        }

        if (counter2 < 11)
        {
            CancelInvoke("SpawnFastEnemyRight");
        }

        if(counter3 < 16)
        {
            CancelInvoke("SpawnEnemy1");
        }


        if(spawnInterval2 < 3)
        {
            spawnInterval2 = 3f;
        }

        if (spawnInterval4 < 3)
        {
            spawnInterval4 = 3f;
        }

        if (spawnInterval < 3)
        {
            spawnInterval = 3f;
        }
    }

    // Spawn in the frist enemy type
    void SpawnFastEnemy()
    {
        float spawnPosX = 26;    
        float spawnPosY = 1; 
        float spawnPosZ = 9;
        // The spawn x position is random between -26 and 26 on a fixed z line of 9.
        float randomSpawnPosX = Random.Range(-spawnPosX, spawnPosX);

        Vector3 spawnPos = new Vector3(randomSpawnPosX, spawnPosY, spawnPosZ); // Random position for spawning for the first enemy
        // This depends on the enemy array having enemy index 0 and, for the Enemy1 spawner, index
        // 1.
        EnemyMovement control = Instantiate(enemy[0], spawnPos, enemy[0].transform.rotation).GetComponent<EnemyMovement>(); // spawn the enemy and access its enemy movement script

        if(control != null)
        {
            control.player = player; // Link player position to enemy movement script
        }
    }

    // Spawn in the frist enemy type on the left side of the screen
    void SpawnFastEnemyLeft()
    {
        float spawnPosX = -37;
        float spawnPosY = 1;
        float spawnPosZ = 22;
        float spawnPosZ2 = -47;
        // Random.Range accepts bounds in either order, so this gives z between -47 and 22.
        float randomSpawnPosZ = Random.Range(spawnPosZ, spawnPosZ2); //Random position between z of 22 and -47 for the first enemy

        Vector3 spawnPos = new Vector3(spawnPosX, spawnPosY, randomSpawnPosZ); //Set X and Y position. Z position is random
        EnemyMovement control = Instantiate(enemy[0], spawnPos, enemy[0].transform.rotation).GetComponent<EnemyMovement>(); // spawn the enemy and access its enemy movement script

        if(control != null)
        {
            control.player = player; // Link player position to enemy movement script
        }
    }

    // Spawn in the frist enemy type on the right side of the screen
    void SpawnFastEnemyRight()
    {
        float spawnPosX = 34;
        float spawnPosY = 1;
        float spawnPosZ = 22;
        float spawnPosZ2 = -47;
        float randomSpawnPosZ = Random.Range(spawnPosZ, spawnPosZ2); //Random position between z of 22 and -47 for the first enemy

        Vector3 spawnPos = new Vector3(spawnPosX, spawnPosY, randomSpawnPosZ); //Set X and Y position. Z position is random
        EnemyMovement control = Instantiate(enemy[0], spawnPos, enemy[0].transform.rotation).GetComponent<EnemyMovement>(); // spawn the enemy and access its enemy movement script

        if (control != null)
        {
            control.player = player; // Link player position to enemy movement script
        }
    }

    // Spawn in the second enemy type
    void SpawnEnemy1()
    {
        float spawnPosX = 26; 
        float spawnPosY = 1;
        float spawnPosZ = 9;
        float randomSpawnPosX = Random.Range(-spawnPosX, spawnPosX);

        Vector3 spawnPos = new Vector3(randomSpawnPosX, spawnPosY, spawnPosZ); // Random position for spawning for the second enemy
        EnemyMovement control = Instantiate(enemy[1], spawnPos, enemy[1].transform.rotation).GetComponent<EnemyMovement>(); // spawn the enemy and access its enemy movement script
        
        if (control != null)
        {
            control.player = player; // Link player position to enemy movement script
        }
    }
}
