using UnityEngine;

/// <summary>
/// Touch n is the pointer of mouse button n.
/// </summary>
public class InputManager : MonoBehaviour
{
    public static InputManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public bool InputBegan(int touch)
    {
        return Input.GetMouseButtonDown(touch);
    }

    public bool ThereIsInput(int touch)
    {
        return Input.GetMouseButton(touch);
    }

    /// <summary>
    /// the pointer's screen position, relative to this object's position for Space.Self
    /// </summary>
    public Vector3 GetTouchPosition(int touch, Space space)
    {
        if (space == Space.Self)
        {
            return Input.mousePosition - transform.position;
        }
        return Input.mousePosition;
    }
}
