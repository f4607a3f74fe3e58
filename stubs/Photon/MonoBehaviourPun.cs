// Stand-in for Photon PUN's MonoBehaviourPun: a MonoBehaviour with photonView, the PhotonView on the same GameObject.
using UnityEngine;

namespace Photon.Pun
{
    public class MonoBehaviourPun : MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null) pvCache = GetComponent<PhotonView>();
                return pvCache;
            }
        }
    }
}
