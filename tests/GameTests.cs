/*
 * Drives the example scene through whole game situations and checks what the scripts leave behind:
 * positions, velocities, texts, sliders and which objects remain in Host.objects. xUnit makes a
 * new instance for each test, so the field initializer gives each test a fresh GameScene, which
 * clears the static Host scene first. Because that scene is static, the tests share one class so
 * they run one at a time. Most tests advance time with scene.Run at 60 frames a second; the jump
 * and spawn tests call Host.Step to try other frame rates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job, each through the scene that example/ builds; one class, so they run in turn
public class GameTests
{
    private readonly GameScene scene = new GameScene();
    private readonly HashSet<GameObject> seen = new HashSet<GameObject>();

    private Vector3 Position => scene.player.transform.position;

    private float Walked(float seconds, params KeyCode[] keys)
    {
        float z = Position.z;
        scene.Run(seconds, keys);
        return Position.z - z;
    }

    [Fact]
    public void WalkStopsAtTheBounds()
    {
        scene.Run(1, KeyCode.D);
        // About 3.5 units in a second of D; on the way the player passes over Money at x = 2, a
        // trigger, which Host never pushes against.
        Assert.InRange(Position.x, 3.45f, 3.55f);
        scene.player.transform.position = new Vector3(-20, 1, -48.5f);
        scene.Run(1, KeyCode.A, KeyCode.S);
        // A and S together from here are expected to stop exactly at x = -21 and z = -49.5, one
        // unit on each axis, though a free second covers about 3.5.
        Assert.Equal((-21f, -49.5f), (Position.x, Position.z));
        scene.player.transform.position = new Vector3(0, 1, -5);
        scene.Run(1, KeyCode.W);
        // From z = -5, a second of W is expected to end exactly at -3.8, only 1.2 ahead.
        Assert.Equal(-3.8f, Position.z);
    }

    [Fact]
    public void SprintNeedsShiftPressedWhileWalkingForward()
    {
        scene.player.transform.position = new Vector3(0, 1, -45);
        scene.Run(0.5f, KeyCode.W);
        // The 0.5 s before starts the walk, so Shift goes down while W is already held; that
        // second is expected to cover about 8 units, against about 3.5 without Shift.
        Assert.InRange(Walked(1, KeyCode.W, KeyCode.LeftShift), 7.9f, 8.0f);
        Assert.InRange(Walked(1, KeyCode.W), 3.5f, 3.6f);
        // Shift goes down here with W up and stays held into the walk, so Input reports no new
        // key-down of Shift while walking forward.
        scene.Run(0.1f, KeyCode.LeftShift);
        Assert.InRange(Walked(1, KeyCode.W, KeyCode.LeftShift), 3.45f, 3.55f);
    }

    [Fact]
    public void JumpLiftsOnceAndLands()
    {
        Animator animator = scene.player.GetComponent<Animator>();
        scene.Run(0.2f);
        Assert.True(animator.GetBool("OnGround"));
        scene.Run(0.3f, KeyCode.Space);
        Assert.True(Position.y > 1.5f);
        Assert.False(animator.GetBool("OnGround"));
        // Space held in the air adds nothing: 5 up less 0.28 s of gravity
        Assert.InRange(scene.player.GetComponent<Rigidbody>().velocity.y, 2f, 2.5f);
        scene.Run(1.5f);
        Assert.Equal(1f, Position.y, 3);
        Assert.True(animator.GetBool("OnGround"));
        // At 1000 frames a second the ground contact outlasts the first frame: still one impulse
        Input.Hold(KeyCode.Space);
        for (int frame = 0; frame < 100; frame++)
        {
            Host.Step(0.001f);
        }
        // One impulse of 5 less 0.1 s of gravity gives 5 − 9.81 × 0.1 ≈ 4.02; a second impulse
        // would push it near 9.
        Assert.InRange(scene.player.GetComponent<Rigidbody>().velocity.y, 4f, 4.1f);
    }

    [Fact]
    public void EnemiesDrainHealthUntilDeath()
    {
        PlayerController player = scene.controller;
        // Prefab 0 moves at 3 and prefab 1 at 2; the first is expected to drain about 1 health a
        // second, the second about 1.5.
        GameObject enemy = Touching(0);
        float health = player.health;
        scene.Run(1);
        Assert.InRange(health - player.health, 0.95f, 1.02f);
        Assert.Equal(player.health, player.healthSlider.value);
        // Host leaves inactive objects out of its physics, so from here only the second enemy
        // touches the player.
        enemy.SetActive(false);
        Touching(1);
        health = player.health;
        scene.Run(1);
        Assert.InRange(health - player.health, 1.45f, 1.52f);
        scene.Run(2);
        Assert.True(player.menuEnable.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal(player.cameraSpawn.position, Host.objects.Single(go => go.name == "Camera(Clone)").transform.position);
        Assert.DoesNotContain(scene.player, Host.objects);
    }

    // An enemy from the spawner's prefabs, just touching the player's front
    private GameObject Touching(int index)
    {
        // The centres are one unit apart and both boxes are 1 deep on z, so Host's overlap on z is
        // (1 + 1) / 2 − 1 = 0, above its −0.01 limit: they touch from the first frame.
        GameObject enemy = UnityEngine.Object.Instantiate(scene.spawner.enemy[index], Position + Vector3.forward, Quaternion.identity);
        // Without this, EnemyMovement.Update would throw on the null player, and Host passes the
        // exception on unwrapped.
        enemy.GetComponent<EnemyMovement>().player = scene.player.transform;
        return enemy;
    }

    [Fact]
    public void PickupsRaiseTheMoney()
    {
        // At about 3.5 a second the player reaches x ≈ 1.75 by 0.5 s, past the 0.99 where it
        // touches Money at x = 2; by the end of the next half second it passes 2.99 and touches
        // Money1 at x = 4.
        scene.Run(0.5f, KeyCode.D);
        Assert.Equal("Money: 10", scene.controller.moneyText.text);
        scene.Run(0.5f, KeyCode.D);
        Assert.Equal("Money: 30", scene.controller.moneyText.text);
        Assert.DoesNotContain(Host.objects, go => go.tag.StartsWith("Money"));
    }

    [Fact]
    public void HoldingMouseFiresTenRoundsASecond()
    {
        PlayerShoot shoot = scene.shoot;
        scene.Run(1, KeyCode.Mouse0);
        scene.Run(0.5f);
        GameObject[] bullets = Host.objects.Where(go => go.activeSelf && go.CompareTag("Bullet")).ToArray();
        Assert.Equal(10, bullets.Length);
        // bulletSpawn has no rotation, so its forward is (0, 0, 1) and each bullet is expected to
        // move at (0, 0, 30).
        Assert.All(bullets, bullet => Assert.Equal(shoot.bulletSpawn.forward * shoot.bulletSpeed, bullet.GetComponent<Rigidbody>().velocity));
        Assert.Equal("Ammo: 20/300", shoot.ammoText.text);

        GameObject plain = new GameObject("Plain");
        plain.SetActive(false);
        shoot.bulletPrefab = plain;
        // The stub's Debug.LogWarning writes to Console.Error, so swapping the writer captures the
        // warning about the missing Rigidbody; the round still counts, taking the magazine to 19.
        StringWriter errors = new StringWriter();
        TextWriter before = Console.Error;
        Console.SetError(errors);
        scene.Run(0.05f, KeyCode.Mouse0);
        Console.SetError(before);
        Assert.Contains("Rigidbody", errors.ToString());
        Assert.Equal("Ammo: 19/300", shoot.ammoText.text);
    }

    [Fact]
    public void ReloadsRefillTheMagazineFromTheReserve()
    {
        PlayerShoot shoot = scene.shoot;
        shoot.ammo = 0;
        // An empty magazine is expected to start a reload within this second and to finish between
        // 2.45 and 2.55 s in.
        scene.Run(1);
        Assert.True(shoot.reloadSliderToggle.activeSelf && shoot.reloadText.activeSelf);
        scene.Run(1.45f);
        Assert.Equal("Ammo: 0/300", shoot.ammoText.text);
        scene.Run(0.1f);
        Assert.Equal("Ammo: 30/270", shoot.ammoText.text);
        Assert.False(shoot.reloadSliderToggle.activeSelf || shoot.reloadText.activeSelf);

        // No firing while a reload runs
        shoot.ammo = 12;
        scene.Run(0.1f, KeyCode.R);
        scene.Run(0.5f, KeyCode.Mouse0);
        Assert.DoesNotContain(Host.objects, go => go.CompareTag("Bullet") && go.activeSelf);
        // Filling 12 up to 30 takes 18 from the 270 reserve, leaving 252.
        scene.Run(2.1f);
        Assert.Equal("Ammo: 30/252", shoot.ammoText.text);
        // Nothing to fill with a full magazine, or once the reserve has run out
        Assert.Equal("Ammo: 30/252", Reload());
        Assert.False(shoot.reloadSliderToggle.activeSelf);
        shoot.maxAmmo = 10;
        shoot.ammo = 12;
        // A reserve of 10 covers only part of the 18 missing, so the magazine ends at 22 and the
        // reserve at 0.
        Assert.Equal("Ammo: 22/0", Reload());
        Assert.Equal("Ammo: 22/0", Reload());
        Assert.False(shoot.reloadSliderToggle.activeSelf);
    }

    // R, then long enough for a reload
    private string Reload()
    {
        scene.Run(0.1f, KeyCode.R);
        scene.Run(2.6f);
        return scene.shoot.ammoText.text;
    }

    // Where and when each enemy appears, frame by frame at the given frame rate
    private List<(float time, Vector3 at, GameObject enemy)> Spawns(float seconds, int rate = 60)
    {
        List<(float, Vector3, GameObject)> spawns = new List<(float, Vector3, GameObject)>();
        // Steps frames while frame < seconds × rate, e.g. 150 for 2.5 s at 60; only Enemy-tagged
        // copies count, and seen.Add drops any enemy already reported in this test.
        for (int frame = 0; frame < seconds * rate; frame++)
        {
            Host.Step(1f / rate);
            foreach (GameObject enemy in Host.objects.Where(go => go.activeSelf && go.CompareTag("Enemy") && seen.Add(go)).ToArray())
            {
                spawns.Add((Time.time, enemy.transform.position, enemy));
            }
        }
        return spawns;
    }

    private static float Length(Vector3 v) => (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);

    [Fact]
    public void SpawnersFollowTheRounds()
    {
        SpawnManager spawner = scene.spawner;
        var first = Spawns(2.5f).Single();
        Assert.InRange(first.time, 2f, 2.05f);
        Assert.Equal(9f, first.at.z);
        Assert.InRange(first.at.x, -26f, 26f);
        // Straight toward the player at the prefab's speed of 3
        Assert.Equal(3 * (Time.time - first.time), Length(first.at - Position) - Length(first.enemy.transform.position - Position), 2);

        // 74.8 s in total is expected to be still round 1, and 75.2 s round 2.
        var beforeSix = Spawns(72.3f);
        Assert.Equal("Round: 1", spawner.roundText.text);
        beforeSix.AddRange(Spawns(0.4f));
        Assert.Equal("Round: 2", spawner.roundText.text);
        spawner.counter = 5;
        spawner.timer1 = 61;
        beforeSix.AddRange(Spawns(15.1f, 200));
        Assert.DoesNotContain(beforeSix, spawn => spawn.at.x == -37);
        Assert.Equal("Round: 6", spawner.roundText.text);
        // The left spawner starts once a cycle, at 200 frames a second as at 30
        Assert.Single(Spawns(2.1f), spawn => spawn.at.x == -37);
        // timer3 is set so that one spawn from x = -37 falls within the next 2.1 s, now stepped at
        // 30 frames a second.
        spawner.timer3 = 75;
        Assert.Single(Spawns(2.1f, 30), spawn => spawn.at.x == -37);

        // From round 8 the middle spawner keeps its floor of 3 s
        spawner.counter = 7;
        spawner.spawnInterval = 3;
        spawner.timer1 = 61;
        Spawns(15.1f);
        float[] middle = Spawns(9).Where(spawn => spawn.at.z == 9).Select(spawn => spawn.time).ToArray();
        Assert.Equal("Round: 8", spawner.roundText.text);
        Assert.Equal(3, middle.Length);
        // Zip pairs each time with the next, so times t, t + 3 and t + 6 give gaps of 3 and 3.
        Assert.All(middle.Zip(middle.Skip(1), (a, b) => b - a), gap => Assert.Equal(3f, gap, 2));
    }
}
