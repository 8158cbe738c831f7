using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Fires while the mouse is held, tracks a 30-round magazine against a reserve in maxAmmo, and runs
/// timed reloads.
/// </summary>
public class PlayerShoot : MonoBehaviour
{
    public GameObject bulletPrefab;
    public Transform bulletSpawn;
    public float bulletSpeed;

    public int maxAmmo = 300;
    public int ammo = 30;
    public int currentAmmo;

    [SerializeField] private float counter;
    private float maxCounter = 2.5f;
    [SerializeField] private bool isReloading;
    [SerializeField] private bool manualReload;
    [SerializeField] private bool disableReload;

    public TextMeshProUGUI ammoText;

    public GameObject reloadText;

    public Slider reloadSlider;
    public GameObject reloadSliderToggle;

    private Animator playerAnim;

    // Start is called before the first frame update
    void Start()
    {
        reloadSlider.maxValue = maxCounter;
        reloadSlider.value = counter;

        playerAnim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // Left click to shoot
        if(Input.GetKeyDown(KeyCode.Mouse0) && !isReloading && ammo > 0 && Time.timeScale == 1)
        {
            StartCoroutine(ShootFast());   
        }
        else if (Input.GetMouseButtonUp(0) || ammo == 0 && Time.timeScale == 1)
        {
            // Stop shooting when left click is released
            StopAllCoroutines();
        }

        // Always reload when the player has no ammo in their gun
        if (ammo == 0 && disableReload == false && Time.timeScale == 1 || manualReload == true && disableReload == false && Time.timeScale == 1)
        {
            reloadSliderToggle.SetActive(true);
            ReloadGun();
        }

        // Manual reload
        if(Input.GetKeyDown(KeyCode.R) && ammo <= 29 && Time.timeScale == 1)
        {
            manualReload = true;
            // This stops the firing coroutine so no shots are taken during the reload.
            StopAllCoroutines();
        }

        // Text for the ammo
        ammoText.text = "Ammo: " + ammo.ToString() + "/" + maxAmmo.ToString();

        // Reload bar
        if (reloadSlider.value != counter)
        {
            reloadSlider.value = counter;
        }

        // currentAmmo is copied after ReloadGun runs, so the fill amount uses the previous frame's
        // count.
        currentAmmo = ammo;

        //Clamp Ammo
        if(maxAmmo > 300)
        {
            maxAmmo = 300;
        }
    }

    IEnumerator ShootFast()
    {
        while(true)
        {
            Shoot(); // Shoot the player's gun
            // At most ten shots per second while the coroutine runs.
            yield return new WaitForSeconds(0.1f); // Delay
        }
    }

    void Shoot()
    {
        GameObject bullet = Instantiate(bulletPrefab, bulletSpawn.transform.position, bulletPrefab.transform.rotation); // Spawn the bullet

        ammo--; // Take away 1 ammo after shooting

        Rigidbody bulletRb = bullet.GetComponent<Rigidbody>();
        if(bulletRb != null)
        {
            // Set the bullet's velocity in the forward direction
            bulletRb.velocity = bulletSpawn.forward * bulletSpeed; 
        } else
        {
            Debug.LogWarning("Bullet prefab does not have a Rigidbody component."); // Failsafe for bullet's direction
        }
    }
    void ReloadGun()
    {
        // This is capped by the reserve; with 12 rounds left and 10 in reserve, it fills 10.
        int ammoToFill = Mathf.Min(30 - currentAmmo, maxAmmo);

        if (ammoToFill > 0)
        {
            counter += Time.deltaTime;
            isReloading = true;

            reloadText.SetActive(true);

            if (counter >= maxCounter)
            {
                reloadSliderToggle.SetActive(false);
                isReloading = false;

                ammo += ammoToFill;
                maxAmmo -= ammoToFill;

                // Ensure maxAmmo doesn't go below 0
                if (maxAmmo <= 0)
                {
                    maxAmmo = 0;
                    // Once the reserve reaches zero, all further reloads are blocked for good,
                    // including manual ones.
                    disableReload = true;
                }

                // Reset reload variables
                counter = 0;
                manualReload = false;

                reloadText.SetActive(false);
            }
        }
    }
}
