/*
 * Handles the main menu's cancel key and opens external pages through Application.OpenURL. The
 * number set by SetCurrentWindow picks what cancel does.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private GameObject confirmationWindow;
    [SerializeField] private Button backButtonMain, backButtonSettings, backButtonMultiplayer, backButtonCredits;
    
    private int currentWindow;

    public void OpenDiscordLink()
    {
        Application.OpenURL("https://discord.gg/exampleinvite");
    }

    public void OpenTwitterLink()
    {
        Application.OpenURL("https://twitter.com/ExampleStudio");
    }

    public void OpenFacebookLink()
    {
        Application.OpenURL("https://facebook.com/ExampleStudio");
    }

    public void SetCurrentWindow(int id)
    {
        currentWindow = id;
    }

    private void Update()
    {
        // Id 0 toggles the quit confirmation and ids 1 to 4 press the back button of the matching
        // screen; any other id does nothing.
        if (Input.GetButtonDown("Cancel"))
        {
            switch (currentWindow)
            {
                case 0:
                    confirmationWindow.SetActive(!confirmationWindow.activeSelf);
                    break;
                case 1:
                    backButtonMain.onClick.Invoke();
                    break;
                case 2:
                    backButtonMultiplayer.onClick.Invoke();
                    break;
                case 3:
                    backButtonSettings.onClick.Invoke();
                    break;
                case 4:
                    backButtonCredits.onClick.Invoke();
                    break;
            }
        }
    }
}
