// Game-server stand-in: planet and channel lists and the channel switch (ChannelDlg, StateLobbySel).
namespace GameServer
{
    static class HandlersChannel
    {
        const int MaxPlanet = 20;   // the client pops exactly 20 planet names
        static State State { get { return Program.State; } }

        // 606 GW_PLANETLIST_REQ: -
        // 607: 20 x str planet name ("" past the last planet)
        [Handles(606)]
        static void PlanetList(Session s, Reader r)
        {
            var w = new Writer(607);
            // slot i names planet id i (ids start at 1), as StateLobbySel reads PlantName[planetId]
            for (int i = 0; i < MaxPlanet; i++) w.Str(i >= 1 && i <= State.Planets.Count ? State.Planets[i - 1] : "");
            s.Send(w);
        }

        // 608 GW_CHANNELLIST_REQ: -
        // 609: i32 n, u8 endFlag (0 = last chunk), n x {u16 planetId, u16 channelId, str name, i32 maxUser,
        //   i32 curUser, i32 expMulti, i32 goldMulti}. One chunk holds the whole list.
        [Handles(608)]
        static void ChannelList(Session s, Reader r)
        {
            var w = new Writer(609).I32(State.Channels.Count).U8(0);
            foreach (Channel c in State.Channels)
                w.U16(c.Planet).U16(c.Id).Str(c.Name).I32(c.Max).I32(State.CountIn(c)).I32(1).I32(1);
            s.Send(w);
        }

        // 611 GW_CHANNELSEL_REQ: u16 planetId, u16 channelId
        // 612: i32 code (SUCCESS; CHANNEL_ERROR for an unknown channel; PLAYER_NUM_FULL; LOAD_FAILED before login).
        //   Chosen from a room (the room's channel dialog), the client goes on to that channel's hub: the room is left.
        [Handles(611)]
        static void ChannelSelect(Session s, Reader r)
        {
            int planet = r.U16(), channel = r.U16();
            Channel c = State.FindChannel(planet, channel);
            Code code = c == null ? Code.CHANNEL_ERROR : State.Enter(s, c);
            if (code == Code.SUCCESS && s.Room != null) State.Unseat(s);
            s.Send(new Writer(612).I32((int)code));
        }
    }
}
