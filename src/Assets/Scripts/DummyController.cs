using UnityEngine;

/// <summary>
/// Sends the robot back to where it stood at Start whenever this object collides with something
/// tagged Enemy.
/// </summary>
public class DummyController : MonoBehaviour
{
    public GameObject robot;
    private Vector3 initialRobotPosition;       // Store the robot's original position
    // Start is called before the first frame update
    void Start()
    {
        // The position is captured once, so moving the robot later in the scene does not change
        // its reset point.
        initialRobotPosition = robot.transform.position;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Enemy"))
        {
            // Return the robot to its original position
            robot.transform.position = initialRobotPosition;
        }
    }
}
