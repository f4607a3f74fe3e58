// Stand-in for Cinemachine's CinemachineVirtualCamera: holds its targets and priority; the view is Camera.main's fixed top-down one.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
        public Transform LookAt;
        public int Priority = 10;
    }
}
