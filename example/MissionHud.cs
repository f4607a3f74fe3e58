/*
 * Builds the mission HUD from code. Build lays out a canvas whose first child holds the in-game
 * controls, creates windows and reusable prefabs, then injects every reference into IngameHUD,
 * Tutorial and the panel components through Inspector.Set. Prefabs and the portrait container are
 * not placed in the scene. Asset registers a factory under a resource path the first time, then
 * loads from that path, so each path has one shared template. BuildUnitFlag is called per unit and
 * reuses the same status icon prefab as the hero panels. Build needs an object named
 * "Event_Briefing" in the scene, and works with or without a CameraController.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The mission scene's HUD: IngameHUD with its panels, bars, windows and prefabs, and the unit flag.
/// </summary>
public static class MissionHud
{
    /// <summary>The HUD canvas: child 0 holds the controls IngameHUD turns on at Setup.</summary>
    public static void Build()
    {
        GameObject root = MenuScenes.Ui("HUD", null);
        IngameHUD hud = root.AddComponent<IngameHUD>();
        Tutorial tutorial = root.AddComponent<Tutorial>();
        // One portrait container is shared by the selected panel, both panel prefabs and the
        // dialogue window.
        UnitSpriteContainer sprites = Sprites();

        // HUDControls is the first child created under the root, which makes it child 0 as the
        // class summary expects.
        Transform controls = MenuScenes.Ui("HUDControls", root.transform).transform;
        GameObject topDown = MenuScenes.Ui("TopDownElements", controls);
        GameObject topButtons = MenuScenes.Ui("TopButtons", topDown.transform);
        Btn("CamRotateLeftButton", topButtons.transform, "<", hud.ButtonTurnCamLeft);
        Btn("CamRotateRightButton", topButtons.transform, ">", hud.ButtonTurnCamRight);
        Btn("CamZoomInButton", topButtons.transform, "+", hud.ButtonCamZoomIn);
        Btn("CamZoomOutButton", topButtons.transform, "-", hud.ButtonCamZoomOut);
        // Pan buttons are added only when a CameraController already exists in the scene. Each
        // press moves it 10 units, negative for left and down.
        CameraController cam = UnityEngine.Object.FindObjectOfType<CameraController>();
        if (cam != null)
        {
            Btn("CamPanLeftButton", topButtons.transform, "Left", () => cam.MoveX(-10f));
            Btn("CamPanRightButton", topButtons.transform, "Right", () => cam.MoveX(10f));
            Btn("CamPanUpButton", topButtons.transform, "Up", () => cam.MoveZ(10f));
            Btn("CamPanDownButton", topButtons.transform, "Down", () => cam.MoveZ(-10f));
        }
        GameObject panelsOwn = MenuScenes.Ui("UnitPanelsOwn", topDown.transform);
        GameObject panelsOthers = MenuScenes.Ui("UnitPanelsOthers", topDown.transform);
        TextMeshProUGUI otherName = Tmp("OtherPlayerName", panelsOthers.transform);
        // The selected-unit panel is placed in the scene, while the own and other panels further
        // down are only stored as prefabs.
        HUDUnitElement selected = UnitPanel("SelectedUnitPanel", topDown.transform, sprites, false);
        Button endTurn = Btn("EndTurnButton", topDown.transform, "End Turn", hud.ButtonCheckEndTurn);

        GameObject actionBar = MenuScenes.Ui("ActionBar", controls);
        ActionPanel actionPanel = BuildActionPanel(controls, hud);
        GameObject unitsInRange = MenuScenes.Ui("UnitsInRange", controls);
        // The out parameter returns the InputField component for IngameHUD; Chat itself receives
        // the field's GameObject.
        GameObject chat = BuildChat(controls, out InputField chatInput);
        GameObject pingWheel = BuildPingWheel(controls);
        // The turn, win and lose feedback objects all start hidden until the HUD shows them.
        GameObject turnEnd = Tmp("TurnEndFeedback", controls, "Waiting for other players").gameObject;
        turnEnd.SetActive(false);
        GameObject turnChange = Img("TurnChangeEffect", controls, "TurnChange").gameObject;
        turnChange.AddComponent<Animator>();
        turnChange.SetActive(false);
        GameObject win = Tmp("WinScreen", controls, "Mission complete").gameObject;
        win.SetActive(false);
        GameObject lose = Tmp("LoseScreen", controls, "Mission failed").gameObject;
        lose.SetActive(false);

        // Outside child 0: objectives are listed at Awake, while the controls are still off.
        GameObject objectives = MenuScenes.Ui("ObjectivesInfo", root.transform);
        BuildTutorial(root.transform, tutorial, actionBar, actionPanel.gameObject, pingWheel);
        // The HUD has its own settings window. Its back button goes on child 0, the settings
        // panel, and the whole window starts inactive.
        SettingsMenu settings = MenuScenes.BuildSettingsMenu(root.transform);
        settings.type = WINDOW_TYPE.SETTINGS;
        Btn("SettingsBackButton", settings.transform.GetChild(0), "Back", settings.CloseMenu);
        settings.gameObject.SetActive(false);

        Inspector.Set(hud, "topDownElements", topDown);
        Inspector.Set(hud, "objectivesInfo", objectives);
        // GameObject.Find returns null when no active object has this name, and calling
        // GetComponent on that null then throws. The briefing event must therefore exist and be
        // active before Build runs.
        Inspector.Set(hud, "dialogueEvent", GameObject.Find("Event_Briefing").GetComponent<LevelEvent>());
        Inspector.Set(hud, "objectivePrefab", ObjectiveLine());
        Inspector.Set(hud, "topButtons", topButtons);
        // The two panel prefabs differ only in the other flag, which adds a player name text. Each
        // has its own resource path, so both templates coexist.
        Inspector.Set(hud, "unitInfoPanelOwnPrefab", Prefab("HUD/UnitPanelOwn", () => UnitPanel("UnitPanelOwn", null, sprites, false).gameObject).GetComponent<HUDUnitElement>());
        Inspector.Set(hud, "unitInfoPanelOtherPrefab", Prefab("HUD/UnitPanelOther", () => UnitPanel("UnitPanelOther", null, sprites, true).gameObject).GetComponent<HUDUnitElement>());
        Inspector.Set(hud, "unitInfoPanelSelected", selected);
        Inspector.Set(hud, "unitInfoPanelsOwn", panelsOwn);
        Inspector.Set(hud, "unitInfoPanelsOthers", panelsOthers);
        Inspector.Set(hud, "otherPlayerNameText", otherName);
        Inspector.Set(hud, "actionBar", actionBar);
        // Both button prefabs come from one builder and differ only in name and path:
        // "HUD/ActionButton" and "HUD/HeroActionButton".
        Inspector.Set(hud, "actionButtonPrefab", ActionButtonPrefab("ActionButton"));
        Inspector.Set(hud, "actionButtonHeroPrefab", ActionButtonPrefab("HeroActionButton"));
        // The action bar's parent is HUDControls, so the separation line becomes a sibling of the
        // action bar rather than a child of it.
        Inspector.Set(hud, "separationLine", Img("SeparationLine", actionBar.transform.parent).gameObject);
        Inspector.Set(hud, "actionPanel", actionPanel);
        Inspector.Set(hud, "unitsInRange", unitsInRange);
        Inspector.Set(hud, "unitInRangePrefab", UnitInRangePrefab());
        Inspector.Set(hud, "pingWheel", pingWheel);
        Inspector.Set(hud, "chat", chat);
        Inspector.Set(hud, "chatInputField", chatInput);
        Inspector.Set(hud, "escapeMenu", EscapeMenuPrefab());
        Inspector.Set(hud, "dialogueWindow", DialogueWindowPrefab(sprites));
        Inspector.Set(hud, "turnChangeEffect", turnChange);
        Inspector.Set(hud, "turnEndEffect", turnEnd);
        Inspector.Set(hud, "endturnButton", endTurn);
        Inspector.Set(hud, "toolTipPrefab", TooltipPrefab());
        Inspector.Set(hud, "winScreen", win);
        Inspector.Set(hud, "loseScreen", lose);
        Inspector.Set(hud, "tutorial", tutorial);
        Inspector.Set(hud, "settings", settings);
    }

    /// <summary>Portraits for the hero panels and the dialogue window.</summary>
    static UnitSpriteContainer Sprites() => Asset("HUD/UnitSpriteContainer", () =>
    {
        // Built in memory with one portrait per hero and one shared by all enemies.
        var c = ScriptableObject.CreateInstance<UnitSpriteContainer>();
        c.name = "UnitSpriteContainer";
        c.portraitTyrone = new Sprite("PortraitTyrone");
        c.portraitGideon = new Sprite("PortraitGideon");
        c.portraitLilith = new Sprite("PortraitLilith");
        c.portraitNathan = new Sprite("PortraitNathan");
        c.portraitEnemy = new Sprite("PortraitEnemy");
        return c;
    });

    /// <summary>A hero panel (HUDUnitElement): portrait, names, resolve, action points, effects; a click selects.</summary>
    static HUDUnitElement UnitPanel(string name, Transform parent, UnitSpriteContainer sprites, bool other)
    {
        // The background image is itself the button. With a null parent, as in the prefab
        // builders, the panel stays unparented.
        Image bg = Img(name, parent);
        Button button = bg.gameObject.AddComponent<Button>();
        bg.gameObject.AddComponent<ButtonHandler>();
        HUDUnitElement e = bg.gameObject.AddComponent<HUDUnitElement>();
        button.onClick.AddListener(e.ButtonUnitSelect);
        Transform t = bg.transform;
        e.sprites = sprites;
        e.portrait = Img("Portrait", t);
        e.unitName = Tmp("UnitName", t);
        // Only panels for the other player get a PlayerName text; on the others playerName stays
        // unset.
        if (other) e.playerName = Tmp("PlayerName", t);
        Inspector.Set(e, "resolveBar", Img("ResolveBar", t));
        Inspector.Set(e, "resolveText", Tmp("Resolve", t));
        Inspector.Set(e, "actionPointsText", Tmp("ActionPoints", t));
        Inspector.Set(e, "statusEffectBar", MenuScenes.Ui("Effects", t).transform);
        // Hero panels and unit flags share the status icon prefab at "HUD/StatusEffectIcon".
        Inspector.Set(e, "statusEffectPrefab", StatusEffectIcon());
        return e;
    }

    /// <summary>Prefab: an objective line, a toggle ticked when met.</summary>
    static GameObject ObjectiveLine() => Prefab("HUD/Objective", () =>
    {
        GameObject go = new GameObject("Objective");
        Toggle toggle = go.AddComponent<Toggle>();
        // The toggle is display-only: it starts unticked, and interactable false keeps the player
        // from changing it.
        toggle.isOn = false;
        toggle.interactable = false;
        Tmp("ObjectiveText", go.transform);
        return go;
    });

    /// <summary>Prefab: an ability button of the action bar (icon, key number, cooldown overlay).</summary>
    static ActionButton ActionButtonPrefab(string name) => Prefab("HUD/" + name, () =>
    {
        Image bg = Img(name, null);
        Button button = bg.gameObject.AddComponent<Button>();
        bg.gameObject.AddComponent<ButtonHandler>();
        bg.gameObject.AddComponent<Animator>();
        ActionButton b = bg.gameObject.AddComponent<ActionButton>();
        button.onClick.AddListener(b.TriggerAction);
        Inspector.Set(b, "actionImage", Img("ActionIcon", bg.transform));
        // The key and cooldown labels use legacy Text through MenuScenes.Label, while most HUD
        // text is TextMeshPro; each type must match the ActionButton field it fills.
        Inspector.Set(b, "indexText", MenuScenes.Label("ActionKey", bg.transform, ""));
        Inspector.Set(b, "cooldownImage", Img("CooldownOverlay", bg.transform));
        Inspector.Set(b, "cooldownText", MenuScenes.Label("CooldownTurns", bg.transform, ""));
        return bg.gameObject;
    }).GetComponent<ActionButton>();

    /// <summary>Prefab: an enemy in range with the hit chance; a click targets it.</summary>
    static UnitInRangeButton UnitInRangePrefab() => Prefab("HUD/UnitInRangeButton", () =>
    {
        Image bg = Img("UnitInRangeButton", null);
        Button button = bg.gameObject.AddComponent<Button>();
        bg.gameObject.AddComponent<ButtonHandler>();
        UnitInRangeButton b = bg.gameObject.AddComponent<UnitInRangeButton>();
        button.onClick.AddListener(b.TriggerAttack);
        Inspector.Set(b, "icon", Img("EnemyIcon", bg.transform));
        Inspector.Set(b, "coopIndicator", Img("CoopIndicator", bg.transform, "CoopIcon"));
        Inspector.Set(b, "hitChanceText", Tmp("HitChance", bg.transform));
        // Two sprites are stored on the button, one for ordinary enemies and one for priests,
        // besides the icon image that shows one of them.
        Inspector.Set(b, "enemyIcon", new Sprite("EnemyIcon"));
        Inspector.Set(b, "enemyPriestIcon", new Sprite("PriestIcon"));
        return bg.gameObject;
    }).GetComponent<UnitInRangeButton>();

    /// <summary>The attack / ability panel: fire and team attack buttons, stats, detail rows.</summary>
    static ActionPanel BuildActionPanel(Transform parent, IngameHUD hud)
    {
        GameObject go = Img("ActionPanel", parent).gameObject;
        ActionPanel p = go.AddComponent<ActionPanel>();
        Transform t = go.transform;
        GameObject combo = MenuScenes.Ui("ComboIcons", t);
        // Four combo icons, ComboIcon1 to ComboIcon4, all with the same sprite.
        for (int i = 1; i <= 4; i++) Img("ComboIcon" + i, combo.transform, "ComboIcon");
        GameObject heroButtons = MenuScenes.Ui("HeroButtons", t);
        Button fire = Btn("FireButton", heroButtons.transform, "Fire Weapon", p.TriggerAttack);
        Button team = Btn("TeamAttackButton", heroButtons.transform, "Team Attack", p.TriggerAttackCombo);
        Btn("CloseActionPanelButton", t, "X", hud.CloseActionPanelButton);
        GameObject description = MenuScenes.Ui("Description", t);
        Tmp("DescriptionText", description.transform);
        GameObject main = MenuScenes.Ui("MainAttackStats", t);
        GameObject crit = MenuScenes.Ui("MainCritStats", t);
        // The left and right groups are handed over twice: as objects to show or hide, and as
        // transforms under which detail rows are placed.
        GameObject left = MenuScenes.Ui("HitDetails", t);
        GameObject right = MenuScenes.Ui("DamageDetails", t);
        Inspector.Set(p, "comboIcons", combo);
        Inspector.Set(p, "heroButtons", heroButtons);
        Inspector.Set(p, "attackButton", fire.gameObject);
        Inspector.Set(p, "comboButton", team.gameObject);
        Inspector.Set(p, "description", description);
        Inspector.Set(p, "leftDetailGroup", left);
        Inspector.Set(p, "rightDetailGroup", right);
        Inspector.Set(p, "hitDetailTransform", left.transform);
        Inspector.Set(p, "damageDetailTransform", right.transform);
        Inspector.Set(p, "detailStatPrefab", DetailStatPrefab());
        Inspector.Set(p, "mainAttackStats", main);
        Inspector.Set(p, "hitChanceText", Tmp("HitChance", main.transform));
        Inspector.Set(p, "damageText", Tmp("Damage", main.transform));
        Inspector.Set(p, "mainCritStats", crit);
        Inspector.Set(p, "critChanceText", Tmp("CritChance", crit.transform));
        Inspector.Set(p, "critDamageText", Tmp("CritDamage", crit.transform));
        // The panel is deactivated only after its references are set, so it starts hidden but
        // fully wired.
        go.SetActive(false);
        return p;
    }

    /// <summary>Prefab: one row of the hit / damage breakdown.</summary>
    static DetailStat DetailStatPrefab() => Prefab("HUD/DetailStat", () =>
    {
        GameObject go = MenuScenes.Ui("DetailStat", null);
        DetailStat d = go.AddComponent<DetailStat>();
        d.statName = Tmp("StatName", go.transform);
        d.statValue = Tmp("StatValue", go.transform);
        return go;
    }).GetComponent<DetailStat>();

    /// <summary>The chat: message lines under its content, the input field sends on end of edit.</summary>
    static GameObject BuildChat(Transform parent, out InputField input)
    {
        GameObject go = MenuScenes.Ui("Chat", parent);
        // The PhotonView gives the chat object an identity on the Photon network.
        go.AddComponent<Photon.Pun.PhotonView>();
        Chat chat = go.AddComponent<Chat>();
        GameObject content = MenuScenes.Ui("ChatContent", go.transform);
        // The input is created without a parent and moved under the chat after its InputField is
        // added.
        GameObject field = new GameObject("ChatInput");
        input = field.AddComponent<InputField>();
        field.transform.SetParent(go.transform, false);
        // onEndEdit passes the field's text to SendTextToChat whenever editing ends.
        input.onEndEdit.AddListener(chat.SendTextToChat);
        Inspector.Set(chat, "content", content);
        Inspector.Set(chat, "inputfield", field);
        return go;
    }

    /// <summary>The ping wheel: hovering or clicking a slot chooses its ping type (1 attack .. 4 go).</summary>
    static GameObject BuildPingWheel(Transform parent)
    {
        GameObject go = MenuScenes.Ui("PingWheel", parent);
        PingWheel wheel = go.AddComponent<PingWheel>();
        string[] slots = { "PingAttackSlot", "PingDangerSlot", "PingCoopSlot", "PingGoSlot" };
        for (int i = 0; i < slots.Length; i++)
        {
            // Ping types are 1-based: slot 0 gives type 1 (attack) and slot 3 gives type 4 (go).
            // Copying into type gives each closure its own value instead of the shared loop
            // counter.
            int type = i + 1;
            Button slot = Btn(slots[i], go.transform, null, () => wheel.SetPing(type));
            EventTrigger trigger = slot.gameObject.AddComponent<EventTrigger>();
            // Hovering already selects the slot's type, so a click only repeats SetPing with the
            // same value.
            trigger.triggers.Add(Entry(EventTriggerType.PointerEnter, d => wheel.SetPing(type)));
        }
        // The wheel starts hidden; the HUD and the tutorial both hold references to it.
        go.SetActive(false);
        return go;
    }

    /// <summary>The tutorial's pages and buttons (Tutorial sits on the HUD root), and the move / lift / bridge hints.</summary>
    static void BuildTutorial(Transform root, Tutorial tutorial, GameObject actionBar, GameObject actionPanel, GameObject pingWheel)
    {
        GameObject panel = Img("TutorialPanel", root).gameObject;
        string[] titles = { "Camera", "Selecting units", "Action bar", "Moving", "Enemies in range", "Attacking", "Team attack", "Ending the turn", "Ping" };
        GameObject[] pages = new GameObject[titles.Length];
        for (int i = 0; i < titles.Length; i++)
        {
            // Nine pages, TutorialPage1 to TutorialPage9, each labelled with its title; all start
            // hidden, and Tutorial receives them in this order.
            pages[i] = Tmp("TutorialPage" + (i + 1), panel.transform, titles[i]).gameObject;
            pages[i].SetActive(false);
        }
        // This enemy icon lives inside the tutorial panel and is given to Tutorial as
        // fakeUnitsInRange.
        GameObject fakeInRange = Img("TutorialUnitsInRange", panel.transform, "EnemyIcon").gameObject;
        Inspector.Set(tutorial, "pages", pages);
        Inspector.Set(tutorial, "actionBar", actionBar);
        Inspector.Set(tutorial, "actionPanel", actionPanel);
        Inspector.Set(tutorial, "controlPanel", panel);
        Inspector.Set(tutorial, "fakeUnitsInRange", fakeInRange);
        Inspector.Set(tutorial, "pingWheel", pingWheel);
        // Back and Next share FlipPage: false steps back and true steps forward.
        Inspector.Set(tutorial, "prevButton", Btn("TutorialPrevButton", panel.transform, "Back", () => tutorial.FlipPage(false)));
        Inspector.Set(tutorial, "nextButton", Btn("TutorialNextButton", panel.transform, "Next", () => tutorial.FlipPage(true)));
        Btn("TutorialCloseButton", panel.transform, "Close", tutorial.CloseTutorial);
        panel.SetActive(false);
        // The three hints sit directly under the HUD root, outside the panel, so they can be shown
        // while the panel is closed.
        Inspector.Set(tutorial, "moveTutorial", Hint("MoveTutorialHint", root, "Click a tile to move"));
        Inspector.Set(tutorial, "liftTutorial", Hint("LiftTutorialHint", root, "Use the lift to climb"));
        Inspector.Set(tutorial, "bridgeTutorial", Hint("BridgeTutorialHint", root, "Lilith can build a bridge"));
    }

    static GameObject Hint(string name, Transform parent, string text)
    {
        GameObject go = Tmp(name, parent, text).gameObject;
        go.SetActive(false);
        return go;
    }

    /// <summary>Prefab: the escape menu window (close, tutorial, settings, quit).</summary>
    static WindowEscape EscapeMenuPrefab() => Prefab("HUD/EscapeMenu", () =>
    {
        GameObject go = Img("EscapeMenu", null).gameObject;
        WindowEscape w = go.AddComponent<WindowEscape>();
        // The window type is set on the prefab, so every copy made from it carries ESCAPEMENU.
        w.type = WINDOW_TYPE.ESCAPEMENU;
        Btn("EscapeCloseButton", go.transform, "Resume", w.CloseMenu);
        Btn("EscapeTutorialButton", go.transform, "Tutorial", w.OpenTutorial);
        Btn("EscapeSettingsButton", go.transform, "Settings", w.OpenSettings);
        Btn("EscapeQuitButton", go.transform, "Quit", w.QuitGame);
        return go;
    }).GetComponent<WindowEscape>();

    /// <summary>Prefab: the dialogue window (portrait, speaker, typed text).</summary>
    static WindowDialogue DialogueWindowPrefab(UnitSpriteContainer sprites) => Prefab("HUD/DialogueWindow", () =>
    {
        GameObject go = Img("DialogueWindow", null).gameObject;
        WindowDialogue w = go.AddComponent<WindowDialogue>();
        // The dialogue window gets the same portrait container as the hero panels.
        Inspector.Set(w, "portraitSprites", sprites);
        w.portrait = Img("DialoguePortrait", go.transform);
        w.charName = Tmp("DialogueSpeaker", go.transform);
        w.dialogueText = Tmp("DialogueText", go.transform);
        return go;
    }).GetComponent<WindowDialogue>();

    /// <summary>Prefab: the tooltip box (its Animator fades it, so HideToolTip removes it).</summary>
    static GameObject TooltipPrefab() => Prefab("HUD/Tooltip", () =>
    {
        Image bg = Img("Tooltip", null);
        // The tooltip box is fixed at 300 by 100 units.
        bg.rectTransform.sizeDelta = new Vector2(300, 100);
        bg.gameObject.AddComponent<Animator>();
        Tmp("TooltipText", bg.transform);
        return bg.gameObject;
    });

    /// <summary>A unit's flag above its head: resolve, action points, effects, damage feedback.</summary>
    public static UnitFlag BuildUnitFlag(Transform parent)
    {
        GameObject go = MenuScenes.Ui("UnitFlag", parent);
        // The flag sits 2.5 units above its parent's origin, measured in the parent's local space.
        go.transform.localPosition = new Vector3(0, 2.5f, 0);
        go.AddComponent<Animator>();
        UnitFlag flag = go.AddComponent<UnitFlag>();
        Inspector.Set(flag, "statusEffectBar", MenuScenes.Ui("FlagEffects", go.transform).transform);
        Inspector.Set(flag, "statusEffectPrefab", StatusEffectIcon());
        Inspector.Set(flag, "resolveBar", Img("FlagResolveBar", go.transform));
        Inspector.Set(flag, "resolveText", Tmp("FlagResolve", go.transform));
        Inspector.Set(flag, "actionPointsText", Tmp("FlagActions", go.transform));
        Inspector.Set(flag, "damageFeedbackIcon", Img("FlagDamageIcon", go.transform));
        Inspector.Set(flag, "damageFeedbackText", Tmp("FlagDamage", go.transform));
        // The down icon starts visible, while the coop icon is hidden until the flag turns it on.
        Inspector.Set(flag, "downIcon", Img("FlagDownIcon", go.transform, "DownIcon"));
        Image coop = Img("FlagCoopIcon", go.transform, "CoopIcon");
        coop.gameObject.SetActive(false);
        Inspector.Set(flag, "coopIcon", coop);
        // Three feedback sprites cover a miss, a hit and a critical hit; they are stored for the
        // flag to show on its damage icon.
        Inspector.Set(flag, "missFeedbackIconSprite", new Sprite("MissIcon"));
        Inspector.Set(flag, "hitFeedbackIconSprite", new Sprite("HitIcon"));
        Inspector.Set(flag, "critHitFeedbackIconSprite", new Sprite("CritIcon"));
        return flag;
    }

    /// <summary>Prefab: a status effect icon with its Tooltip, shown on pointer enter, hidden on exit.</summary>
    static GameObject StatusEffectIcon() => Prefab("HUD/StatusEffectIcon", () =>
    {
        Image img = Img("StatusEffectIcon", null);
        Tooltip tip = img.gameObject.AddComponent<Tooltip>();
        EventTrigger trigger = img.gameObject.AddComponent<EventTrigger>();
        // The Tooltip sits on the same object as the icon, and the enter and exit entries call it
        // directly.
        trigger.triggers.Add(Entry(EventTriggerType.PointerEnter, d => tip.ShowToolTip()));
        trigger.triggers.Add(Entry(EventTriggerType.PointerExit, d => tip.HideToolTip()));
        return img.gameObject;
    });

    // ---------------- helpers ----------------

    /// <summary>An asset kept out of the scene: registered as a resource, built once on first load.</summary>
    public static T Asset<T>(string path, Func<T> build) where T : UnityEngine.Object
    {
        // If the path already loads as T, that object is returned and build is never used. A later
        // call with the same path but a different build therefore still gets the first template.
        // Otherwise the factory is registered and the path loaded.
        if (Resources.Load(path) is T built) return built;
        Engine.RegisterResource(path, build);
        return Resources.Load<T>(path);
    }

    /// <summary>
    /// Prefab is Asset fixed to GameObject; callers take the component they need with GetComponent.
    /// </summary>
    public static GameObject Prefab(string path, Func<GameObject> build) => Asset(path, build);

    static EventTrigger.Entry Entry(EventTriggerType type, UnityAction<BaseEventData> call)
    {
        // Each entry binds one event type to one callback; the callback ignores its event data in
        // every use here.
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(call);
        return entry;
    }

    static Image Img(string name, Transform parent, string sprite = null)
    {
        // Unlike MenuScenes.Img, the sprite and parent are optional here. A null parent skips
        // SetParent, which prefab roots need.
        GameObject go = new GameObject(name);
        Image img = go.AddComponent<Image>();
        if (sprite != null) img.sprite = new Sprite(sprite);
        if (parent != null) go.transform.SetParent(parent, false);
        return img;
    }

    /// <summary>A button with a text label (none if null), hover and click sounds, and its click listener.</summary>
    static Button Btn(string name, Transform parent, string label, UnityAction onClick)
    {
        Image img = Img(name, parent);
        Button b = img.gameObject.AddComponent<Button>();
        img.gameObject.AddComponent<ButtonHandler>();
        // The label is a legacy Text child named after the button plus "Label"; a null label, as
        // in the ping wheel, leaves the button without text.
        if (label != null) MenuScenes.Label(name + "Label", img.transform, label);
        b.onClick.AddListener(onClick);
        return b;
    }

    static TextMeshProUGUI Tmp(string name, Transform parent, string text = "")
    {
        GameObject go = new GameObject(name);
        // The text is set before parenting, and defaults to empty when none is passed.
        TextMeshProUGUI t = go.AddComponent<TextMeshProUGUI>();
        t.text = text;
        if (parent != null) go.transform.SetParent(parent, false);
        return t;
    }
}
