// Stand-in for Photon PUN's PhotonView: a networked object's id and owner; RPC runs the [PunRPC] method on this GameObject's components (no other clients exist).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class PhotonView : MonoBehaviour
    {
        private int viewId;
        private int ownerActorNr;

        public int ViewID { get => viewId; set => viewId = value; }
        public int OwnerActorNr { get => ownerActorNr; set => ownerActorNr = value; }
        public bool IsRoomView => ownerActorNr == 0;
        public Player Owner => IsRoomView ? PhotonNetwork.MasterClient : PhotonNetwork.CurrentRoom?.GetPlayer(ownerActorNr);

        // Outside a room everything in this process is local, so it is mine.
        public bool IsMine =>
            !PhotonNetwork.InRoom
            || ownerActorNr == PhotonNetwork.LocalPlayer.ActorNumber
            || (IsRoomView && PhotonNetwork.IsMasterClient);

        // Views placed in a scene get their id when they wake; networked clones have theirs already.
        private void Awake()
        {
            // This stub numbers scene views in the order they wake at run time, whereas PUN gives
            // scene PhotonViews their ViewID in the editor.
            if (viewId == 0) viewId = PhotonNetwork.NextSceneViewId();
        }

        /// <summary>
        /// Every target other than Others, OthersBuffered and a MasterClient call from a non-master
        /// runs at once on this client. In PUN, only the non-ViaServer "All" targets run locally
        /// right away; the ViaServer ones run only after the server relays them back.
        /// </summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (parameters == null) parameters = new object[0];
            switch (target)
            {
                case RpcTarget.Others:
                case RpcTarget.OthersBuffered:
                    return;
                case RpcTarget.MasterClient:
                    if (PhotonNetwork.InRoom && !PhotonNetwork.IsMasterClient) return;
                    break;
            }
            ExecuteRpc(methodName, parameters);
        }

        private void ExecuteRpc(string methodName, object[] parameters)
        {
            // Methods that take a PhotonMessageInfo get an empty one here, with no sender, view or
            // timestamp, whereas PUN fills these in.
            var info = new PhotonMessageInfo();
            bool found = false;
            foreach (MonoBehaviour component in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = FindRpc(component.GetType(), methodName, parameters, out bool withInfo);
                if (method == null) continue;
                found = true;
                object[] args = parameters;
                if (withInfo)
                {
                    args = new object[parameters.Length + 1];
                    parameters.CopyTo(args, 0);
                    args[parameters.Length] = info;
                }
                try { method.Invoke(component, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            if (!found)
                Debug.LogError("PhotonView with ID " + viewId + " has no matching [PunRPC] method '" + methodName + "' taking " + parameters.Length + " argument(s).");
        }

        private static MethodInfo FindRpc(Type type, string name, object[] args, out bool withInfo)
        {
            withInfo = false;
            var seen = new HashSet<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || !seen.Add(m.GetBaseDefinition())) continue;
                    if (!Attribute.IsDefined(m, typeof(PunRPC), true)) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (!Matches(ps, args)) continue;
                    withInfo = ps.Length == args.Length + 1;
                    return m;
                }
            }
            return null;
        }

        // Same count and types, optionally followed by a PhotonMessageInfo parameter.
        private static bool Matches(ParameterInfo[] ps, object[] args)
        {
            int n = args.Length;
            if (ps.Length != n && !(ps.Length == n + 1 && ps[n].ParameterType == typeof(PhotonMessageInfo))) return false;
            for (int i = 0; i < n; i++)
            {
                Type p = ps[i].ParameterType;
                if (args[i] == null ? p.IsValueType && Nullable.GetUnderlyingType(p) == null : !p.IsInstanceOfType(args[i]))
                    return false;
            }
            return true;
        }
    }
}
