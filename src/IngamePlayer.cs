/*
 * Turns one player's input during a match into game actions: it spawns the player's units at
 * start, reads keys and mouse each frame, and routes tile hover and click events into selection,
 * movement and ability calls on UnitManager. selectedUnit is the shared state. The selection
 * methods set and clear it, and while it isWaitingForInput, clicks and action keys feed the
 * pending ability instead of moving or selecting. The Lock methods flip flags that gate board, key
 * and camera input separately. hasControl starts false, so nothing responds until
 * LockControls(false) or a ping wheel release sets it.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

public class IngamePlayer : BasePlayer
{

    #region Getter/Setter
    public Unit GetSelectedUnit() {  return selectedUnit; }
    #endregion

    private Unit selectedUnit;

    private int unitCounter;
    private Color playerColor;

    /// <summary>
    /// Master switch. While false, hover, clicks and every key are ignored.
    /// </summary>
    private bool hasControl = false;
    private bool hasBoardControl = true;
    private bool hasKeyControl = true;
    private bool hasCameraControl = true;
    /// <summary>
    /// True while the ping wheel is open. It blocks hover handling until the ping key is released.
    /// </summary>
    private bool pingWheelActive = false;

    private CameraController cameraControls;

    /// <summary>
    /// Calls base.Awake, so the base setup runs again each time the component is enabled.
    /// </summary>
    public override void OnEnable()
    {
        base.Awake();
    }
    
    private void Start()
    {
        int[] unit1;
        int[] unit2;
        int[] unit3;
        int[] unit4;
        if (FindObjectOfType<Mission>())
        {
            Vector3Int[] startPoses = FindObjectOfType<Mission>().GetStartingPoses();
            // Each pose is reordered into x, z, y, the same array layout the fallback takes from
            // Tile.coordinates. The mission must supply at least four poses.
            unit1 = new int[] { startPoses[0].x, startPoses[0].z, startPoses[0].y }; 
            unit2 = new int[] { startPoses[1].x, startPoses[1].z, startPoses[1].y };
            unit3 = new int[] { startPoses[2].x, startPoses[2].z, startPoses[2].y };
            unit4 = new int[] { startPoses[3].x, startPoses[3].z, startPoses[3].y };
        }
        else
        {
            Debug.LogError("Mission object not found, no starting poses for characters");
            unit1 = Board.GetRandomEmptyTile().coordinates;
            unit2 = Board.GetRandomEmptyTile().coordinates;
            unit3 = Board.GetRandomEmptyTile().coordinates;
            unit4 = Board.GetRandomEmptyTile().coordinates;
        }



        // Only the client that owns this player spawns its units; remote copies of the player skip
        // this block.
        if (photonView.IsMine)
        {
            // Solo play spawns all four fixed types. With two players, player 1 uses poses 0 and 1
            // and player 2 uses poses 2 and 3, each with its first two picked characters, so
            // characters needs at least two entries.
            if (GameManager.PlayerCount == 1)
            {
                UnitManager.instance.SpawnUnit(unit1, playerNumber, UNIT_TYPE.TYRONE);
                UnitManager.instance.SpawnUnit(unit2, playerNumber, UNIT_TYPE.GIDEON);
                UnitManager.instance.SpawnUnit(unit3, playerNumber, UNIT_TYPE.LILITH);
                UnitManager.instance.SpawnUnit(unit4, playerNumber, UNIT_TYPE.NATHAN);
            }
            else if (playerNumber == 1)
            {
                
                UnitManager.instance.SpawnUnit(unit1, playerNumber, characters[0]);
                UnitManager.instance.SpawnUnit(unit2, playerNumber, characters[1]);
            }
            else if (playerNumber == 2)
            {
                UnitManager.instance.SpawnUnit(unit3, playerNumber, characters[0]);
                UnitManager.instance.SpawnUnit(unit4, playerNumber, characters[1]);
            }
        }

        Setup();

        if (FindObjectOfType<CameraController>())
        {
            cameraControls = FindObjectOfType<CameraController>();
        }
        else
        {
            print("CameraMovement not found");
        }
        // Reported only after spawning, colour setup and the camera lookup are done.
        GameManager.Instance.SetReady(this);
    }
    private void Update()
    {
        CheckInputs();
    }

    private void Setup()
    {
        playerColor = BoardHighlighting.GetColor(playerNumber);
    }

    public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        base.OnPhotonSerializeView(stream, info);
    }

    /// <summary>
    /// Starts the turn and refreshes visibility for every player unit before choosing a unit, so
    /// turn-active flags are current when SelectFirstUnit checks them.
    /// </summary>
    public void OnStartTurn()
    {
        IngameHUD.instance.ShowTurnEndFeedback(false);
        foreach (Unit unit in UnitManager.instance.GetAllPlayerUnits())
        {
            unit.OnStartTurn();
            unit.CheckVisibility();
        }
        
        SelectFirstUnit();
    }
    /// <summary>
    /// Last tile the hover reached. Pings, action-key confirms and TriggerAction use it as their
    /// target.
    /// </summary>
    public Tile focusedTile;
    #region Tile Methods

    public void EnterHoverTile(Tile tile)
    {
        if (!hasControl || !hasBoardControl || pingWheelActive)
        {
            return;
        }
        // A unit in a combo freezes hover, and focusedTile keeps its previous value.
        if (selectedUnit != null && selectedUnit.IsPerformingCombo) 
        {
            return;
        }
        focusedTile = tile;
        if (selectedUnit != null && !selectedUnit.isMoving)
        {
            if(selectedUnit == tile.unit)
            {
                return;
            }
            // A pending ability with TileTargetEffect draws its own hover preview. Otherwise the
            // board's standard hover highlight is shown.
            if (selectedUnit.isWaitingForInput && selectedUnit.abilities[selectedUnit.lastActiveAbility].TileTargetEffect)
            {
                selectedUnit.abilities[selectedUnit.lastActiveAbility].SetHover(tile, selectedUnit);
            }
            else
            {
                BoardHighlighting.instance.SetHoverHighlights(selectedUnit, tile, playerNumber, playerColor);
            }
        }
    }
    public void ExitHoverTile(Tile tile)
    {
        if( !hasControl || !hasBoardControl ||  selectedUnit == null || pingWheelActive)
        {
            return;
        }
        // Select highlights stay while an ability waits for a target.
        if (selectedUnit.isWaitingForInput)
        {
            return;
        }
        UnitHighlighting.ResetSelectHighlights(playerNumber);
    }
    public int concurrentMisses;
    public void ClickTile(Tile tile)
    {
        if(!hasControl || !hasBoardControl)
        {
            return;
        }
        // On an occupied tile, a pending ability is cancelled instead of changing selection. Only
        // the player's own units can be selected.
        if (tile.unit)
        {
            if(selectedUnit?.isWaitingForInput?? false)
            {
                UnitManager.instance.ResetAbility(selectedUnit);
            }
            else if(tile.unit.owner == playerNumber)
            {
                SelectUnit(tile.unit);
            }
        }
        else
        {
            // On an empty tile, a pending ability is cancelled. Otherwise the selected unit moves
            // there, unless it is in a combo.
            if (selectedUnit != null && !selectedUnit.IsPerformingCombo)
            {
                if (selectedUnit?.isWaitingForInput?? false)
                {
                    UnitManager.instance.ResetAbility(selectedUnit);
                    return;
                }
                UnitManager.instance.MoveUnitToTile(selectedUnit, tile);
            }

            if (selectedUnit)
            {
                BoardHighlighting.ResetTileHighlight(selectedUnit.coords, 5);
            }
        }
    }

    /// <summary>
    /// Secondary click is the confirm path. Any tile, occupied or empty, goes to the pending
    /// ability as its input. Without a pending ability, it selects an own unit, and on an empty
    /// tile it does nothing.
    /// </summary>
    public void ClickTileSecondary(Tile tile)
    {
        if (!hasControl || !hasBoardControl)
        {
            return;
        }
        if (tile.unit)
        {
            if (selectedUnit?.isWaitingForInput ?? false)
            {
                UnitManager.instance.SetAbilityInput(selectedUnit, tile);
            }
            else if (tile.unit.owner == playerNumber)
            {
                SelectUnit(tile.unit);
            }
        }
        else if(selectedUnit != null)
        {
            if (selectedUnit?.isWaitingForInput?? false)
            {
                UnitManager.instance.SetAbilityInput(selectedUnit, tile);
            }
        }
    }
    public void PingTile(int pingType)
    {
        BoardHighlighting.PingTile(focusedTile.coordinates, pingType);
    }
    #endregion

    #region Unit Selection
    /// <summary>
    /// Picks the first unit in list order that SelectUnit accepts, so units owned by others or with
    /// no turn left are passed over. Does nothing once the player has checked in.
    /// </summary>
    public void SelectFirstUnit()
    {
        if (TurnManager.instance.PlayerHasCheckedIn(playerNumber))
        {
            return;
        }
        foreach(Unit unit in UnitManager.instance.GetAllUnitsOfPlayer(playerNumber))
        {
            if (SelectUnit(unit))
            {
                return;
            }
        }
    }

    public void SelectNextUnit()
    {
        if (TurnManager.instance.PlayerHasCheckedIn(playerNumber))
        {
            return;
        }
        List<Unit> unitList = UnitManager.instance.GetAllUnitsOfPlayer(playerNumber);
        bool hasActiveUnit = false;
        foreach(Unit u in unitList)
        {
            if(u.IsTurnActive)
            {
                hasActiveUnit = true;
            }
        }
        if (!hasActiveUnit)
        {
            return;
        }
        // Wraps around the list. With three units and index 2 selected, id becomes -1 and index 0
        // is tried. With no selection, IndexOf gives -1, so index 0 is tried first.
        int id = unitList.IndexOf(selectedUnit);
        if (id == unitList.Count - 1)
        {
            id = -1;
        }
        Unit nextUnit = unitList[id + 1];
        if (nextUnit.IsTurnActive)
        {
            DeselectAllOwnUnits();
            SelectUnit(nextUnit);
        }
        else
        {
            // If the next unit is done, the first other active unit in list order is taken
            // instead.
            foreach (Unit u in unitList)
            {
                if (u.IsTurnActive && u != selectedUnit)
                {
                    DeselectAllOwnUnits();
                    SelectUnit(u);
                    return;
                }
            }
        }
    }

    public bool SelectUnit(Unit unit)
    {
        // Rejected units leave the current selection untouched, and the method returns false so
        // callers can try the next one.
        if (unit.owner != playerNumber || !unit.IsTurnActive)
        {
            return false;
        }
        DeselectAllOwnUnits();
        selectedUnit = unit;
        unit.PlayVocal(VOCAL_CUE.SELECT);
        UnitHighlighting.SetSelectHighlight(unit.GetUnitPackage(), playerNumber);
        IngameHUD.instance.SetActionBar(unit);
        IngameHUD.instance.SetEnemiesInRange(unit);
        // A unit in a combo gets HUD and highlight updates but no move range, visibility check or
        // camera pan.
        if (unit.IsPerformingCombo)
        {
            return true;
        }
        unit.SetMoveRange();
        BoardHighlighting.DrawMovementRangeLine(unit);
        if (!unit.type.Equals(UNIT_TYPE.ENEMY))
        {
            unit.CheckVisibility();
        }
        if (cameraControls)
        {
            cameraControls.PanToTile(Board.GetTileAtCoordinate(unit.coords));
        }
        return true;
    }

    public void DeselectAllOwnUnits()
    {
        // Clears highlights tied to the old unit before the reference is dropped, since they are
        // keyed by its coordinates, mobility and type.
        if (selectedUnit)
        {
            BoardHighlighting.ResetTileHighlight(selectedUnit.coords, selectedUnit.mobility);
            BoardHighlighting.ResetMovePath(selectedUnit.GetUnitPackage());
            BoardHighlighting.ResetMoveRange(UnitManager.GetUnitTargetId(selectedUnit.type));
        }
        
        UnitHighlighting.ResetSelectHighlights(playerNumber);
        selectedUnit = null;
    }
    #endregion

    #region Unit Abilities
    public void PrepareAction(int action)
    {
        UnitManager.instance.PrepareAbility(selectedUnit, action);
    }
    private void CancelAction()
    {
        // A combo ends here only when this unit started it on its current target. The pending
        // ability is reset and the action panel hidden in every case.
        if (selectedUnit.IsPerformingCombo && selectedUnit.GetCurrentTarget().IsComboTargeted() && selectedUnit.GetCurrentTarget().GetComboStarter == selectedUnit)
        {
            selectedUnit.EndCombo();
            UnitManager.instance.UpdateUnitPanels();
        }
        UnitManager.instance.ResetAbility(selectedUnit);       
        IngameHUD.instance.ShowActionPanel(false);
    }
    #endregion

    #region Controls
    /// <summary>
    /// true locks both general and board control, and false restores both. Key and camera locks are
    /// set separately.
    /// </summary>
    public void LockControls(bool check)
    {
        hasControl = !check;
        hasBoardControl = !check;
    }

    public void LockKeys(bool check)
    {
        hasKeyControl = !check;
    }
    public void LockBoardControl(bool check)
    {
        hasBoardControl = !check;
    }
    public void LockCameraControl(bool check)
    {
        hasCameraControl= !check;
    }
    private void CheckInputs()
    {
        // While the chat field has focus no keys but Cancel are read, so typing doesn't trigger
        // actions.
        if (!hasControl  || !hasKeyControl || IngameHUD.instance.IsChatFocused && !Input.GetButtonDown("Cancel"))
        {
            return;
        }
        // Ping release, chat and menu keys are read before camera and action keys.
        CheckMouseInput();        
        if (hasCameraControl && cameraControls)
        {
            // Camera keys apply only in the top-down view.
            if (cameraControls.IsTopDown())
            {
                if (Input.GetAxis("Rotation") != 0)
                {
                    cameraControls.Rotate(Input.GetAxis("Rotation"));
                }
                if (Input.GetAxis("Horizontal") != 0)
                {
                    cameraControls.MoveX(Input.GetAxis("Horizontal"));
                }
                if (Input.GetAxis("Vertical") != 0)
                {
                    cameraControls.MoveZ(Input.GetAxis("Vertical"));
                }
                if (Input.GetAxis("Mouse ScrollWheel") != 0)
                {
                    cameraControls.Zoom(Input.GetAxis("Mouse ScrollWheel"));
                }
                if (Input.GetAxis("Fire3") != 0)
                {
                    // f is 1 with the cursor at screen centre and falls to 0 at a corner. On a
                    // 1920 by 1080 screen the half diagonal is about 1101. A cursor at (0, 540) is
                    // 960 away, so f is about 0.13, and since x is below 768 the camera moves at x
                    // = -0.13.
                    var f = 1 - Vector2.Distance(Input.mousePosition, new Vector2(Camera.main.pixelWidth, Camera.main.pixelHeight)/2) / Vector2.Distance(Vector2.zero, new Vector2(Camera.main.pixelWidth, Camera.main.pixelHeight) / 2);
                    Vector2 vec = Vector2.zero;
                    // Only the outer bands, left of width/2.5 or right of width/1.5 and the same
                    // for height, set a component. The middle band leaves it at zero.
                    if (Input.mousePosition.x < Camera.main.pixelWidth/2.5f)
                    {
                        vec.x =-f;
                    }
                    if (Input.mousePosition.x > Camera.main.pixelWidth / 1.5f)
                    {
                        vec.x = f;
                    }
                    if (Input.mousePosition.y < Camera.main.pixelHeight/2.5f)
                    {
                        vec.y = -f;
                    }
                    if (Input.mousePosition.y > Camera.main.pixelHeight / 1.5f)
                    {
                        vec.y = f;
                    }
                    cameraControls.Move(vec);
                }
            }
        }

        // Action1 to Action9 map to ability index i - 1. Each return here leaves CheckInputs, so
        // Tab and ping are not read that frame.
        if (selectedUnit != null && TurnManager.instance != null && selectedUnit.IsTurnActive && !selectedUnit.isMoving)
        {
            for (int i = 1; i < 10; i++)
            {
                if (Input.GetButtonDown("Action" + i))
                {
                    // During a combo only Action1 acts, and only when no ability is pending.
                    if (i != 1 && selectedUnit.IsPerformingCombo)
                    {
                        return;
                    }
                    if (i == 1 && selectedUnit.IsPerformingCombo && !selectedUnit.isWaitingForInput)
                    {
                        UnitManager.instance.PrepareAbility(selectedUnit, i);
                        return;
                    }
                    if (selectedUnit.isWaitingForInput)
                    {
                        // Pressing the key of the pending ability confirms it on focusedTile. A
                        // different key drops the pending ability and prepares the new one.
                        if (selectedUnit.lastActiveAbility == i - 1)
                        {
                            UnitManager.instance.SetAbilityInput(selectedUnit, this.focusedTile);
                        }
                        else
                        {
                            UnitManager.instance.ResetAbility(selectedUnit);
                            UnitManager.instance.PrepareAbility(selectedUnit, i);
                        }
                    }
                    else
                    {
                        UnitManager.instance.PrepareAbility(selectedUnit, i);
                    }
                }
            }
            if (Input.GetButtonDown("TriggerAction"))
            {
                UnitManager.instance.SetAbilityInput(selectedUnit, this.focusedTile);
            }
        }
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // With a pending ability outside a combo, Tab cycles its target. Otherwise it selects
            // the next unit, and during a combo it first resets the pending ability.
            if ((selectedUnit?.isWaitingForInput??false) && !selectedUnit.IsPerformingCombo)
            {
                UnitManager.instance.ChangeAbilityTarget(selectedUnit);
            }
            else
            {
                if (selectedUnit?.isWaitingForInput?? false)
                {
                    if (selectedUnit?.IsPerformingCombo?? false)
                    {
                        selectedUnit.abilities[selectedUnit.lastActiveAbility].Reset(selectedUnit);
                    }
                }
                SelectNextUnit();
            }
        }
        // && binds tighter than ||, so the Ping button opens the wheel on its own, while
        // LeftControl needs a hovered tile.
        if (Input.GetButtonDown("Ping") || Input.GetKeyDown(KeyCode.LeftControl) && this.focusedTile != null)
        {
            pingWheelActive= true;
            Debug.LogWarning("commended a line out because referenz throw null exception");
            IngameHUD.instance.ShowPingWheel(true);
        }
    }

    private void CheckMouseInput()
    {
        // With the same precedence, releasing Ping always runs the wheel action, while LeftControl
        // release needs the wheel open. Either release restores hasControl.
        if (Input.GetButtonUp("Ping") || Input.GetKeyUp(KeyCode.LeftControl) && pingWheelActive)
        {
            IngameHUD.instance.PingWheelAction();
            hasControl = true;
            pingWheelActive = false;
        }
        if (Input.GetButtonDown("Submit") && IngameHUD.instance != null) //ENTER
        {
            IngameHUD.instance.StartChatInput();
        }
        if (Input.GetButtonDown("Cancel") && IngameHUD.instance != null) //ESC
        {
            // Cancel does the rest only when CloseMenu returns true. It then closes the chat
            // first, else cancels a pending ability, else opens the escape menu.
            if (IngameHUD.instance.CloseMenu())
            {
                if (IngameHUD.instance.IsChatFocused)
                {
                    IngameHUD.instance.CancelChatInput();
                    // Cancelling chat gives keys back to the player.
                    hasKeyControl = true;
                }
                else if (selectedUnit != null && selectedUnit.isWaitingForInput)
                {
                    CancelAction();
                }
                else
                {
                    IngameHUD.instance.ShowEscapeMenu(true);
                }
            }
        }
    }
    #endregion
}
