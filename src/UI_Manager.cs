/*
 * Drives the title, playing and pause-menu states from keyboard input, firing animator fade
 * triggers and switching the boat's controllable flag. Control changes are delayed one second with
 * Invoke, which finds EnableControlls and DisableControlls by their string names. Restart reloads
 * the scene and Quit exits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_Manager : MonoBehaviour
{
    public bool inTitle = true;
    public bool inMenu;

    public Animator animator;

    public GameObject boat;
    boat_controller boatController;

    // Start is called before the first frame update
    void Start()
    {
        // The boat object must carry a boat_controller, or the later control toggles have no
        // component to set.
        boatController = boat.GetComponent<boat_controller>();
    }

    // Update is called once per frame
    void Update()
    {
        // Any upward vertical input above 0.1 leaves the title, so the same key that drives the
        // boat also starts the game.
        if (inTitle && Input.GetAxis("Vertical")>0.1f)
        {
            inTitle = false;
            animator.SetTrigger("FadeOutTitle");
            Invoke("EnableControlls", 1);
        }
        else if (inMenu)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                FadeOutMenu();
                inMenu = false;
                Invoke("EnableControlls", 1);
            }
        }
        else if(Input.GetKeyDown(KeyCode.Escape)){
            FadeInMenu();
            inMenu = true;
            Invoke("DisableControlls", 1);
        }   
    }

    public void Restart()
    {
        Debug.Log("Restart");
        // Single mode replaces every loaded scene.
        SceneManager.LoadScene("SampleScene", LoadSceneMode.Single);
    }

    public void Quit()
    {
        Debug.Log("Quit");
        Application.Quit();
    }

    public void FadeOutMenu()
    {
        animator.SetTrigger("FadeOutMenu");
    }

    public void FadeInMenu()
    {
        animator.SetTrigger("FadeInMenu");
    }

    public void EnableControlls()
    {
        boatController.controllable = true;
    }

    public void DisableControlls()
    {
        boatController.controllable = false;
    }
}
