/*
 * A trigger zone that reacts once, to the first qualifying unit that enters it, and advances the
 * in-level tutorial through IngameHUD according to type. A MOVE zone closes the move hint and
 * opens the paged tutorial, and a CLIMB zone closes the climb hint. A BRIDGE zone shows or clears
 * the bridge hint depending on where the unit is. The public setters show and hide the guide
 * objects for callers elsewhere.
 */
using UnityEngine;

public class TutorialMove : MonoBehaviour
{
    public TutorialType type;
    public GameObject mouseGuide;
    public GameObject climbGuide;
    public GameObject bridgeGuide;
    public GameObject healGuide;
    public bool hasToBeOwnUnit = false;

    /// <summary>
    /// Set after the first accepted unit, so later entries do nothing.
    /// </summary>
    private bool activated = false;

    public enum TutorialType
    {
        MOVE,
        CLIMB,
        BRIDGE
    };
    public void SetClimbGuides(bool show)
    {
        climbGuide.SetActive(show);
    }
    public void SetMoveGuides(bool show)
    {
        mouseGuide.SetActive(show);
    }


    public void SetHealGuides(bool show)
    {
        healGuide.SetActive(show);
    }

    public void SetBridgeGuide(bool show)
    {
        bridgeGuide.SetActive(show);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (activated)
            return;
        // A collider without a Unit doesn't use up the zone; neither does an Enemy, nor, when
        // hasToBeOwnUnit is set, a unit the local player doesn't own.
        if (other.gameObject.GetComponent<Unit>())
        {
            if (hasToBeOwnUnit && other.gameObject.GetComponent<Unit>().owner != GameManager.GetLocalPlayerInstance().playerNumber)
                return;
            if (!other.gameObject.GetComponent<Enemy>())
            {
                switch (type)
                {
                    case TutorialType.MOVE:
                        IngameHUD.instance.ShowMoveTutorial(false);
                        IngameHUD.instance.OpenTutorial();
                        break;
                    case TutorialType.CLIMB:
                        IngameHUD.instance.ShowClimbTutorial(false);
                        break;
                    case TutorialType.BRIDGE:
                        // A unit at z 19 or below only clears the hints. One further on shows the
                        // bridge hint and guide, and KillTut clears them eight seconds later.
                        // Either way the break leaves the switch and the zone is spent.
                        if (other.gameObject.transform.position.z <= 19)
                        {
                            IngameHUD.instance.ShowClimbTutorial(false);
                            IngameHUD.instance.ShowBridgeTutorial(false);
                            bridgeGuide.SetActive(false);
                            break;
                        }
                        IngameHUD.instance.ShowClimbTutorial(false);
                        IngameHUD.instance.ShowBridgeTutorial(true);
                        bridgeGuide.SetActive(true);
                        Invoke("KillTut", 8);
                        break;
                }
                activated = true;
            }
        }
    }

    void KillTut()
    {
        IngameHUD.instance.ShowClimbTutorial(false);
        IngameHUD.instance.ShowBridgeTutorial(false);
        bridgeGuide.SetActive(false);
    }
}
