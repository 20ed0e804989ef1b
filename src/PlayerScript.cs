/*
 * Controls the player in a 2D survival mode. It applies the saved skin and sensitivity, moves the
 * body by on-screen joystick, device tilt or mouse drag, and in normal mode keeps it on screen. It
 * also runs the spawn loops. SpawnEnemy fires every SpawnTime once Started, and its first spawn
 * starts the pickup loop. Start2Wave and StartWave3 start a faster enemy loop and a boss loop, and
 * a boss pauses both ordinary waves for half of SpawnTime3. Touching an enemy kills the player,
 * while poison or virus objects are reported to ManagerScript.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TNet;
using CnControls;


/// <summary>
/// One entry per skin index; Exception replaces spr when it is set and glow is off.
/// </summary>
[System.Serializable]
public class PlayerMods
{
    public Sprite spr;
    public Sprite Exception;
    public Color PlayerColor;
    public Color GlowColor;
    public float size = 1f;
}
public class PlayerScript : MonoBehaviour
{
    Vector3 offset;
    Vector3 ScreenBounds;
    public PlayerMods[] playerMods = null;
    bool offsetTaken;
    Rigidbody2D rb;
    public GameObject Enemy;
    public GameObject Enemy2;
    public GameObject PlayerMask;
    public GameObject Dummy;
    public GameObject ps;
    public GameObject GlowObj;
    public GameObject[] Enemy3;
    public float SpawnTime;
    public float SpawnTime2;
    public float SpawnTime3;
    public float spawnDistance;
    public float EnemySpeed;
    public DynamicLight dl;
    public bool Started;
    bool contSpawn;
    /// <summary>
    /// The second wave may spawn from the start; only a boss of index 1 pauses it.
    /// </summary>
    bool contSpawn2 = true;
    public bool glow;
    public Color Z1Col;
    ManagerScript Mgr;
    public bool useJoyStick;
    public bool useTilt;
    public float spee;
    bool prevStarted;
    public bool AdventureMode;
    Vector3 prevMousepos;
    Vector3 wantedDeadZone = Vector3.zero;
    Matrix4x4 calibrationMatrix;
    public GameObject PoisonPs;
    public GameObject VirusPs;
    int bossSpawnCount;
    /// <summary>
    /// Sensitivity multiplier: 1 plus the saved Sensitivity, so 0.5 gives 1.5.
    /// </summary>
    public float val = 1;
    public GameObject[] Pickups;
    void Start()
    {
        // Copies Selected_Index into Mod, which SetMod then reads to index playerMods.
        PlayerPrefs.SetInt("Mod", (PlayerPrefs.GetInt("Selected_Index", 0)));
        val = 1 + PlayerPrefs.GetFloat("Sensitivity", 0);
        rb = GetComponent<Rigidbody2D>();
        contSpawn = true;
        if (glow)
        {
            GlowObj.SetActive(true);

        }
        Mgr = GameObject.Find("Manager").GetComponent<ManagerScript>();
        StartCoroutine(SpawnEnemy());
        ScreenBounds = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        // The top-right screen corner in world space, pulled in 0.2. Update mirrors it for the
        // other edges, so the bounds match the screen only when the view is centered on the world
        // origin.
        ScreenBounds = new Vector3(ScreenBounds.x - 0.2f, ScreenBounds.y - 0.2f, 0);
        SetMod();
        // Treats the device tilt at start as the neutral pose.
        calibrateAccelerometer();
    }

    void SetMod()
    {
        if (!glow)
            PlayerMask.GetComponent<SpriteRenderer>().color = playerMods[PlayerPrefs.GetInt("Mod", 0)].PlayerColor;
        else
            PlayerMask.GetComponent<SpriteRenderer>().color = Color.white;
        // The plain sprite is used whenever glow is on or the entry has no Exception sprite.
        if(playerMods[PlayerPrefs.GetInt("Mod", 0)].Exception == null || glow)
        PlayerMask.GetComponent<SpriteRenderer>().sprite = playerMods[PlayerPrefs.GetInt("Mod", 0)].spr;
        else
            PlayerMask.GetComponent<SpriteRenderer>().sprite = playerMods[PlayerPrefs.GetInt("Mod", 0)].Exception;
        PlayerMask.transform.GetChild(0).GetComponent<SpriteRenderer>().color = playerMods[PlayerPrefs.GetInt("Mod", 0)].GlowColor;
        PlayerMask.transform.localScale = playerMods[PlayerPrefs.GetInt("Mod", 0)].size * Vector3.one;
    }
    IEnumerator SpawnEnemy()
    {
        // Rearms after every wait, whether or not it spawned, so spawning begins as soon as
        // Started turns true.
        yield return new WaitForSeconds(SpawnTime);
        if (Started && contSpawn)
        {
            // Normalizing puts the spawn point exactly on a circle of radius spawnDistance around
            // the player.
            Vector3 RandomPos = Random.insideUnitCircle.normalized * spawnDistance;
            GameObject temp = Instantiate(Enemy, transform.position + RandomPos, Quaternion.identity);
            // The offset has length spawnDistance, so speed is spawnDistance times EnemySpeed,
            // e.g. 10 × 0.5 = 5 units/s, aimed at where the player was at spawn.
            temp.GetComponent<Rigidbody2D>().velocity = (transform.position - temp.transform.position) * EnemySpeed;
            temp.GetComponent<SpriteRenderer>().color = Z1Col;
            // Ensures the pickup loop is started only once.
            if (!prevStarted)
            {
                StartCoroutine(StartPickupSpawn());
                prevStarted = true;
            }
        }
        StartCoroutine(SpawnEnemy());
    }

    public void Start2Wave()
    {
        StartCoroutine(SpawnEnemy2());
    }
    IEnumerator SpawnEnemy2()
    {
        yield return new WaitForSeconds(SpawnTime2);
        if (contSpawn2)
        {
            Vector3 RandomPos = Random.insideUnitCircle.normalized * spawnDistance;
            GameObject temp = Instantiate(Enemy2, transform.position + RandomPos, Quaternion.identity);
            // Second-wave enemies move 1.5 times as fast as the first wave.
            temp.GetComponent<Rigidbody2D>().velocity = (transform.position - temp.transform.position) * EnemySpeed * 1.5f;
        }
        StartCoroutine(SpawnEnemy2());
    }
    public void calibrateAccelerometer()
    {
        wantedDeadZone = Input.acceleration;

        // The rotation takes flat face-up gravity (0,0,-1) onto the current reading. Its inverse
        // maps the current reading back to (0,0,-1), so holding the start pose gives zero x and y
        // and no movement.
        Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0f, 0f, -1f), wantedDeadZone);

        Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1f, 1f, 1f));
        calibrationMatrix = matrix.inverse;

    }

    Vector3 getAccelerometer(Vector3 accelerator)
    {

        return calibrationMatrix.MultiplyVector(accelerator);
    }

    void FixedUpdate()
  {
      // Always moves in normal mode; in adventure mode, moves only after Started.
      if ((AdventureMode == false) || (AdventureMode == true && Started))
      {
          if (useJoyStick)
          {
              // Joystick axes are scaled by speed, sensitivity and a 0.66 factor.
              rb.velocity = new Vector3(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical")) * spee * 0.66f * val;
          }
          else if (useTilt)
          {
              Vector3 dir = getAccelerometer(Input.acceleration);
              // Assigning to a 2D velocity drops the z part, so only the calibrated x and y tilt
              // move the player.
              rb.velocity = dir * spee * 2f * val;
          }
          else if (Input.GetKey(KeyCode.Mouse0))
          {

              // Record initial value of cursor and grid position
              Vector3 mousePosition = Input.mousePosition;

              mousePosition.z = 10; // Set this to be the distance you want the object to be placed in front of the camera.
              if (AdventureMode)
              {
                  // In adventure mode the cursor works reversed and three times stronger, so
                  // dragging right moves the target left.
                  mousePosition = Camera.main.ScreenToWorldPoint(mousePosition) * -val * 3;
              }
              else
              {
                  mousePosition = Camera.main.ScreenToWorldPoint(mousePosition) * val;
              }


              // The offset is taken once per press, so the player moves relative to where the drag
              // began instead of jumping to the cursor.
              if (!offsetTaken)
              {
                  offset = mousePosition - transform.position;
                  offsetTaken = true;
              }



              Vector3 targetPosition = mousePosition - offset;



              // Gain of 10: a target 0.5 units away gives 5 units/s, and the player slows as it
              // closes in.
              rb.velocity = (targetPosition - transform.position) * 10;
          }
          else
          {
              offsetTaken = false;
              // Releasing the mouse stops the player at once and resets the grab point.
              rb.velocity = Vector2.zero;
          }
      }
      
  }

    private void Update()
    {
        // Clamps only outside adventure mode, and always flattens z to 0.
        if (!AdventureMode)
            transform.position = new Vector3(Mathf.Clamp(transform.position.x, -ScreenBounds.x, ScreenBounds.x), Mathf.Clamp(transform.position.y, -ScreenBounds.y, ScreenBounds.y), 0);

    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // Enemies marked reduce are harmless. The light is reparented to Dummy first so it
        // survives the player. Destroy takes effect at the end of the frame, so transform.position
        // is still valid for the particle spawn.
        if (col.tag == "Enemy" && !col.gameObject.GetComponent<EnemyScript>().reduce)
        {
            dl.gameObject.transform.SetParent(Dummy.transform);
            Destroy(PlayerMask);
            Destroy(gameObject);
            Instantiate(ps, transform.position, Quaternion.identity);

        }
        else if (col.tag == "Poison" && !col.gameObject.GetComponent<EnemyScript>().reduce)
        {
            // Poison and Virus hits are reported to the manager and the projectile is consumed;
            // the player survives.
            Mgr.Poisoned();
            Instantiate(PoisonPs, col.transform.position, Quaternion.identity);
            Destroy(col.gameObject);
        }
        else if (col.tag == "Virus" && !col.gameObject.GetComponent<EnemyScript>().reduce)
        {
            Mgr.Virused();
            Instantiate(PoisonPs, col.transform.position, Quaternion.identity);
            Destroy(col.gameObject);
        }
    }
    public void StartWave3()
    {
        StartCoroutine(SpawnEnemy3());
    }
    IEnumerator SpawnEnemy3()
    {
        // Ordinary waves pause as soon as the boss loop starts, even before Started.
        contSpawn = false;
        if (Started)
        {
            Vector3 RandomPos = Random.insideUnitCircle.normalized * spawnDistance;
            // Random.Range on ints excludes the upper bound, so index runs from 0 to Enemy3.Length
            // - 1. Only 0 and 1 get a velocity here.
            int index = Random.Range(0, Enemy3.Length);
            bossSpawnCount++;
            GameObject temp = Instantiate(Enemy3[index], transform.position + RandomPos, Quaternion.identity);
            switch (index)
            {
                case 0:
                    // The necromancer boss drifts in at 0.2 times enemy speed and tints its
                    // zombies with the player's zombie color.
                    temp.GetComponent<Rigidbody2D>().velocity = (transform.position - temp.transform.position) * EnemySpeed * 0.2f;
                    temp.GetComponent<NecromancerScript>().Z1Col = Z1Col;
                    break;

                case 1:
                    temp.GetComponent<Rigidbody2D>().velocity = (transform.position - temp.transform.position) * EnemySpeed * 0.5f;
                    // The index 1 boss also pauses the second wave.
                    contSpawn2 = false;
                    break;
            }

        }

        // With SpawnTime3 = 20, a boss appears at 0 s, waves resume at 10 s and the next boss
        // comes at 20 s.
        yield return new WaitForSeconds(SpawnTime3 / 2);
        contSpawn = true;
        contSpawn2 = true;
        yield return new WaitForSeconds(SpawnTime3 / 2);

        StartCoroutine(SpawnEnemy3());
    }

    IEnumerator StartPickupSpawn()
    {
        // Pickups start 15 seconds after the first enemy spawn.
        yield return new WaitForSeconds(15f);
        StartCoroutine(SpawnPickup());
    }
    IEnumerator SpawnPickup()
    {
        Vector3 RandomPos = Random.insideUnitCircle.normalized * spawnDistance;
        GameObject temp = Instantiate(Pickups[Random.Range(0, Pickups.Length)], transform.position + RandomPos, Quaternion.identity);
        // Pickups approach at half the speed of enemies.
        temp.GetComponent<Rigidbody2D>().velocity = (transform.position - temp.transform.position) * EnemySpeed / 2;
        // The next pickup comes after 15 to 20 seconds.
        yield return new WaitForSeconds(Random.value * 5 + 15f);
        StartCoroutine(SpawnPickup());
    }
}
