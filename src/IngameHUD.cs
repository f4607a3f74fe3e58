/*
 * Drives the in-game HUD as a scene-wide singleton: Awake hides the HUD root and fills the
 * objective list, then Setup shows it, builds one info panel per unit and unlocks controls. Game
 * code then calls in to refresh action points, resolve, effects, the action bar and the in-range
 * list, and each refresh is limited to the local player's selected unit where that matters. Escape
 * handling runs through CloseMenu, which uses currentEvent and currentWindow to decide what to
 * close first. Tooltips are delayed: TriggerTooltip arms a timer that Update advances until
 * ShowToolTip fires.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Whole UI layer
/// </summary>
public class IngameHUD : MonoBehaviour
{
    public static IngameHUD instance;

    /// <summary>
    /// Holds every panel built by Setup, both own and other players' units; the update methods
    /// search it linearly by unit reference.
    /// </summary>
    private List<HUDUnitElement> unitInfoPanelList = new List<HUDUnitElement>();
    /// <summary>
    /// The single window the escape key acts on; ShowEscapeMenu, OpenSettings and ShowDialogue
    /// overwrite it, and CloseMenu reads its type.
    /// </summary>
    private Window currentWindow;
    private IngamePlayer player;
    [SerializeField] private float tooltipHoverDelay = 0.5f;
    private GameObject toolTip;
        
    /// <summary>
    /// Index 0 holds the tooltip name and index 1 its description, filled by TriggerTooltip and
    /// joined by ShowToolTip.
    /// </summary>
    private string[] tooltipInfo = new string[] { "", "" };
    /// <summary>
    /// Zero means no ping is chosen, and PingWheelAction sends nothing in that case.
    /// </summary>
    [SerializeField] public int pingType = 0;

    [HideInInspector]
    public LevelEvent currentEvent;
    bool tooltipHovered;
    float tooltipHoverTimer;

    [SerializeField] private bool autoStartTutorial;

    internal bool initialized;

    [Header("Top Down Elements")]
    [SerializeField] GameObject topDownElements;
    [SerializeField] GameObject objectivesInfo;
    [SerializeField] GameObject objectivePrefab;
    [SerializeField] GameObject topButtons;
    [SerializeField] HUDUnitElement unitInfoPanelOwnPrefab;
    [SerializeField] HUDUnitElement unitInfoPanelOtherPrefab;
    [SerializeField] HUDUnitElement unitInfoPanelSelected;
    [SerializeField] GameObject unitInfoPanelsOwn;
    [SerializeField] GameObject unitInfoPanelsOthers;
    [SerializeField] TextMeshProUGUI otherPlayerNameText;

    [Header("Action Elements")]
    [SerializeField] GameObject actionBar;
    [SerializeField] ActionButton actionButtonPrefab;
    [SerializeField] ActionButton actionButtonHeroPrefab;
    [SerializeField] GameObject separationLine;
    [SerializeField] ActionPanel actionPanel;
    [SerializeField] GameObject unitsInRange;
    [SerializeField] UnitInRangeButton unitInRangePrefab;
    
    [Header("Social Elements")]
    [SerializeField] GameObject pingWheel;
    [SerializeField] GameObject chat;
    [SerializeField] InputField chatInputField;
    internal bool IsChatFocused => chatInputField.isFocused; 

    [Header("Utility Elements")]
    [SerializeField] WindowEscape escapeMenu;
    [SerializeField] Window dialogueWindow;
    [SerializeField] GameObject turnChangeEffect;
    [SerializeField] GameObject turnEndEffect;
    [SerializeField] Button endturnButton;
    [SerializeField] Mission mission;
    [SerializeField] GameObject toolTipPrefab;
    [SerializeField] GameObject winScreen;
    [SerializeField] GameObject loseScreen;
    [SerializeField] Tutorial tutorial;
    [SerializeField] Window settings;
    [SerializeField] LevelEvent dialogueEvent;

    public void Awake()
    {
        // The first instance to wake keeps the static slot; later ones still run the rest of Awake
        // but are not reachable through instance.
        if (instance == null)
        {
            instance = this;
        }
        //initial state, controls off
        transform.GetChild(0).gameObject.SetActive(false);

        mission = FindObjectOfType<Mission>();

        if (mission)
        {
            // Objectives are added only when a Mission exists in the scene, since AddObjective
            // does nothing without one.
            foreach (Objective objective in mission.GetObjectives())
            {

                AddObjective(objective);
            }
        }
    }

    public void AddObjective(Objective objective)
    {
        if (mission)
        {
            GameObject newObjective = Instantiate(objectivePrefab, objectivesInfo.transform);
            newObjective.GetComponentInChildren<TextMeshProUGUI>().text = objective.Description;
        }
    }
    public void RemoveObjective(Objective objective)
    {
        if (mission)
        {
            // Compares by description text, so every entry sharing the given description is
            // destroyed.
            foreach (Transform co in objectivesInfo.transform)
            {
                if (co.GetComponentInChildren<TextMeshProUGUI>().text == objective.Description)
                {
                    Destroy(co.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Called when entering a level, basically to start the game
    /// </summary>
    public void Setup(int playerCount)
    {
        //enter HUD mode
        transform.GetChild(0).gameObject.SetActive(true);

        player = GameManager.GetLocalPlayerInstance();
        //clear unit list
        foreach (HUDUnitElement old in unitInfoPanelsOwn.GetComponentsInChildren<HUDUnitElement>())
        {
            Destroy(old.gameObject);
        }
        foreach (HUDUnitElement old in unitInfoPanelsOthers.GetComponentsInChildren<HUDUnitElement>())
        {
            Destroy(old.gameObject);
        }
        unitInfoPanelList.Clear();

        unitInfoPanelsOwn.SetActive(true);
        unitInfoPanelsOthers.SetActive(false);
        foreach (Unit unit in UnitManager.instance.GetAllPlayerUnits())
        {
            if (unit.owner == player.playerNumber)
            {
                HUDUnitElement elem = Instantiate(unitInfoPanelOwnPrefab, unitInfoPanelsOwn.transform);
                elem.Setup(unit, player);
                elem.SetColor(BoardHighlighting.GetColor((int)BOARD_HIGHLIGHT_TYPE.ALLY_UNIT));
                unitInfoPanelList.Add(elem);
                //Used to hide all panels on first opening
                elem.Show(false);
            }
            else
            {
                // The others group is only enabled once a unit not owned by the local player is
                // found, and the name shown is the owner of the last such unit.
                unitInfoPanelsOthers.SetActive(true);
                unitInfoPanelsOthers.GetComponentInChildren<TextMeshProUGUI>().text = GameManager.GetPlayerInstance(unit.owner).playerName;
                HUDUnitElement elem = Instantiate(unitInfoPanelOtherPrefab, unitInfoPanelsOthers.transform);
                elem.Setup(unit, GameManager.GetPlayerInstance(unit.owner));
                elem.SetColor(BoardHighlighting.GetColor((int)BOARD_HIGHLIGHT_TYPE.ENEMY_UNIT));
                unitInfoPanelList.Add(elem);
                if (otherPlayerNameText != null)
                {
                    otherPlayerNameText.text = GameManager.GetPlayerInstance(unit.owner).playerName;
                }
            }
        }

        // Controls are unlocked before the opening dialogue event fires, so that event runs with
        // input already enabled.
        LockControls(false);
        if (dialogueEvent != null)
        {
            dialogueEvent?.TriggerEvent();
        }
        if(autoStartTutorial)
        {
            GetComponent<Tutorial>()?.OpenTutorial(-1);
        }
    }

    private void Update()
    {
        if (tooltipHovered)
        {
            tooltipHoverTimer += Time.deltaTime;
            // Fires once the hover has lasted longer than the delay, e.g. with 0.5 seconds at 60
            // frames per second after about 31 frames; clearing the flag stops a second tooltip
            // for the same hover.
            if (tooltipHoverTimer > tooltipHoverDelay)
            {
                ShowToolTip();
                tooltipHovered = false;
            }
        }

    }
    public void UpdateUnitActionPoints(Unit unit, int currentActionPoints)
    {
        // The unit flag is always refreshed, while panels are only touched for units that are not
        // Enemy.
        unit.GetUnitFlag().UpdateActionPoints(currentActionPoints);
        if (!(unit is Enemy))
        {
            foreach (HUDUnitElement elem in unitInfoPanelList)
            {
                if (elem.Unit == unit)
                {
                    elem.UpdateActionPoints(currentActionPoints);
                }
            }
            if (unitInfoPanelSelected.Unit == unit)
                unitInfoPanelSelected.UpdateActionPoints(currentActionPoints);
        }
    }

    public void UpdateUnitResolve(Unit unit, int currentResolve)
    {
        foreach (HUDUnitElement elem in unitInfoPanelList)
        {
            if (elem.Unit == unit)
            {
                elem.UpdateResolve(currentResolve);
            }
        }
        if (unitInfoPanelSelected.Unit == unit)
            unitInfoPanelSelected.UpdateResolve(currentResolve);
    }

    public void ButtonUnitSelect(Unit unit)
    {
        player.SelectUnit(unit);
    }

    public void SelectUnit(Unit unit)
    {
        // For own units, panels whose unit has the same type as the selection are hidden and all
        // others are shown, and the selected-unit panel takes over that unit.
        if (unit.owner == player.playerNumber)
        {
            foreach (HUDUnitElement elem in unitInfoPanelList)
            {
                if (elem.Unit.type == unit.type)
                {
                    elem.Show(false);
                }
                else
                {
                    elem.Show(true);
                }
            }
            unitInfoPanelSelected.SetUnit(unit);
        }
        else
        {
            // For other players' units the matching panel is marked selected and every other panel
            // is deselected.
            foreach (HUDUnitElement elem in unitInfoPanelList)
            {
                if (elem.Unit == unit)
                {

                    elem.Select();
                }
                else
                {
                    elem.Deselect();
                }
            }
        }
    }

    internal void UpdateStatusEffects(Unit unit)
    {
        foreach (HUDUnitElement elem in unitInfoPanelList)
        {
            if (elem.Unit == unit)
            {
                elem.UpdateEffects();
            }
        }
    }

    public void SelectNextUnit()
    {
        player.SelectNextUnit();
    }

    public GameObject GetActionBar()
    {
        return actionBar;
    }

    public void UpdateActionBar(Unit unit)
    {
        // Only the local player's own, currently selected unit may change the bar.
        if (unit != GameManager.GetLocalPlayerInstance().GetSelectedUnit() || unit.owner != GameManager.GetLocalPlayerInstance().playerNumber)
        {
            return;
        }
        // Rebuilds the bar when it is empty or belongs to another unit; otherwise the
        // existing buttons only refresh availability and cooldown.
        if (actionBar.transform.childCount == 0 || !actionBar.transform.GetChild(0).GetComponent<ActionButton>().IsOwner(unit))
        {
            SetActionBar(unit);
        }
        else
        {
            foreach (ActionButton bu in actionBar.GetComponentsInChildren<ActionButton>())
            {
                bu.SetAvailability();
                bu.UpdateCooldownImage();
            }
        }
    }

    public void SetActionBar(Unit unit)
    {
        if (unit?.owner != GameManager.GetLocalPlayerInstance()?.playerNumber || unit != GameManager.GetLocalPlayerInstance()?.GetSelectedUnit())
        {
            return;
        }
        foreach (Transform child in actionBar.transform)
        {
            if (child != actionBar.transform)
            {
                Destroy(child.gameObject);
            }
        }
        for (int i = 0; i < unit.abilities.Length; i++)
        {

            ActionButton actionButton;

            // Attack, defend and aid abilities use the hero button prefab; every other ability
            // uses the plain prefab.
            if (unit.abilities[i] is AttackAbility || unit.abilities[i] is DefendAbility || unit.abilities[i] is AidAbility)
            {
                actionButton = Instantiate(actionButtonHeroPrefab, actionBar.transform);
            }
            else
            {
                actionButton = Instantiate(actionButtonPrefab, actionBar.transform);
            }

            // A transparent 12 by 60 spacer is parented after the defend button, so it sits to the
            // right of it in the bar; SelectAction skips it because it has no ActionButton.
            if (unit.abilities[i] is DefendAbility)
            {
                GameObject space = new GameObject();
                Image spaceImage = space.AddComponent<Image>();
                spaceImage.rectTransform.sizeDelta = new Vector2(12, 60);
                spaceImage.color = Color.clear;
                space.transform.SetParent(actionBar.transform, false);
            }
            // The button stores ability index i, which is the index SelectAction and
            // DeselectAction later match against.
            actionButton.Setup(unit, i, unit.abilities[i].sprite, unit.abilities[i].currentCooldown);
        }
    }

    public void SelectAction(int index)
    {
        for (int i = 0; i < actionBar.transform.childCount; i++)
        {
            // Children without both an Animator and an ActionButton, such as the spacer, are
            // skipped.
            if (actionBar.transform.GetChild(i).GetComponent<Animator>() && actionBar.transform.GetChild(i).GetComponent<ActionButton>() && actionBar.transform.GetChild(i).GetComponent<ActionButton>().GetIndex == index)
            {
                actionBar.transform.GetChild(i).GetComponent<Animator>().SetBool("Selected", true);
            }
        }
    }

    public void DeselectAction(int index)
    {
        for (int i = 0; i < actionBar.transform.childCount; i++)
        {
            if (actionBar.transform.GetChild(i).GetComponent<Animator>() && actionBar.transform.GetChild(i).GetComponent<ActionButton>() && actionBar.transform.GetChild(i).GetComponent<ActionButton>().GetIndex == index)
            {
                actionBar.transform.GetChild(i).GetComponent<Animator>().SetBool("Selected", false);
            }
        }
    }

    public ActionPanel GetActionPanel()
    {
        return actionPanel;
    }

    public void ShowActionPanel(bool show)
    {
        actionPanel.gameObject.SetActive(show);
    }

    public void CloseActionPanelButton()
    {
        // Closing the panel also resets the pending ability of the selected unit through
        // UnitManager.
        ShowActionPanel(false);
        UnitManager.instance.ResetAbility(player.GetSelectedUnit());
    }

    public void ShowActionPanelAbility(Unit unit)
    {
        actionPanel.gameObject.SetActive(true);
        actionPanel.SetStateAbility(unit);
    }

    public void ShowActionPanelAttack(AttackStats attackStats, Unit unit)
    {
        actionPanel.gameObject.SetActive(true);
        actionPanel.SetStateAttack(attackStats, unit);
    }

    public void LockControls(bool lck)
    {
        player.LockControls(lck);
    }

    public void LockKeyControls(bool lck)
    {
        player.LockKeys(lck);
    }

    /// <summary>
    /// Returns false when this call closed something and true when nothing here was closed; an open
    /// event is cancelled before any window is considered.
    /// </summary>
    public bool CloseMenu()
    {
        if (currentEvent != null)
        {
            currentEvent.CancelEvent();
            currentEvent = null;
            return false;
        }
        else if (currentWindow != null)
        {
            //If the escape menu is open
            switch (currentWindow.type)
            {
                case WINDOW_TYPE.ESCAPEMENU:
                    ShowEscapeMenu(false);
                    return false;
                // Settings fall back to the escape menu; currentWindow is cleared first because
                // ShowEscapeMenu only opens a new menu when no window is set.
                case WINDOW_TYPE.SETTINGS:
                    currentWindow = null;
                    settings.gameObject.SetActive(false);
                    ShowEscapeMenu(true);
                    return false;
                // Other window types, such as dialogue, are left open and the call reports true.
                default:
                    break;
            }

            return true;
        }

        return true;
    }

    public void StartChatInput()
    {
        if(!chatInputField.isFocused)
        chatInputField.Select();
    }

    public void CancelChatInput()
    {
        chatInputField.text = "";
    }

    public void ShowEscapeMenu(bool show)
    {
        // A second call while the escape menu is open destroys it and unlocks controls, whatever
        // show is, so the method also works as a toggle.
        if (show && currentWindow == null)
        {
            currentWindow = Instantiate(escapeMenu, transform);
            player.LockControls(true);
        }
        else if (currentWindow.type == WINDOW_TYPE.ESCAPEMENU)
        {
            Destroy(currentWindow.gameObject);
            player.LockControls(false);
        }
    }

    public void ShowHUD(bool show)
    {
        objectivesInfo.SetActive(show);
        topButtons.SetActive(show);
        actionBar.SetActive(show);
        chat.SetActive(show);
    }

    public void ShowTopDownElements(bool show)
    {
        topDownElements.SetActive(show);
    }

    public void ButtonTurnCamRight()
    {
        // Each call looks up the camera controller in the scene and turns it by 45 degrees; the
        // zoom buttons step by one unit the same way.
        FindObjectOfType<CameraController>().Rotate(45f);

    }
    public void ButtonTurnCamLeft()
    {
        FindObjectOfType<CameraController>().Rotate(-45f);
    }
    public void ButtonCamZoomIn()
    {
        FindObjectOfType<CameraController>().Zoom(1f);
    }
    public void ButtonCamZoomOut()
    {
        FindObjectOfType<CameraController>().Zoom(-1f);
    }
    public void ButtonCheckEndTurn()
    {
        IngamePlayer player = GameManager.GetLocalPlayerInstance();
        // Registers the local player's number as ready to end the turn with TurnManager.
        TurnManager.instance.CheckinToEndTurn(player.playerNumber);
    }
    public void ShowTurnEndFeedback(bool show)
    {
        // The end-turn button is disabled while the feedback is shown, so the player cannot check
        // in twice.
        endturnButton.interactable = !show;
        if (turnEndEffect != null)
        {
            turnEndEffect.SetActive(show);
        }
    }

    public void SetEnemiesInRange(Unit unit)
    {
        // Only the selected unit may rebuild the list, and nothing happens with no selection.
        if (player.GetSelectedUnit() == null || unit != player.GetSelectedUnit())
        {
            return;
        }

        foreach (Transform child in unitsInRange.transform)
        {
            Destroy(child.gameObject);
        }

        // Only the sighted units that are Enemy get a button, each built with the selected unit's
        // hit chance against it.
        Enemy[] enemies = unit.GetEnemiesInSight().OfType<Enemy>().ToArray();

        foreach (Enemy en in enemies)
        {
            Instantiate(unitInRangePrefab, unitsInRange.transform).Setup(unit, en, unit.GetTargetHitChance(en));
        }
    }
    #region Window related

    /// <summary>
    /// Shows a fullscreen event for turn changes
    /// </summary>
    /// <param name="type"></param>
    public void ShowTurnChangeEffect(TEAM_TYPE type)
    {

        turnChangeEffect?.SetActive(true);

        // The KI team plays the enemy-turn animation and every other team the player-turn one.
        if (type == TEAM_TYPE.KI)
        {
            turnChangeEffect?.GetComponent<Animator>().Play("EnemyTurn");
        }
        else
        {
            turnChangeEffect?.GetComponent<Animator>().Play("PlayerTurn");
        }
    }

    public void ShowDialogue(Dialogue dialogue)
    {
        // The dialogue window becomes the current window, so a later HideDialogue destroys it.
        WindowDialogue w = Instantiate(dialogueWindow, transform) as WindowDialogue;
        currentWindow = w;
        w.Setup(dialogue.type, dialogue.text);
        AudioManager.instance.PlayVocal(dialogue.vocal);
    }

    public void HideDialogue()
    {
        // Destroys whatever window is current, which need not be the dialogue.
        if (currentWindow)
        {
            Destroy(currentWindow.gameObject);
        }
    }

    #endregion

    public void UpdateObjective(int index, bool fulfilled)
    {
        // GetComponentsInChildren skips inactive objects by default, so the index counts only
        // active toggles; an index past the end is ignored.
        Toggle[] toggles = objectivesInfo.GetComponentsInChildren<Toggle>();
        if (index >= toggles.Length)
        {
            return;
        }
        // Sets the toggle to fulfilled; indices follow the objective order in
        // objectivesInfo.
        toggles[index].isOn = fulfilled;
        toggles[index].interactable = true;
    }

    public void ShowEndScreen(bool wonMission)
    {
        // Exactly one of the two end screens is active, and the top-down elements are hidden in
        // both cases.
        winScreen.SetActive(wonMission);
        loseScreen.SetActive(!wonMission);
        topDownElements.SetActive(false);
    }


    #region Social Elements

    public void ShowPingWheel(bool show)
    {
        // The wheel is only moved to the cursor while it is hidden, so it opens where the mouse is
        // and stays put while open.
        if (pingWheel?.activeSelf == false)
        {
            pingWheel.transform.position = Input.mousePosition;
        }     
        pingWheel?.SetActive(show);

    }

    public void SetPing(int index)
    {
        pingType = index;

    }

    public void PingWheelAction()
    {
        // pingType keeps its value after the action, so the next use sends the same ping unless
        // SetPing changes it.
        if (pingType != 0)
            player.PingTile(pingType);
        Debug.Log("action" + pingType);
        ShowPingWheel(false);
    }

    public void OpenSettings(bool show)
    {
        if (settings != null)
        {
            settings.gameObject.SetActive(show);
            // Settings become the current window even when hidden, which routes the next CloseMenu
            // through the settings case.
            currentWindow = settings;
    
        }
    }
    #endregion
    public void OpenTutorial()
    {
        // The Tutorial is looked up in the scene on first use when no reference was assigned, then
        // opened at index 0.
        if (!tutorial)
        {
            tutorial = FindObjectOfType<Tutorial>();
        }
        tutorial.OpenTutorial(0);
    }

    public void TriggerTooltip(string name, string description)
    {
        // Any tooltip still shown is removed and the hover timer reset before the new text is
        // stored, so Update counts the delay from this call.
        HideToolTip();
        tooltipHovered = true;
        tooltipInfo[0] = name;
        tooltipInfo[1] = description;
    }

    public void ShowMoveTutorial(bool show)
    {
        tutorial.ShowMoveTutorial(show);
    }

    public void ShowClimbTutorial(bool show)
    {
        // Climbing maps onto the tutorial's lift section.
        tutorial.ShowLiftTutorial(show);
    }

    public void ShowBridgeTutorial(bool show)
    {
        tutorial.ShowBridgeTutorial(show);
    }

    /// <summary>
    /// Shows the name and description of the hovered item.
    /// </summary>
    public void ShowToolTip()
    {
        // The tooltip is created at the cursor as a child of the HUD, given its text and then
        // moved onto the screen.
        toolTip = Instantiate(toolTipPrefab, Input.mousePosition, Quaternion.identity, this.gameObject.transform);
        toolTip.GetComponentInChildren<TextMeshProUGUI>().text = tooltipInfo[0] + "\n" + tooltipInfo[1];
        PositionToolTip(toolTip);

        if (toolTip.GetComponent<Animator>())
        {
            toolTip.GetComponent<Animator>().Play("TooltipFadeIn");
        }
    }

    /// <summary>
    /// Keeps the tooltip on screen when it would not be fully visible.
    /// </summary>
    /// <param name="toolTip"></param>
    private void PositionToolTip(GameObject toolTip)
    {
        // Takes the right edge as x plus width and the bottom edge as y minus height, then flips
        // the tooltip to the other side of the cursor on each axis that leaves the screen; e.g.
        // with a 1920 wide screen, a 300 wide tooltip and the mouse at x 1800, 2100 exceeds 1920
        // so x becomes 1500.
        Vector2 size = toolTip.GetComponent<RectTransform>().sizeDelta;
        float ToolTipPosX = toolTip.GetComponent<RectTransform>().position.x + size.x;
        float ToolTipPosY = toolTip.GetComponent<RectTransform>().position.y - size.y;
        Vector2 newToolTipPosition = new Vector2(toolTip.GetComponent<RectTransform>().position.x, toolTip.GetComponent<RectTransform>().position.y);

        if (ToolTipPosX > Camera.main.pixelWidth)
        {
            newToolTipPosition.x = Input.mousePosition.x - size.x;
        }
        else if (ToolTipPosX < 0)
        {
            newToolTipPosition.x = Input.mousePosition.x + size.x;
        }
        if (ToolTipPosY > Camera.main.pixelHeight)
        {
            newToolTipPosition.y = Input.mousePosition.y - size.y;
        }
        else if (ToolTipPosY < 0)
        {
            newToolTipPosition.y = Input.mousePosition.y + size.y;

        }
        toolTip.GetComponent<RectTransform>().position = newToolTipPosition;
    }

    /// <summary>
    /// Hides the tooltip.
    /// </summary>
    public void HideToolTip()
    {
        tooltipHoverTimer = 0;
        tooltipHovered = false;

        if (toolTip != null)
        {
            // With an Animator the fade-out plays and the object is destroyed one second later so
            // the animation can finish; the reference is dropped right away so a new tooltip can
            // be made.
            if (toolTip.GetComponent<Animator>())
            {
                toolTip.GetComponent<Animator>().Play("TooltipFadeOut");
                Destroy(toolTip, 1.0f);
            }
            toolTip = null;
        }
    }
}
