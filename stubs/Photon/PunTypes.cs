// Stand-in for Photon PUN's small types: the PunRPC attribute, RpcTarget, IPunObservable, PhotonStream and PhotonMessageInfo.
using System;
using System.Collections.Generic;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public enum RpcTarget
    {
        All,
        Others,
        MasterClient,
        AllBuffered,
        OthersBuffered,
        AllViaServer,
        AllBufferedViaServer,
    }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    // Written values are queued; a reading stream hands them back in order.
    public class PhotonStream
    {
        private readonly Queue<object> values = new Queue<object>();

        public PhotonStream(bool write, object[] incomingData)
        {
            IsWriting = write;
            if (incomingData != null) foreach (object o in incomingData) values.Enqueue(o);
        }

        public bool IsWriting { get; }

        public void SendNext(object obj) => values.Enqueue(obj);
        public object ReceiveNext() => values.Dequeue();
    }

    public struct PhotonMessageInfo
    {
    }
}
