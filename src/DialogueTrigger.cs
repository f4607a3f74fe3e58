/*
 * A dialogue asset whose custom code shows the in-game HUD's movement tutorial.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New DialogueTrigger", menuName = "Resolve/DialogueTrigger")]
public class DialogueTrigger : Dialogue
{
    public override void CustomCode()
    {
        IngameHUD.instance.ShowMoveTutorial(true);
    }
}
