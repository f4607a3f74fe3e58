/*
 * A central audio hub reached through a static instance. On Awake it makes sure a SECTR audio
 * system is on the same object, routes it to the master bus, and looks for a dialogue source in
 * the children if none was set. Its methods set a cue on the dialogue or UI point source and play
 * it, or start a music cue.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AudioManager : MonoBehaviour {
    private SECTR_AudioSystem audioSystem;
    [SerializeField] private SECTR_AudioBus masterBus;
    [SerializeField] private MusicContainer music;

    public SECTR_PointSource dialoguePlayer;
    public SECTR_PointSource UIPlayer;

    public static AudioManager instance;
    public UIAudioContainer UIAudio;
    public SFXContainer sfx;
    private UnityEvent m_MyEvent;

    private void Awake() {
        // The first instance to wake keeps the static reference; later instances still set up
        // their own audio system.
        if (!instance) {
            instance = this;
        }
        if (GetComponent<SECTR_AudioSystem>()) {
            this.audioSystem = GetComponent<SECTR_AudioSystem>();
        }
        else {
            this.audioSystem = gameObject.AddComponent<SECTR_AudioSystem>();
        }

        this.audioSystem.MasterBus = this.masterBus;

        if (!dialoguePlayer) {
            print("dialoguePlayer not set, trying to find");
            dialoguePlayer = GetComponentInChildren<SECTR_PointSource>();
        }
    }

    public void PlayMusic(MUSIC_CUE cue) {
        SECTR_AudioSystem.PlayMusic(this.music.GetCue(cue));
    }

    public void PlayVocal(SECTR_AudioCue cue) {
        if (this.dialoguePlayer) {
            this.dialoguePlayer.Cue = cue;
            this.dialoguePlayer.Play();
        }
    }

    public void PlayPingSound() {
        // Each UI sound does nothing when no UI source is assigned. All UI sounds share one
        // source, so each one sets its own cue on that source before playing.
        if (this.UIPlayer) {
            this.UIPlayer.Cue = this.sfx.ping;
            this.UIPlayer.Play();
        }
    }

    public void PlayButtonHover() {
        if (this.UIPlayer) {
            this.UIPlayer.Cue = this.UIAudio.buttonHover;
            this.UIPlayer.Play();
        }
    }

    public void PlayButtonClick() {
        if (this.UIPlayer) {
            this.UIPlayer.Cue = this.UIAudio.buttonClick;
            this.UIPlayer.Play();
        }
    }
}
