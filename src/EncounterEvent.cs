/*
 * Level event that hides the HUD and pans the camera to its own position and back; triggering it
 * starts battle music only when the game was not already in battle state.
 */
using UnityEngine;

public class EncounterEvent : LevelEvent
{
    void Awake()
    {
        hideHUD = true;
        panBack = true;
        cameraPan = true;
        panToPosition = this.transform.position;
    }
    public override void TriggerEvent()
    {
        base.TriggerEvent();
        if (!GameManager.Instance.battleState)
            AudioManager.instance.PlayMusic(MUSIC_CUE.BATTLE);
        GameManager.Instance.battleState = true;
    }
}
