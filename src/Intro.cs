/*
 * Plays the intro video while the main menu scene loads in the background with activation held
 * back, and lets it activate once the video ends or the player skips. Skipping means holding
 * TriggerAction or Cancel for timeToTriggerSkip seconds; releasing resets the count. Both paths
 * set introEnd, which stops Update and releases LoadAsync.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class Intro : MonoBehaviour
{
    [SerializeField]
    private VideoPlayer videoPlayer;

    [SerializeField]
    private float timeToTriggerSkip = 3;

    [SerializeField]
    private GameObject skipIndicator;
    [SerializeField]
    private Image skipIndicatorProgress;

    private bool introEnd = false;

    private float triggerTimePressed;

    // Start is called before the first frame update
    void Start()
    {
        triggerTimePressed = timeToTriggerSkip;

        if (videoPlayer == null)
            videoPlayer = this.GetComponent<VideoPlayer>();

        videoPlayer.loopPointReached += EndReached;
        videoPlayer.Play();

        StartCoroutine(LoadAsync());
    }

    IEnumerator LoadAsync()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Mainmenu");
        // With activation held back the load does not report done, so in practice the loop waits
        // for introEnd before letting the menu scene activate.
        asyncLoad.allowSceneActivation = false;

        while (!asyncLoad.isDone && !introEnd)
        {
            yield return null;
        }

        asyncLoad.allowSceneActivation = true;
    }

    void EndReached(UnityEngine.Video.VideoPlayer vp)
    {
        introEnd = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (introEnd)
            return;

        if (Input.GetButton("TriggerAction") || Input.GetButton("Cancel"))
        {
            triggerTimePressed -= Time.deltaTime;
            // Clamped to zero because the skip test below checks for exactly zero.
            if (triggerTimePressed < 0)
            {
                triggerTimePressed = 0;
            }

            skipIndicator.GetComponent<Animator>().SetBool("Highlighted", true);
        }
        else
        {
            triggerTimePressed = timeToTriggerSkip;
            skipIndicator.GetComponent<Animator>().SetBool("Highlighted", false);
        }
        // The fill drains while the button is held: with 3 seconds to skip, 1.5 seconds held
        // leaves a fill of 0.5.
        skipIndicatorProgress.fillAmount = triggerTimePressed / timeToTriggerSkip;

        if (triggerTimePressed == 0)
        {
            introEnd = true;
        }
    }
}
