/*
 * Forwards a chosen ping index from this wheel to the in-game HUD.
 */
using UnityEngine;

public class PingWheel : MonoBehaviour
{
    public void SetPing(int index)
    {
        IngameHUD.instance.SetPing(index);
    }
}
