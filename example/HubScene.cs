/*
 * Builds the hub (lobby) scene from code and registers the networked player prefab it uses.
 * RegisterResources must run before anything loads "NetworkPlayer". Build creates an AudioManager
 * first, since the lobby buttons carry ButtonHandler. It then lines up four hero models and builds
 * two player slots and the lobby controls. Every control is wired straight to the one HubManager
 * created here.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

/// <summary>Scene 2 "Hub", the lobby, and the networked player prefab.</summary>
public static class HubScene
{
    /// <summary>Registers "NetworkPlayer": PhotonView, HubPlayer and a disabled IngamePlayer.</summary>
    public static void RegisterResources()
    {
        Engine.RegisterResource("NetworkPlayer", () =>
        {
            GameObject go = new GameObject("NetworkPlayer");
            go.tag = "NetworkPlayer";
            go.AddComponent<PhotonView>();
            go.AddComponent<HubPlayer>();
            // The in-game component starts disabled, so a fresh instance runs HubPlayer and leaves
            // IngamePlayer idle.
            go.AddComponent<IngamePlayer>().enabled = false;
            return go;
        });
    }

    /// <summary>Scene 2: HubManager, the lobby units, the two player slots and the lobby controls.</summary>
    public static void Build()
    {
        MenuScenes.BuildAudioManager(null);
        HubManager hub = new GameObject("HubManager").AddComponent<HubManager>();
        string[] heroes = { "Tyrone", "Gideon", "Lilith", "Nathan" };
        HubUnit[] units = new HubUnit[heroes.Length];
        for (int i = 0; i < heroes.Length; i++)
        {
            GameObject model = new GameObject("Hub" + heroes[i]);
            // Models are spaced along x at z = 4: indices 0 to 3 give x = 2, 4, 6 and 8.
            model.transform.position = new Vector3(2 + 2 * i, 0, 4);
            model.AddComponent<Animator>();
            // The cue name comes from the lowered hero name: "Tyrone" gives "vo_tyrone_pick",
            // played on the Voice bus.
            model.AddComponent<SECTR_AudioSource>().Cue = MenuScenes.Cue("vo_" + heroes[i].ToLower() + "_pick", "Voice");
            // The index is cast to UNIT_TYPE, so the order of the heroes array decides each
            // model's type and must stay aligned with that enum.
            units[i] = Inspector.Set(model.AddComponent<HubUnit>(), "type", (UNIT_TYPE)i);
        }
        Inspector.Set(hub, "hubUnits", units);

        Transform canvas = MenuScenes.Ui("HubCanvas", null).transform;
        for (int n = 1; n <= 2; n++)
        {
            GameObject slot = MenuScenes.Ui("Player" + n + "Slot", canvas);
            slot.tag = "HubPlayer" + n;
            MenuScenes.Img("Player" + n + "Frame", slot.transform, "player_frame");
            MenuScenes.Label("Player" + n + "Name", slot.transform, "");
            // The second slot's contents show when the second player's name arrives.
            if (n == 2)
                foreach (Transform t in slot.transform) t.gameObject.SetActive(false);
        }
        for (int i = 0; i < heroes.Length; i++)
        {
            // The copy is needed because the lambda captures a variable. Capturing the shared loop
            // counter would give 4 by the time any button is clicked, so every button would call
            // PickCharacter(4).
            int type = i;
            MenuScenes.Btn(heroes[i], canvas).onClick.AddListener(() => hub.PickCharacter(type));
        }
        MenuScenes.Drop("Mission", canvas, hub.ChooseMission, "Mission 1");
        MenuScenes.Drop("Difficulty", canvas, hub.ChooseDifficulty, "Casual", "Operator", "Veteran", "Impossible");
        Toggle coop = new GameObject("CoopMovement", typeof(Toggle)).GetComponent<Toggle>();
        coop.transform.SetParent(canvas, false);
        coop.isOn = false;
        coop.onValueChanged.AddListener(hub.ChooseMovement);
        MenuScenes.Btn("Ready", canvas).onClick.AddListener(hub.ToggleReady);
    }
}
