/*
 * Hides the assigned pop-up object when closePopUp is called, after writing a log line.
 */
using UnityEngine;

public class PopUpHandler : MonoBehaviour
{
    public GameObject popUp;

    public void closePopUp()
    {
        Debug.Log("hi");
        popUp.SetActive(false);
    }
}
