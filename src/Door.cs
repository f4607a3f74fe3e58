/*
 * Door on the board that, once unlocked, opens on a right-click while a non-enemy unit stands
 * within one tile of its first door tile. Opening plays Door_Open and sets each door tile to its
 * base height; closing plays Door_Close and raises them 3 above it. Hovering shows the open icons
 * only when opening is allowed, and while locked the first child of each icon is shown as a lock
 * marker.
 */
using System.Collections.Generic;
using UnityEngine;

public class Door : Environment
{
    [SerializeField]
    private bool locked;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private List<Tile> doorTiles;

    [SerializeField]
    private SpriteRenderer[] openIcons;


    private bool isOpen = false;
    private bool allow = false;

    void Start()
    {
        if (animator == null)
            animator = GetComponent<Animator>();

        if (locked)
            SetLockIcons(true);
    }

    public void SetDoorTile(Tile tile)
    {
        // Replaces any inspector-set tiles, so afterwards the door covers only this one tile.
        doorTiles = new List<Tile>
        {
            tile
        };
    }
    public void UnlockDoor()
    {
        locked = false;
        SetLockIcons(false);
    }

    private void SetLockIcons(bool show)
    {
        foreach (SpriteRenderer child in openIcons)
        {
            if (child.transform.GetChild(0))
                child.transform.GetChild(0).gameObject.SetActive(show);
        }
    }

    public void OpenDoor()
    {
        if (locked) return;
        // Opening an already open door first runs CloseDoor, so the close state is applied before
        // the open animation and heights are set again.
        if (isOpen) CloseDoor();

        animator.Play("Door_Open");

        if (doorTiles.Count > 0)
            foreach (Tile tile in doorTiles)
                tile.Height = tile.BaseHeight;

        isOpen = true;
    }

    public void CloseDoor()
    {
        if (!isOpen) return;
        animator.Play("Door_Close");
        // Three above base height is the closed state; OpenDoor restores the base value.
        foreach (Tile tile in doorTiles)
            tile.Height = tile.BaseHeight + 3;
        isOpen = false;
    }

    void OnMouseEnter()
    {
        allow = false;
        // Allow is recomputed on each hover entry: any non-enemy unit in the square of range 1
        // around the first door tile permits opening.
        List<Tile> tileList = Board.GetAllTilesInSquareRange2D(doorTiles[0].coordinates, 1);
        foreach (Tile t in tileList)
        {
            if (t.unit != null && t.unit.type != UNIT_TYPE.ENEMY)
                allow = true;
        }
        if (!allow) return;
        if (openIcons != null && !locked)
        {
            foreach (SpriteRenderer s in openIcons)
            {
                s.enabled = true;
            }
        }
    }

    void OnMouseExit()
    {
        allow = false;
        if (openIcons != null)
        {
            foreach (SpriteRenderer s in openIcons)
            {
                s.enabled = false;
            }
        }
    }

    void OnMouseOver()
    {
        // Opens on right-button release while hovering, using the allow value from the last
        // OnMouseEnter.
        if (Input.GetMouseButtonUp(1) && allow)
            OpenDoor();
    }
}
