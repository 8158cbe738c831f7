/*
 * Drives the player each frame by reading axis input to move it, giving a jump impulse when
 * grounded, switching between walk and sprint speed and clamping its position to a fixed x–z
 * rectangle. Health and money are copied to a slider and a text label every frame. Collision
 * callbacks track ground contact for the jump check and the animator, and drain health over time
 * while touching enemies. Money pickups are trigger contacts that raise the balance and are then
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class PlayerController : MonoBehaviour
{
    private float speed = 3.5f;
    private float horizontalInput;
    private float verticalInput;

    public float jumpInput;
    public float jumpForce;
    [SerializeField] private bool isGrounded;
    public float maxHealth = 5f; // Set a maximum health
    public float health = 5f;
    public Rigidbody playerRB;

    public GameObject camera;
    public Transform cameraSpawn;

    public GameObject menuEnable;

    public Slider healthSlider;

    public TextMeshProUGUI moneyText;
    public float money;

    private Animator playerAnim;


    // Start is called before the first frame update
    void Start()
    {
        // The slider's range is read from maxHealth only here, so it stays fixed after start.
        healthSlider.maxValue = maxHealth;
        healthSlider.value = health;

        playerRB = GetComponent<Rigidbody>();
        playerAnim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        PlayerInput(); 
        PlayerHealth();

        // "N0" adds group separators and rounds to whole numbers, so 1234.6 shows as "Money:
        // 1,235" in an English culture.
        moneyText.text = "Money: " + money.ToString("N0");
    }

    void PlayerInput()
    {
        horizontalInput = Input.GetAxis("Horizontal");
        verticalInput = Input.GetAxis("Vertical");

        //Movement
        transform.Translate(Vector3.right * horizontalInput * Time.deltaTime * speed);
        // Translate moves in local space by input × time × speed, so full input at 3.5 over a 0.02
        // s frame moves 0.07 units.
        transform.Translate(Vector3.forward * verticalInput * Time.deltaTime * speed);

        jumpInput = Input.GetAxis("Jump");
        // One impulse for each press of Jump while grounded, however long it is held.
        if (Input.GetButtonDown("Jump") && isGrounded)
        {
            playerRB.AddForce(Vector3.up * jumpForce, ForceMode.Impulse); 
        }

        //Sprinting
        if(Input.GetKeyDown(KeyCode.LeftShift) && verticalInput >= 0.1f)
        {
            // Sprint starts only on the frame Shift is pressed while forward input is at least
            // 0.1, so holding Shift before pushing forward keeps walking speed until Shift is
            // pressed again.
            speed = 8f;
        } else if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            speed = 3.5f;
        }

        // The bounds are x from -21 to 30.5 and z from -49.5 to -3.8.
        float leftSideLimit = 21f;
        float rightSideLimit = 30.5f;
        float bottomLimit = 49.5f;
        float topLimit = 3.8f;

        // Limits are kept positive and negated here wherever the bound itself is negative.
        if(transform.position.x < -leftSideLimit)
        {
            transform.position = new Vector3(-leftSideLimit, transform.position.y, transform.position.z);
        }

        if(transform.position.x > rightSideLimit)
        {
            transform.position = new Vector3(rightSideLimit, transform.position.y, transform.position.z);
        }

        if(transform.position.z < -bottomLimit)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, -bottomLimit);
        }

        if(transform.position.z > -topLimit)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, -topLimit);
        }
    }

    void PlayerHealth()
    {
        if (healthSlider.value != health)
        {
            healthSlider.value = health;
        }

        //Clamp health
        if (health > maxHealth)
        {
            // Health is capped only from above, and the slider was synced first, so a value over
            // the maximum reaches the slider before this cap applies.
            health = maxHealth;
        }

    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Ground"))
        {
            isGrounded = true;
            // The animator's "OnGround" flag follows the same contact as isGrounded.
            playerAnim.SetBool("OnGround", true);
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.CompareTag("Ground"))
        {
            isGrounded = true;
            playerAnim.SetBool("OnGround", true);
        }
        
        if(collision.gameObject.CompareTag("Enemy"))
        {
            // Contact with "Enemy" drains one point per second, so full health of 5 lasts about 5
            // seconds.
            health -= Time.deltaTime;
            if(health <= 0 && !menuEnable.activeSelf)
            {
                menuEnable.SetActive(true);
                Cursor.lockState = CursorLockMode.None;
                Instantiate(camera, cameraSpawn.position, cameraSpawn.rotation);
                // The player object is destroyed, so a spare camera is spawned to keep rendering
                // the menu; the shown menu keeps a second contact from dying again.
                Destroy(gameObject);
            }
        } else if (collision.gameObject.CompareTag("Enemy1"))
        {
            float enemy1Damage = 1.5f;
            // At 1.5 per second, full health of 5 lasts about 3.3 seconds of contact.
            health -= enemy1Damage * Time.deltaTime;
            if (health <= 0 && !menuEnable.activeSelf)
            {
                menuEnable.SetActive(true);
                Cursor.lockState = CursorLockMode.None;
                Instantiate(camera, cameraSpawn.position, cameraSpawn.rotation);
                Destroy(gameObject);
            }
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        // Any collider leaving clears the grounded flag, not only ground, and the next
        // OnCollisionStay with ground sets it again.
        isGrounded= false;
        playerAnim.SetBool("OnGround", false);
    }

    private void OnTriggerEnter(Collider other)
    {

        // Pickups tagged "Money" are worth 10 and those tagged "Money1" are worth 20.
        int moneyAmount = 10;
        int money1Amount = 20;

        if (other.gameObject.CompareTag("Money"))
        {
            money += moneyAmount;
            Destroy(other.gameObject);
            return;
        }
        if (other.gameObject.CompareTag("Money1"))
        {
            money += money1Amount;
            Destroy(other.gameObject);
        }
    }

}
