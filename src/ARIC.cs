/*
 * Moves a companion object that follows the transform tagged "Prof" and, when asked, flies off to
 * hack an access point or to hover over a scouted tile. Each frame, Update picks a target from
 * three flags: hacking comes before scouting, and scouting comes before following. HackAccessPoint
 * and ScoutArea set a target and clear the following flag, and ReturnToNathan sets it again. While
 * hacking, getting within 1.6 units of the access point calls StartHack, which opens the doors and
 * schedules the return one second later.
 */
using UnityEngine;

public class ARIC : MonoBehaviour
{
    [SerializeField] private Transform nathan;
    [SerializeField] private float smoothTime = 2.0f;
    [SerializeField] private float maxSpeed = 3.0f;
    [SerializeField] private float rotationSpeed = 0.5f;

    /// <summary>
    /// This offset is in the followed transform's local space, so it turns with that transform.
    /// With the default, the companion sits half a unit to the left, 1.5 units up and half a unit
    /// behind.
    /// </summary>
    [SerializeField] private Vector3 targetOffset = new Vector3(-0.5f, 1.5f, -0.5f);

    [SerializeField] private SECTR_AudioSource audioSource;

    public Vector3 TargetOffset
    {
        get => this.targetOffset;
        set => this.targetOffset = value;
    }

    /// <summary>
    /// SmoothDamp reads and writes this velocity every frame. It carries over when the target
    /// changes, so the motion has no sudden jump.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    private AccessPoint hackTarget = null;
    private Transform scoutTarget = null;
    private bool onNathan = true;
    private bool isHacking;
    private bool isScouting;

    public void Setup(Transform nathanTransform) {
        nathan = nathanTransform;
        audioSource = GetComponent<SECTR_PointSource>();
    }

    public void PlayVocal() {
        audioSource?.Play();
    }

    // Update is called once per frame
    void Update()
    {
        // If no transform was assigned, this searches the scene by tag, and it repeats every frame
        // until it finds one.
        if (nathan == null) {
            nathan = GameObject.FindGameObjectWithTag("Prof").transform;
        }

        Vector3 targetPosition = Vector3.zero;
        if (this.isHacking) {
            // The companion hovers 1.5 units above and half a unit behind the access point,
            // measured in the access point's own local frame.
            targetPosition = this.hackTarget.transform.TransformPoint(new Vector3(0.0f, 1.5f, -0.5f));
            transform.LookAt(this.hackTarget.transform.position);

        }
        else if (this.isScouting) {
            targetPosition = this.scoutTarget.TransformPoint(new Vector3(0.0f, 1.5f, -0.5f));
        }
        else if(this.onNathan){
            targetPosition = nathan.TransformPoint(targetOffset);
            transform.rotation = Quaternion.Lerp(transform.rotation, nathan.rotation, Time.deltaTime * rotationSpeed);
        }

        // When all three flags are false, nothing moves the companion, so it stays where it is.
        if (this.isHacking || this.isScouting || this.onNathan) {
            transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref velocity, smoothTime, maxSpeed);
        }

        // StartHack clears isHacking, so this check does not fire again on later frames.
        if (this.hackTarget != null && this.isHacking && Vector3.Distance(transform.position, hackTarget.transform.position) < 1.6f) {
            print("starting hack on access point");
            this.StartHack();
        }
    }

    public void HackAccessPoint(AccessPoint point) {
        PlayVocal();
        this.isHacking = true;
        this.onNathan = false;
        this.hackTarget = point; 
    }

    private void StartHack() {
        // Play Hacking Sound

        PlayVocal();
        // Invoke calls ReturnToNathan by name one second later, so the companion waits at the
        // access point before it follows again.
        Invoke("ReturnToNathan", 1f);
        this.isHacking = false;

        this.hackTarget.OpenDoors();
    }

    /// <summary>
    /// Scouting does not clear isHacking, so if both flags are set, Update still uses the hack
    /// target.
    /// </summary>
    public void ScoutArea(Tile tile) {
        PlayVocal();
        this.scoutTarget = tile.transform;
        this.isScouting = true;
        this.onNathan = false;
    }

    public void ReturnToNathan() {
        this.isScouting = false;
        this.isHacking = false;
        this.onNathan = true;
    }
}
