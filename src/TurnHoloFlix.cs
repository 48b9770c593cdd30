using UnityEngine;

public class TurnHoloFlix : MonoBehaviour
{
    [SerializeField]
    private float dampener = 0.9f;
    [SerializeField]
    private float speed = 10;
    [SerializeField]
    private float maxRotation = 45;
    [SerializeField]
    private float lerpBackSpeed = 3;

    private Vector3 lastPos;
    private Vector2 momentum;

    private Quaternion origRot; // the orginal rotation we have to return to 

    void Awake()
    {
        origRot = transform.rotation;
    }

    void Update()
    {
        TrackInput();
        RotateObj();
    }

    void FixedUpdate()
    {
        // Decay runs per physics step, so it is independent of frame rate; at 0.9, about 35% of
        // the momentum remains after 10 steps.
        momentum *= dampener;
    }

    /// <summary>
    /// detects rotation for the dragging systems 
    /// </summary>
    private void TrackInput()
    {
        if (InputManager.Instance.InputBegan(0))
        {
            // On the first touch frame only the position is recorded, so the drag starts without a
            // jump.
            SetLastPos();
        }
        else if (InputManager.Instance.ThereIsInput(0))
        {
            Vector3 pos = InputManager.Instance.GetTouchPosition(0, Space.Self);
            Vector3 diff = pos - lastPos;
            lastPos = pos;

            // Vertical drag turns about the x axis and horizontal drag about the y axis, with the
            // horizontal sign flipped.
            Vector2 diffRotVec2 = new Vector2(diff.y, -diff.x) * speed * Time.deltaTime;
            momentum += diffRotVec2;
        }
        else
        {
            // With no input, the clip eases toward its resting angle each frame while leftover
            // momentum keeps decaying.
            transform.rotation = Quaternion.Slerp(transform.rotation, origRot, lerpBackSpeed * Time.deltaTime); 
        }
    }

    /// <summary>
    /// stores the position where the drag started and clears the momentum
    /// </summary>
    private void SetLastPos()
    {
        lastPos = InputManager.Instance.GetTouchPosition(0, Space.Self);
        momentum = Vector2.zero;
    }

    /// <summary>
    /// calculates rotatio of holoflix scoped by the maxRotation limit
    /// </summary>
    private void RotateObj()
    {
    
            // Momentum is applied only while the tilt from the resting angle is under maxRotation
            // degrees.
            if (Quaternion.Angle(origRot, transform.rotation) < maxRotation)
            {
                transform.RotateAround(transform.position, Vector3.right, momentum.x);
                transform.RotateAround(transform.position, Vector3.up, momentum.y);
            }
            // if rotated too much then bounce back until we are within the limit again 
            else
            {
                // Momentum is cleared so the clip does not keep pushing past the limit.
                momentum = Vector2.zero; 
                while (Quaternion.Angle(origRot, transform.rotation) >= maxRotation)
                {
                    transform.rotation = Quaternion.Slerp(transform.rotation, origRot, 0.01f); 
                }

            }

        
    }

}
