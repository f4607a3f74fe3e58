// Stand-in for Photon PUN's MonoBehaviourPunCallbacks: virtual callbacks that PhotonNetwork calls on every active, enabled instance.
namespace Photon.Pun
{
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnEnable() { }

        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedRoom() { }
    }
}
