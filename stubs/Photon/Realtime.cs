// Stand-in for Photon Realtime's Player, Room, RoomOptions, TypedLobby and DisconnectCause: the one-client server's players and rooms.
using System.Collections.Generic;
using Photon.Pun;

namespace Photon.Realtime
{
    public class Player
    {
        public Player(int actorNumber, string nickName, bool isLocal)
        {
            ActorNumber = actorNumber;
            NickName = nickName;
            IsLocal = isLocal;
        }

        public int ActorNumber { get; internal set; }
        public string NickName { get; set; }
        public bool IsLocal { get; }
        public bool IsMasterClient => PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.MasterClientId == ActorNumber;

        public override string ToString() => "#" + ActorNumber.ToString("00") + " '" + NickName + "'";
    }

    public class RoomOptions
    {
        public int MaxPlayers { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsOpen { get; set; } = true;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public class Room
    {
        private readonly Dictionary<int, Player> players = new Dictionary<int, Player>();

        internal Room(string name, RoomOptions options, int masterClientId)
        {
            Name = name;
            MaxPlayers = options.MaxPlayers;
            IsVisible = options.IsVisible;
            IsOpen = options.IsOpen;
            MasterClientId = masterClientId;
        }

        public string Name { get; }
        public int MaxPlayers { get; set; }
        public bool IsVisible { get; set; }
        public bool IsOpen { get; set; }
        public int MasterClientId { get; }
        public int PlayerCount => players.Count;
        public Dictionary<int, Player> Players => players;

        internal void AddPlayer(Player p) => players[p.ActorNumber] = p;
        public Player GetPlayer(int id) => players.TryGetValue(id, out Player p) ? p : null;

        public override string ToString() => "Room: '" + Name + "' " + (IsVisible ? "visible" : "hidden") + "," + (IsOpen ? "open" : "closed") + " " + MaxPlayers + " max, " + PlayerCount + " players";
    }

    public enum DisconnectCause
    {
        None,
        ExceptionOnConnect,
        Exception,
        ServerTimeout,
        ClientTimeout,
        DisconnectByServerLogic,
        DisconnectByClientLogic,
        MaxCcuReached,
    }
}
