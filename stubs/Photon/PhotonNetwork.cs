// Stand-in for Photon PUN's PhotonNetwork: a one-client game server in this process (connect, one-player rooms, scene loading, networked instantiate); callbacks arrive on the frame loop.
using System;
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        internal const float Latency = 0.1f;
        internal const int LocalActorNumber = 1;

        private static int generation;
        private static bool connected;
        private static bool connecting;
        private static Room room;
        private static int lastSceneViewId;
        private static int lastPlayerViewId;
        private static readonly List<GameObject> spawned = new List<GameObject>();

        public static bool AutomaticallySyncScene { get; set; }
        public static Player LocalPlayer { get; private set; } = new Player(-1, "");

        public static string NickName
        {
            get => LocalPlayer.NickName;
            set => LocalPlayer.NickName = value;
        }

        public static bool IsConnected => connected;
        public static bool InRoom => room != null;
        public static Room CurrentRoom => room;
        public static bool IsMasterClient => room != null && room.MasterClientId == LocalPlayer.ActorNumber;
        public static Player MasterClient => room?.GetPlayer(room.MasterClientId);

        // Forgets connection, room and view ids and drops callbacks not yet delivered (for tests and restarts).
        public static void Reset()
        {
            generation++;
            connected = false;
            connecting = false;
            room = null;
            lastSceneViewId = 0;
            lastPlayerViewId = 0;
            spawned.Clear();
            AutomaticallySyncScene = false;
            LocalPlayer = new Player(-1, "");
        }

        public static bool ConnectUsingSettings()
        {
            if (connected || connecting)
            {
                Debug.LogWarning("ConnectUsingSettings() failed: the client is already connected or connecting.");
                return false;
            }
            connecting = true;
            Later(() =>
            {
                connecting = false;
                connected = true;
                Callbacks(cb => cb.OnConnectedToMaster());
            });
            return true;
        }

        public static void Disconnect()
        {
            if (!connected && !connecting) return;
            // In this stub, disconnecting only clears the state after the 0.1-second delay and
            // sends no OnDisconnected callback, whereas PUN does send one.
            Later(() =>
            {
                LeaveRoomNow();
                connecting = false;
                connected = false;
            });
        }

        /// <summary>
        /// Creating a room here sends only OnJoinedRoom, whereas PUN sends OnCreatedRoom before it.
        /// expectedUsers is ignored, and of the options only MaxPlayers is kept.
        /// </summary>
        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, string[] expectedUsers = null) =>
            EnterRoom("CreateRoom", roomName, roomOptions);

        /// <summary>
        /// Joining a room name that does not exist creates that room in this stub, whereas PUN's
        /// JoinRoom fails and calls OnJoinRoomFailed.
        /// </summary>
        public static bool JoinRoom(string roomName, string[] expectedUsers = null) =>
            EnterRoom("JoinRoom", roomName, null);

        // Every room holds only the local player, who is actor 1 and its master client.
        private static bool EnterRoom(string operation, string roomName, RoomOptions options)
        {
            if (!connected || room != null)
            {
                Debug.LogError(operation + " failed: the client must be connected to the master server and not in a room.");
                return false;
            }
            string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
            Later(() =>
            {
                if (!connected || room != null) return;
                LocalPlayer.ActorNumber = LocalActorNumber;
                room = new Room(name, options ?? new RoomOptions(), LocalActorNumber);
                room.AddPlayer(LocalPlayer);
                Callbacks(cb => cb.OnJoinedRoom());
            });
            return true;
        }

        // Leaving the room removes what this client instantiated, as PUN's clean-up on leave does.
        private static void LeaveRoomNow()
        {
            foreach (GameObject go in spawned)
                if (go != null) UnityEngine.Object.Destroy(go);
            spawned.Clear();
            room = null;
            LocalPlayer.ActorNumber = -1;
        }

        /// <summary>
        /// This stub loads the scene at once through SceneManager.LoadScene and ignores
        /// AutomaticallySyncScene, whereas PUN's LoadLevel loads the scene asynchronously.
        /// </summary>
        public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);
        public static void LoadLevel(int levelNumber) => SceneManager.LoadScene(levelNumber);

        /// <summary>
        /// group and data are ignored here, so the clone's views get no InstantiationData, whereas
        /// PUN would pass data on as InstantiationData.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (room == null)
            {
                Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". The client should be in a room.");
                return null;
            }
            return Spawn(prefabName, position, rotation, LocalPlayer.ActorNumber);
        }

        public static GameObject InstantiateRoomObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (!IsMasterClient)
            {
                Debug.LogError("Failed to InstantiateRoomObject prefab: " + prefabName + ". Only the master client in a room can do this.");
                return null;
            }
            return Spawn(prefabName, position, rotation, 0);
        }

        public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null) =>
            InstantiateRoomObject(prefabName, position, rotation, group, data);

        // The clone's views get their ids and owner before its Awake runs.
        private static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int ownerActorNr)
        {
            GameObject prefab = Resources.Load(prefabName) as GameObject;
            if (prefab == null)
            {
                Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the prefab is in a Resources folder.");
                return null;
            }
            GameObject spawn = UnityEngine.Engine.Instantiate(prefab, position, rotation, clone =>
            {
                foreach (PhotonView view in clone.GetComponentsInChildren<PhotonView>(true))
                {
                    view.ViewID = ownerActorNr == 0 ? NextSceneViewId() : ownerActorNr * 1000 + ++lastPlayerViewId;
                    view.OwnerActorNr = ownerActorNr;
                }
            });
            spawned.Add(spawn);
            return spawn;
        }

        internal static int NextSceneViewId() => ++lastSceneViewId;

        private static void Later(Action action)
        {
            int g = generation;
            UnityEngine.Engine.Schedule(Latency, () => { if (g == generation) action(); });
        }

        private static void Callbacks(Action<MonoBehaviourPunCallbacks> call)
        {
            foreach (MonoBehaviourPunCallbacks cb in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
                if (cb.isActiveAndEnabled) call(cb);
        }
    }
}
