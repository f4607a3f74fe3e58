// Stand-in for Photon Realtime's Player, Room and RoomOptions: the one-client server's players and rooms.
using System.Collections.Generic;

namespace Photon.Realtime
{
    public class Player
    {
        public Player(int actorNumber, string nickName)
        {
            ActorNumber = actorNumber;
            NickName = nickName;
        }

        public int ActorNumber { get; internal set; }
        public string NickName { get; set; }
    }

    public class RoomOptions
    {
        public int MaxPlayers { get; set; }
    }

    public class Room
    {
        private readonly Dictionary<int, Player> players = new Dictionary<int, Player>();

        internal Room(string name, RoomOptions options, int masterClientId)
        {
            Name = name;
            MaxPlayers = options.MaxPlayers;
            MasterClientId = masterClientId;
        }

        public string Name { get; }
        public int MaxPlayers { get; set; }
        public int MasterClientId { get; }
        public int PlayerCount => players.Count;
        public Dictionary<int, Player> Players => players;

        internal void AddPlayer(Player p) => players[p.ActorNumber] = p;
        public Player GetPlayer(int id) => players.TryGetValue(id, out Player p) ? p : null;
    }
}
