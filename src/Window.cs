/*
 * Base UI window that carries a WINDOW_TYPE tag.
 */
using UnityEngine;

public class Window : MonoBehaviour
{
    public WINDOW_TYPE type;
}
