/*
 * Builds a fixed scene of plain boxes and scripts in the shared Host scene, then replays lines of
 * standard input against it. Each line gives a time in seconds and the keys held for that time.
 * GameScene.Run steps the frames at 60 a second, and Screen prints one summary line of the
 * player's state. One GameScene lives for the whole input, so time, positions and script state
 * carry over from one line to the next. The tests build the same scene, one per test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The game's scene built in code, as the Unity scene would hold it: plain boxes, every field that
/// the scripts read set, prefabs as inactive objects.
/// </summary>
public class GameScene
{
    public GameObject player;
    public PlayerController controller;
    public PlayerShoot shoot;
    public SpawnManager spawner;
    private static readonly Vector3 unit = new Vector3(1, 1, 1);

    public GameScene()
    {
        // Host keeps one static scene, and each new GameObject adds itself to Host.objects in its
        // constructor, so the clear must come first; building a second GameScene throws away the
        // objects of the one before.
        Host.Clear();
        // Box sizes are full extents around the position, so the ground's top face lies at y = 0
        // and it spans x from -50 to 50 and z from -70 to 30.
        Box("Ground", new Vector3(0, -0.5f, -20), new Vector3(100, 1, 100));

        // The player stands on the ground, inside its bounds
        player = Box("Player", new Vector3(0, 1, -20), new Vector3(1, 2, 1));
        player.AddComponent<Rigidbody>();
        player.AddComponent<Animator>();
        // Host sends Start and Update to an object's scripts in the order they were added, so
        // PlayerController runs before PlayerShoot each frame.
        controller = player.AddComponent<PlayerController>();
        controller.jumpForce = 5;
        controller.camera = Prefab(new GameObject("Camera"));
        controller.cameraSpawn = new GameObject("CameraSpawn").transform;
        controller.cameraSpawn.position = new Vector3(0, 10, -30);
        controller.menuEnable = Prefab(new GameObject("DeathMenu"));
        controller.healthSlider = new GameObject("HealthBar").AddComponent<Slider>();
        controller.moneyText = new GameObject("MoneyText").AddComponent<TextMeshProUGUI>();

        // Bullets leave just in front of the player, toward +z where the enemies come from
        shoot = player.AddComponent<PlayerShoot>();
        // Prefab leaves the original inactive, so Host gives it no physics or Update; Instantiate
        // copies every component after the Transform, so the Rigidbody set up on the next line
        // goes with each bullet.
        shoot.bulletPrefab = Prefab(Box("Bullet", Vector3.forward, new Vector3(0.2f, 0.2f, 0.2f)));
        shoot.bulletPrefab.AddComponent<Rigidbody>().useGravity = false;
        shoot.bulletSpawn = new GameObject("BulletSpawn").transform;
        // The parent must be set before the position: Transform stores an offset from its parent,
        // so the spawn keeps (0, 0, 1) from the player as the player moves. In the other order,
        // the stored offset would be the absolute (0, 1, -19), and the spawn would end up at the
        // player's position plus that.
        shoot.bulletSpawn.parent = player.transform;
        shoot.bulletSpawn.position = player.transform.position + Vector3.forward;
        shoot.bulletSpeed = 30;
        shoot.ammoText = new GameObject("AmmoText").AddComponent<TextMeshProUGUI>();
        shoot.reloadText = Prefab(new GameObject("ReloadText"));
        shoot.reloadSlider = new GameObject("ReloadBar").AddComponent<Slider>();
        shoot.reloadSliderToggle = Prefab(new GameObject("ReloadBarToggle"));

        spawner = new GameObject("SpawnManager").AddComponent<SpawnManager>();
        // Each enemy prefab is an inactive 1-unit box at y = 1 with its own speed, 3 for the Enemy
        // tag and 2 for Enemy1; Enemies and the tests find them by these tags.
        spawner.enemy = new[] { Enemy("Enemy", 3), Enemy("Enemy1", 2) };
        spawner.player = player.transform;
        spawner.roundText = new GameObject("RoundText").AddComponent<TextMeshProUGUI>();

        // Money boxes carry no Rigidbody, and Host only tests contacts where one side has one, so
        // only the player can touch them; as triggers they get one OnTriggerEnter and are never
        // pushed out.
        Box("Money", new Vector3(2, 1, -20), unit).GetComponent<Collider>().isTrigger = true;
        Box("Money1", new Vector3(4, 1, -20), unit).GetComponent<Collider>().isTrigger = true;

        Cursor.lockState = CursorLockMode.Locked;
    }

    // A box tagged with its name
    private static GameObject Box(string tag, Vector3 position, Vector3 size)
    {
        GameObject box = new GameObject(tag);
        box.tag = tag;
        box.transform.position = position;
        box.AddComponent<Collider>().size = size;
        return box;
    }

    // Inactive until copied or shown
    private static GameObject Prefab(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    private static GameObject Enemy(string tag, float speed)
    {
        GameObject enemy = Prefab(Box(tag, Vector3.up, unit));
        enemy.AddComponent<EnemyMovement>().speed = speed;
        return enemy;
    }

    // Holds the keys for that long at 60 frames a second
    public void Run(float seconds, params KeyCode[] keys)
    {
        Input.Hold(keys);
        // The frame count is seconds × 60 rounded to nearest: 0.5 s gives 30 frames and 0.005 s
        // gives none, so Time.time only moves in whole frames.
        for (int frame = 0; frame < Math.Round(seconds * 60); frame++)
        {
            Host.Step(1f / 60);
        }
    }

    public int Enemies()
    {
        // Prefabs are inactive, and destroyed objects leave Host.objects at the end of a frame, so
        // this counts only live copies.
        return Host.objects.Count(go => go.activeSelf && (go.CompareTag("Enemy") || go.CompareTag("Enemy1")));
    }

    // One line of what the screen shows
    public string Screen()
    {
        Vector3 at = player.transform.position;
        // Invariant culture keeps the decimal point a dot on every locale; {0,6:F2} pads the time
        // to six characters so the lines line up.
        return string.Format(CultureInfo.InvariantCulture, "{0,6:F2}s  player ({1:F2}, {2:F2}, {3:F2})  health {4:F2}  {5}  {6}  {7}  reload bar {8}  death menu {9}  enemies {10}",
            Time.time, at.x, at.y, at.z, controller.healthSlider.value, controller.moneyText.text, shoot.ammoText.text, spawner.roundText.text,
            shoot.reloadSliderToggle.activeSelf ? "on" : "off", controller.menuEnable.activeSelf ? "on" : "off", Enemies());
    }
}

public static class Program
{
    // Each line of input: SECONDS KEY..., the keys held for that long
    public static void Main()
    {
        GameScene scene = new GameScene();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float seconds = -1;
            // A blank line, a word that is not a number, or a negative time leaves read false.
            bool read = words.Length > 0 && float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0;
            List<KeyCode> keys = new List<KeyCode>();
            foreach (string word in words.Skip(1))
            {
                // Enum.TryParse also accepts numbers, so IsDefined is needed to turn down a word
                // like 9 that names no key; the match is case-sensitive. The &= keeps checking
                // every word, but any failure spoils the whole line.
                read &= Enum.TryParse(word, out KeyCode key) && Enum.IsDefined(key);
                keys.Add(key);
            }
            if (!read)
            {
                Console.WriteLine("Can't read \"" + line + "\": write SECONDS KEY..., keys W A S D Space LeftShift Mouse0 R");
                continue;
            }
            // The keys replace any held before, so a line with only a time releases every key for
            // its span.
            scene.Run(seconds, keys.ToArray());
            Console.WriteLine(scene.Screen());
        }
    }
}
