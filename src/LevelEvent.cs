/*
 * Scripted level event that starts only once: it optionally hides the HUD, locks controls and pans
 * the camera, then shows its dialogue lines one after another, or with none waits additionalWait
 * seconds. Holding any key or the left mouse button for timeToTriggerSkip seconds skips it. Ending
 * completes the linked objective, pans back if panBack is set, restores HUD and controls, rechecks
 * the mission's objectives and invokes triggeredEvents.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelEvent : MonoBehaviour
{
    [SerializeField]
    private float timeToTriggerSkip = 1.7f;


    public UnityEvent triggeredEvents;

    #region camera 
    public bool hideHUD;
    public bool lockControls;

    public bool cameraPan;
    public bool cameraPanHeight;

    public bool panBack;
    public Vector3 panToPosition;
    public int panToHeightLevel;
    #endregion

    #region dialogue
    public float additionalWait;
    public Objective completesObjective;

    public Dialogue[] dialogue;
    private int currentDialogue;

    private Vector3 currentCamPos;
    private int currentCamHeight;

    private bool eventStarted;
    private bool eventEnded;

    GameObject skipIndicator;
    Image skipIndicatorProgress;

    private float triggerTimePressed;
    #endregion

    public virtual void TriggerEvent()
    {
        if (eventStarted) return;

        skipIndicator = Instantiate(Resources.Load("Utillitys/MouseSkipIndicator")) as GameObject;
        // The second Image under the indicator prefab serves as the progress fill.
        skipIndicatorProgress = skipIndicator.GetComponentsInChildren<Image>()[1];

        eventStarted = true;

        IngameHUD.instance.currentEvent = this;
        // Camera position and height are saved here so CancelEvent can pan back to them.
        currentCamPos = CameraController.instance.GetBody();
        currentCamHeight = CameraController.instance.currentCam;

        if (hideHUD)
            IngameHUD.instance.ShowHUD(false);

        if (lockControls)
            IngameHUD.instance.LockControls(lockControls);

        if (cameraPan)
        {
            // Board coordinates take the position's x, then z, then y, truncated to integers:
            // (4.7, 2, 9.1) becomes (4, 9, 2).
            int[] coordinate = { (int)panToPosition.x, (int)panToPosition.z, (int)panToPosition.y };
            CameraController.instance.PanToTile(Board.GetTileAtCoordinate(coordinate));
        }
        if (cameraPanHeight)
        {
            CameraController.instance.MoveToHeight(panToHeightLevel);
        }

        if (dialogue != null && dialogue.Length != 0)
        {
            StartCoroutine(Dialogue());
        }
        else
        {
            // Without dialogue the objective completes at once and CancelEvent is scheduled by
            // name after additionalWait; a skip before then ends the event first, so the late call
            // does nothing.
            if (completesObjective != null)
                completesObjective.SetCompleted();

            Invoke("CancelEvent", additionalWait);
        }
    }

    IEnumerator Dialogue()
    {
        IngameHUD.instance.ShowDialogue(dialogue[currentDialogue]);
        dialogue[currentDialogue].CustomCode();

        yield return new WaitForSeconds(dialogue[currentDialogue].secondsDuration);

        IngameHUD.instance.HideDialogue();
        // Each line starts a fresh coroutine for the next, so StopAllCoroutines halts the whole
        // chain. Lines of 2 and 3 seconds with additionalWait 1 end the event about 6 seconds
        // after it starts.
        if (dialogue.Length > currentDialogue + 1)
        {
            currentDialogue++;
            StartCoroutine(Dialogue());
        }
        else if (additionalWait > 0)
        {
            yield return new WaitForSeconds(additionalWait);
            CancelEvent();
        }
        else
        {
            CancelEvent();
        }
    }


    /// <summary>
    /// Shared end path for the natural finish and the skip; it runs once.
    /// </summary>
    public void CancelEvent()
    {
        if (eventEnded) return;
        eventEnded = true;
        if (IngameHUD.instance.currentEvent == this) IngameHUD.instance.currentEvent = null;
        IngameHUD.instance.initialized = true;
        if (completesObjective != null)
            completesObjective.SetCompleted();

        Destroy(skipIndicator.gameObject);

        while (currentDialogue + 1 < dialogue.Length)
        {
            currentDialogue++;
            dialogue[currentDialogue].CustomCode();
        }

        if(panBack)
        {
            CameraController.instance.PanToPosition(currentCamPos);
            CameraController.instance.MoveToHeight(currentCamHeight); 
        }

        StopAllCoroutines();
        IngameHUD.instance.HideDialogue();
        IngameHUD.instance.ShowHUD(true);
        FindObjectOfType<Mission>().CheckObjectives();
        IngameHUD.instance.LockControls(false);
        triggeredEvents.Invoke();
    }

    void Update()
    {
        if (!eventStarted || eventEnded)
            return;

        // Progress rises while input is held and resets on release: with the 1.7 second default,
        // 0.85 seconds held shows a fill of 0.5.
        if(Input.anyKey || Input.GetMouseButton(0))
        {
            triggerTimePressed += Time.deltaTime;
        }
        else
        {
            triggerTimePressed = 0;
        }

        if(skipIndicatorProgress != null)
        {
            skipIndicatorProgress.fillAmount = triggerTimePressed / timeToTriggerSkip;
        }

        if(triggerTimePressed >= timeToTriggerSkip)
        {
            StopAllCoroutines();
            CancelEvent();
            eventEnded = true;
        }
    }
}
