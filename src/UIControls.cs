/*
 * Shows or hides any GameObject it is passed by setting its active state, so UI events can open
 * and close panels.
 */
using UnityEngine;

public class UIControls : MonoBehaviour 
{

    public void CloseUI(GameObject obj)
    {
        obj.SetActive(false); 
    }

    public void OpenUI(GameObject obj)
    {
        obj.SetActive(true); 
    }
}
