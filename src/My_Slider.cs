/*
 * Drives a horizontal drag slider that snaps to evenly spaced slots and turns the snapped slot
 * into a selection index. While the mouse is held, FixedUpdate pushes the rigidbody toward the
 * cursor, keeping the grab offset. After release, once the body is slower than MinVel, it eases
 * toward the nearest slot. Update clamps x and halts the body near the ends. _BtnSelect saves the
 * current index to PlayerPrefs.
 */
using UnityEngine;


public class My_Slider : MonoBehaviour
{
    // Use this for initialization

    bool offsetTaken;
    int sign;
    Vector3 offset;
    Rigidbody rb;
    float nearestvalue;
    public float MinVel;
    public float ttl;
    public float MinX;
    public float MaxX;
    public int SelectIndex;
    public GameObject Holder;
    public float distInBetween;

    void Start ()
    {
        rb = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update ()
    {
        // Lets the slider run up to one spacing past MinX or MaxX before it is held.
        transform.position = new Vector3(Mathf.Clamp(transform.position.x, MinX - distInBetween, MaxX + distInBetween), transform.position.y, transform.position.z);


        // Stops any fling once x is within one unit of either end, so the body cannot keep pushing
        // against the clamp.
        if (transform.position.x <= MinX - 1 || transform.position.x >= MaxX + 1)
        {
            rb.velocity = Vector3.zero;
        }
    }

    public void _BtnSelect()
    {
        PlayerPrefs.SetInt("Character_Index", SelectIndex);
        PlayerPrefs.SetInt("SelectIndex", SelectIndex);

    }

    private void FixedUpdate()
    {


        if (Input.GetKey(KeyCode.Mouse0))
        {

            // Record initial value of cursor and grid position
            Vector3 mousePosition = Input.mousePosition;

            mousePosition.z = 10; // Set this to be the distance you want the object to be placed in front of the camera.
            mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);

            // Takes the offset once per press, so the slider keeps its grab point instead of
            // jumping to the cursor.
            if (!offsetTaken)
            {
                offset = mousePosition - transform.position;
                offsetTaken = true;
            }



            
            Vector3 targetPosition = mousePosition - offset;
            // Only x follows the cursor; y and z are pinned to 0.
            targetPosition = new Vector3(targetPosition.x, 0, 0);


            // Velocity grows with the gap, so the slider catches up fast and slows as it nears the
            // cursor.
            rb.velocity = (targetPosition - transform.position) * 30;

        }
        else
        {
            offsetTaken = false;
        }

        if (transform.position.x < 0)
        {
            sign = -1;
        }
        else
        {
            sign = 1;
        }


        // Snap, e.g. x = -3.4 and spacing 2: slots=1, remainder=1.4 rounds up, giving -4.
        int slots = (int)(Mathf.Abs(transform.position.x) / distInBetween);
        float remainder = Mathf.Abs(transform.position.x) % distInBetween;

        if (remainder < distInBetween / 2)
        {
            nearestvalue = (slots * distInBetween) * sign;

        }
        else
        {
            nearestvalue = (slots * distInBetween) * sign + distInBetween * sign;
        }
        // Keeps the snap target inside the slot range even when the clamp in Update allows
        // overshoot.
        nearestvalue = Mathf.Clamp(nearestvalue, MinX, MaxX);


        // Negated, so slots to the left give larger indices: nearestvalue -4 with spacing 2 gives
        // index 2.
        SelectIndex = (int)(-nearestvalue / distInBetween);

        // Snapping waits until the mouse is up and the body has slowed below MinVel.
        if (rb.velocity.magnitude < MinVel && !(Input.GetKey(KeyCode.Mouse0)))
        {

            rb.velocity = Vector3.zero;
            transform.position = Vector3.Lerp(transform.position, new Vector3(nearestvalue, transform.position.y, transform.position.z), ttl);
        }

    }

}
