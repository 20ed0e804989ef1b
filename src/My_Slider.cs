using UnityEngine;


/// <summary>
/// Horizontal character carousel, dragged by mouse, that snaps to the nearest slot spaced
/// distInBetween apart.
/// </summary>
public class My_Slider : MonoBehaviour
{
    // Use this for initialization

    bool OC;
    int neg;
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
        // Allows overscroll of one slot past either end before a hard clamp.
        transform.position = new Vector3(Mathf.Clamp(transform.position.x, MinX - distInBetween, MaxX + distInBetween), transform.position.y, transform.position.z);


        // A one-unit margin stops the motion near the ends before the clamp is reached.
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

            if (!OC)
            {
                // Offset is captured on press so the slider keeps its grab point rather than
                // jumping under the cursor.
                offset = mousePosition - transform.position;
                OC = true;
            }



            
            Vector3 temp = mousePosition - offset;
            temp = new Vector3(temp.x, 0, 0);


            // Velocity proportional to distance, gain 30, drives physics toward the cursor on the
            // x axis only.
            rb.velocity = (temp - transform.position) * 30;

        }
        else
        {
            OC = false;
        }

        if (transform.position.x < 0)
        {
            neg = -1;
        }
        else
        {
            neg = 1;
        }


        // Snap, e.g. x = -3.4 and spacing 2: a=1, b=1.4 rounds up, giving -4.
        float dec = Mathf.Abs(transform.position.x) / distInBetween;
        int a = (int)dec;
        float b = Mathf.Abs(transform.position.x) % distInBetween;

        if (b < distInBetween / 2)
        {
            nearestvalue = (a * distInBetween) * neg;

        }
        else
        {
            nearestvalue = (a * distInBetween) * neg + distInBetween * neg;
        }
        nearestvalue = Mathf.Clamp(nearestvalue, MinX, MaxX);


        // Slots lie at negative x, so x = -4 with spacing 2 gives index 2.
        float tempindex = -nearestvalue / distInBetween;
        SelectIndex = (int)tempindex;

        // Snapping waits until the slider is released and has slowed under MinVel.
        if (rb.velocity.magnitude < MinVel && !(Input.GetKey(KeyCode.Mouse0)))
        {

            rb.velocity = Vector3.zero;
            transform.position = Vector3.Lerp(transform.position, new Vector3(nearestvalue, transform.position.y, transform.position.z), ttl);
        }

    }

}
