/*
 * Debug keys for the virtual cameras. C toggles this camera and enables the camera tagged
 * "TopDownCam" whenever it turns this one off. V points this camera and its parent at the
 * transform tagged "Prof".
 */
using Cinemachine;
using UnityEngine;

public class CamTest : MonoBehaviour
{
    private CinemachineVirtualCamera camController;

    // Start is called before the first frame update
    private void Start()
    {
        this.camController = GetComponent<CinemachineVirtualCamera>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.C)) {
            if (camController.enabled) {
                camController.enabled = false;
                GameObject.FindGameObjectWithTag("TopDownCam").GetComponent<CinemachineVirtualCamera>().enabled = true;
            }
            else if (!camController.enabled) {
                camController.enabled = true;
            }
        }

        if (Input.GetKeyUp(KeyCode.V)) {
            this.camController.LookAt = GameObject.FindGameObjectWithTag("Prof").transform;
            transform.parent.LookAt(GameObject.FindGameObjectWithTag("Prof").transform);
        }
    }
}
