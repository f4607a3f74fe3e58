/*
 * Runs a paged tutorial overlay. OpenTutorial locks the HUD's controls and shows one page, and
 * FlipPage moves between pages from buttons or from keys read in Update. UpdateTutorial runs after
 * every open and flip: it sets the Next and Previous buttons and turns the action bar, action
 * panel, fake units and ping wheel on for particular page indexes. currentPage persists between
 * openings, so a plain OpenTutorial resumes where the player left off. CloseTutorial hides
 * everything, unlocks controls and, on the first close only, shows the lift hint.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    [SerializeField]
    private GameObject[] pages = null;
    [SerializeField]
    private GameObject actionBar = null;
    [SerializeField]
    private GameObject actionPanel = null;
    [SerializeField]
    private GameObject controlPanel = null;
    [SerializeField]
    private GameObject fakeUnitsInRange = null;
    [SerializeField]
    private GameObject pingWheel = null;
    [SerializeField]
    private GameObject moveTutorial = null;
    [SerializeField]
    private GameObject liftTutorial = null;
    [SerializeField]
    private GameObject bridgeTutorial = null;
    [SerializeField]
    private Button prevButton = null;
    [SerializeField]
    private Button nextButton = null;

    /// <summary>
    /// Gates keyboard and mouse paging in Update; set by OpenTutorial and cleared by CloseTutorial.
    /// </summary>
    private bool tutorialActive = false;

    /// <summary>
    /// Index into pages of the page on show; it is kept after closing.
    /// </summary>
    private int currentPage = 0;
    /// <summary>
    /// Cleared after the first CloseTutorial, so the lift hint follows only that first close.
    /// </summary>
    private bool firstStart = true;

    /// <summary>
    /// True moves forward and false back; at either end, or forward where Next is disabled, the
    /// page stays put, but the buttons are still refreshed.
    /// </summary>
    public void FlipPage(bool direction)
    {
        if (direction)
        {
            if (currentPage + 1 < pages.Length && nextButton.interactable)
            {
                pages[currentPage].SetActive(false);
                pages[currentPage + 1].SetActive(true);
                currentPage += 1;
            }
        }
        else
        {
            if (currentPage - 1 >= 0)
            {
                pages[currentPage].SetActive(false);
                pages[currentPage - 1].SetActive(true);
                currentPage -= 1;
            }
        }
        UpdateTutorial();
    }

    /// <summary>
    /// Derives all page-dependent UI from currentPage alone; e.g. page 0 disables Previous and
    /// hides the action bar, and page 4 shows the fake units.
    /// </summary>
    private void UpdateTutorial()
    {
        if(currentPage + 1 < pages.Length)
        {
            nextButton.interactable = true;
        }
        else
        {
            nextButton.interactable = false;
        }
        if (currentPage - 1 >= 0)
        {
            prevButton.interactable = true;
        }
        else
        {
            prevButton.interactable = false;
        }
        if (currentPage < 2)
        {
            actionBar.SetActive(false);
        }
        else
        {
            actionBar.SetActive(true);
        }
        if(currentPage == 4)
        {
            fakeUnitsInRange.SetActive(true);
        }
        else
        {
            fakeUnitsInRange.SetActive(false);
        }
        if (currentPage == 5)
        {
            actionPanel.SetActive(true);
        }
        else
        {
            actionPanel.SetActive(false);
        }
        // Runs after Next is set from the page count, so on page 7 with one player it overrides
        // that. FlipPage checks nextButton.interactable, so key presses can't move past this page
        // either.
        if(currentPage == 7 && GameManager.PlayerCount == 1)
        {
            nextButton.interactable = false;
        }
        if (currentPage == 8)
        {
            pingWheel.SetActive(true);
        }
        else
        {
            pingWheel.SetActive(false);
        }
    }

    public void OpenTutorial(int page = -1)
    {
        IngameHUD.instance.LockControls(true);
        IngameHUD.instance.LockKeyControls(true);

        tutorialActive = true;
        controlPanel.SetActive(true);
        // -1, or any page at or beyond pages.Length, reopens the remembered currentPage; e.g.
        // OpenTutorial(3) with nine pages shows page 3 and makes it current.
        if (page == -1 || pages.Length <= page)
        {
            pages[currentPage].SetActive(true);
        }
        else
        {
            pages[page].SetActive(true);
            currentPage = page;
        }
        UpdateTutorial();
    }

    public void CloseTutorial()
    {
        foreach(GameObject g in pages)
        {
            g.SetActive(false);
        }

        controlPanel.SetActive(false);
        // The action bar is turned back on, since UpdateTutorial hides it on the first two pages.
        actionBar.SetActive(true);
        actionPanel.SetActive(false);
        pingWheel.SetActive(false);
        tutorialActive = false;

        IngameHUD.instance.LockControls(false);
        IngameHUD.instance.LockKeyControls(false);
        if (firstStart)
        {
            ShowLiftTutorial(true);
        }
        firstStart = false;
    }

    private void Update()
    {
        if (tutorialActive)
        {
            // The back inputs are tested first because Input.anyKeyDown is also true for them and
            // for mouse buttons; otherwise a left arrow or right click would page forward.
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A) || Input.GetMouseButtonDown(1))
            {
                FlipPage(false);
            }
            else if (Input.anyKeyDown || Input.GetMouseButtonDown(0))
            {
                FlipPage(true);
            }
        }
    }

    public void ShowMoveTutorial(bool show)
    {
        moveTutorial.SetActive(show);
    }

    public void ShowLiftTutorial(bool show)
    {
        // Hides the move hint first, then shows or hides the lift hint and the climb guide of the
        // first TutorialMove found in the scene, if there is one.
        ShowMoveTutorial(false);

        liftTutorial.SetActive(show);

        if(FindObjectOfType<TutorialMove>())
        FindObjectOfType<TutorialMove>().SetClimbGuides(show);
    }

    internal void ShowBridgeTutorial(bool show)
    {
       bridgeTutorial.SetActive(show);
    }
}
