// Stand-in for Cinemachine's CinemachineVirtualCamera: holds its LookAt target; the view is Camera.main's fixed top-down one.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform LookAt;
    }
}
