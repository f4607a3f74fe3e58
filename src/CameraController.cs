using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

/// <summary>
/// Top-down camera rig (a body that pans, rotates, zooms and moves between the board's height
/// levels) and the switch to the units' action cameras.
/// </summary>
public class CameraController : MonoBehaviour
{
    public static CameraController instance;

    /// <summary>
    /// The height level the rig is on, 0 being the ground level.
    /// </summary>
    public int currentCam { get; private set; }
    public CinemachineVirtualCamera currentActionCam { get; private set; }

    [SerializeField] private Transform body = null;
    [SerializeField] private CinemachineVirtualCamera topDownCam = null;
    [SerializeField] private GameObject glitchEffect = null;

    [SerializeField] private float levelHeight = 4f;
    [SerializeField] private float moveSpeed = 10f;
    [SerializeField] private float zoomStep = 2f;
    [SerializeField] private float minZoom = 5f;
    [SerializeField] private float maxZoom = 30f;

    private Vector3 zoomDirection;
    private float zoom;
    private bool topDown = true;

    private Dictionary<UNIT_TYPE, Unit> unitCams = new Dictionary<UNIT_TYPE, Unit>();
    private List<Transform> fogOfWarUnits = new List<Transform>();

    private void Awake()
    {
        instance = this;

        if (body == null)
        {
            body = transform;
        }
        currentCam = Mathf.RoundToInt(body.position.y / levelHeight);

        // The top-down camera zooms along the line from the body to its starting offset.
        if (topDownCam != null)
        {
            zoom = Mathf.Clamp(topDownCam.transform.localPosition.magnitude, minZoom, maxZoom);
            zoomDirection = topDownCam.transform.localPosition.normalized;
            topDownCam.transform.localPosition = zoomDirection * zoom;
        }

        if (glitchEffect != null)
        {
            glitchEffect.SetActive(false);
        }
    }

    public Vector3 GetBody()
    {
        return body.position;
    }

    public bool IsTopDown()
    {
        return topDown;
    }

    #region Top-down movement
    /// <summary>
    /// Keeps the level within the board's levels.
    /// </summary>
    public void MoveToHeight(int level)
    {
        currentCam = Mathf.Clamp(level, 0, Mathf.Max(0, Board.zSize - 1));
        body.position = new Vector3(body.position.x, currentCam * levelHeight, body.position.z);
    }

    public void PanToPosition(Vector3 position)
    {
        body.position = new Vector3(position.x, body.position.y, position.z);
    }

    /// <summary>
    /// Centres the rig on the tile and moves it to the tile's level.
    /// </summary>
    public void PanToTile(Tile tile)
    {
        if (tile == null)
        {
            return;
        }
        PanToPosition(tile.transform.position);
        MoveToHeight(tile.coordinates[2]);
    }

    public void Rotate(float angle)
    {
        body.Rotate(0f, angle, 0f);
    }

    public void MoveX(float value)
    {
        Move(new Vector2(value, 0f));
    }

    public void MoveZ(float value)
    {
        Move(new Vector2(0f, value));
    }

    /// <summary>
    /// Moves along the ground relative to the rig's facing: x to its right, y to its front.
    /// </summary>
    public void Move(Vector2 direction)
    {
        Vector3 forward = body.rotation * Vector3.forward;
        Vector3 right = body.rotation * Vector3.right;
        forward.y = 0f;
        right.y = 0f;

        Vector3 move = right.normalized * direction.x + forward.normalized * direction.y;
        body.position += move * moveSpeed * Time.deltaTime;
    }

    /// <summary>
    /// A positive value zooms in, a negative one out.
    /// </summary>
    public void Zoom(float value)
    {
        if (topDownCam == null)
        {
            return;
        }
        zoom = Mathf.Clamp(zoom - value * zoomStep, minZoom, maxZoom);
        topDownCam.transform.localPosition = zoomDirection * zoom;
    }
    #endregion

    #region Unit cameras
    public void SetupUnitCam(Unit unit)
    {
        unitCams[unit.type] = unit;

        if (unit.ForwardCam != null)
        {
            unit.ForwardCam.enabled = false;
        }
        if (unit.ShoulderCam != null)
        {
            unit.ShoulderCam.enabled = false;
        }
    }

    /// <summary>
    /// Makes the shoulder camera of the unit of that type (or its forward camera when useOtherCam
    /// is set) the current action camera, looking at the target.
    /// </summary>
    public void SwitchToUnitCam(UNIT_TYPE type, Transform target, bool useOtherCam)
    {
        Unit unit;
        if (!unitCams.TryGetValue(type, out unit) || unit == null)
        {
            Debug.LogWarning("no unit camera registered for " + type);
            return;
        }

        CinemachineVirtualCamera cam = useOtherCam ? unit.ForwardCam : unit.ShoulderCam;
        if (cam == null)
        {
            return;
        }

        if (currentActionCam != null)
        {
            currentActionCam.enabled = false;
        }
        if (topDownCam != null)
        {
            topDownCam.enabled = false;
        }

        cam.LookAt = target;
        cam.transform.LookAt(target);
        cam.enabled = true;
        currentActionCam = cam;
        topDown = false;
    }

    public void SwitchToTopDownCam()
    {
        if (currentActionCam != null)
        {
            currentActionCam.enabled = false;
        }
        if (topDownCam != null)
        {
            topDownCam.enabled = true;
        }
        topDown = true;
    }
    #endregion

    public void Glitch(bool on, float seconds)
    {
        if (glitchEffect == null)
        {
            return;
        }
        StopAllCoroutines();
        glitchEffect.SetActive(on);
        if (on)
        {
            StartCoroutine(GlitchOff(seconds));
        }
    }

    private IEnumerator GlitchOff(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        glitchEffect.SetActive(false);
    }

    public void RegisterUnitInFogOfWar(Transform unit)
    {
        if (!fogOfWarUnits.Contains(unit))
        {
            fogOfWarUnits.Add(unit);
        }
    }
}
