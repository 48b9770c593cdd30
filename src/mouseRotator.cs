/*
 * Turns the attached object while the left mouse button is dragged, adding horizontal movement to
 * yaw and vertical movement to pitch, scaled by sensitivity times 0.01.
 */
using UnityEngine;

public class mouseRotator : MonoBehaviour
{
    private float rotX;
    private float rotY;
    private Vector3 lastMousePos = new Vector3();
    private bool paused;
    public float sensitivity = 3.0f;
    /// <summary>
    /// Ignores input from now until the next left-button release, which clears paused before
    /// anything else runs.
    /// </summary>
    public void pause()
    {
        paused = true;
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            paused = false;
        }

        if (paused)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            lastMousePos = Input.mousePosition;
            return;
        }

        if (Input.GetMouseButton(0))
        {
            Vector3 delta = Input.mousePosition - lastMousePos;

            rotX -= (delta.x * sensitivity * 0.01f);
            rotY += (delta.y * sensitivity * 0.01f);
            transform.rotation = Quaternion.Euler(rotY, rotX, 0);
        }

        lastMousePos = Input.mousePosition;
    }

    public void quitApp()
    {
        Application.Quit();
    }

}
