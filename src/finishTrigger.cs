/*
 * Any collider entering this trigger opens the pause menu through the linked UI_Manager.
 */
using UnityEngine;

public class finishTrigger : MonoBehaviour
{
    public GameObject UIManager;

    private void OnTriggerEnter(Collider other)
    {
        UIManager.GetComponent<UI_Manager>().FadeInMenu();
        UIManager.GetComponent<UI_Manager>().inMenu = true;
    }
}
