// Game-server stand-in: gateway requests of the login screen (StateLogin): register, log in, try play. Replies are
// laid out as StateLogin's MSG_REGISTER_ACK, MSG_LOGIN_ACK, MSG_GW_TRY_PLAY_ACK and MSG_GW_CHANNELSEL_ACK pop them.
using System;

namespace GameServer
{
    static class HandlersLogin
    {
        static State State { get { return Program.State; } }
        static Settings Settings { get { return Program.Settings; } }

        // 600 GW_REGISTER_REQ: str user, str password, str deviceId, str appId
        // 601: i32 code; SUCCESS -> str userId, str password
        [Handles(600)]
        static void Register(Session s, Reader r)
        {
            string user = r.Str(), password = r.Str(), device = r.Str();
            var w = new Writer(601);
            Code code = Settings["register"] != "1" ? Code.DISABLED
                : State.DeviceBanned(device) ? Code.BAN
                : State.Find(user) != null ? Code.EXIST
                : Code.SUCCESS;
            w.I32((int)code);
            if (code == Code.SUCCESS)
            {
                Account a = State.NewAccount(user, password, device, false);
                w.Str(a.UserId).Str(a.Password);
            }
            s.Send(w);
        }

        // 602 GW_LOGIN_REQ: str user (name or user id), str password (or the SDK token), i32 MVersion, i32 SVersion,
        //   then str appId, str user, str deviceId; or (teach/garden path) only str deviceId. A non-empty appId is a
        //   channel SDK's login: the channel has signed the user in (its token stands for the password), so the account
        //   of that user id is found or made, as a channel's players never register.
        // 603: i32 code; SUCCESS -> str userId, i32 resourceVersion, i32 gameVersion, u8 isFirstInit, str ipPort,
        //   str refreshToken, u16 newPlayerStep, u8 isFirstLogin, str serverCode. Then the push 612 (channel entered).
        [Handles(602)]
        static void Login(Session s, Reader r)
        {
            string user = r.Str(), password = r.Str();
            r.I32(); r.I32();
            bool channel = r.More && r.Str() != "" && r.More && password != "";
            Account a = State.Find(user) ?? (channel ? State.NewAccount(user, password, "", false) : null);
            Code code = a == null ? Code.ID_ERROR
                : !channel && a.Password != password ? Code.PSWD_ERROR
                : a.Status == "banned" ? Code.FORBIDDEN
                : a.Status == "frozen" ? Code.FREEZE
                : Code.SUCCESS;
            var w = new Writer(603).I32((int)code);
            if (code != Code.SUCCESS) { s.Send(w); return; }
            bool first = a.Logins == 0;
            State.Login(s, a);
            s.RefreshToken = Guid.NewGuid().ToString("N");
            w.Str(a.UserId).I32(Settings.Int("config-version")).I32(Settings.Int("game-version")).U8(a.FirstInit)
             .Str(Settings["host"] + ":" + Settings["tcp-port"]).Str(s.RefreshToken).U16(a.NewPlayerStep)
             .U8(first ? 1 : 0).Str("1");
            s.Send(w);
            if (a.FirstInit == 0) EnterChannel(s);
        }

        // 613 GW_TRY_PLAY_REQ: str deviceId, i32 MVersion, i32 SVersion
        // 614: i32 code; SUCCESS -> str userId, i32 resourceVersion, i32 gameVersion, u8 isFirstInit. Then the push 612.
        [Handles(613)]
        static void TryPlay(Session s, Reader r)
        {
            string device = r.Str();
            var w = new Writer(614);
            Account a = null;
            foreach (Account x in State.Accounts) if (x.Guest && x.DeviceId == device) a = x;
            Code code = State.DeviceBanned(device) || (a != null && a.Status == "banned") ? Code.BAN : Code.SUCCESS;
            w.I32((int)code);
            if (code == Code.SUCCESS)
            {
                if (a == null) a = State.NewAccount(null, "", device, true);
                State.Login(s, a);
                w.Str(a.UserId).I32(Settings.Int("config-version")).I32(Settings.Int("game-version")).U8(a.FirstInit);
            }
            s.Send(w);
            if (code == Code.SUCCESS && a.FirstInit == 0) EnterChannel(s);
        }

        // 612 GW_CHANNELSEL_ACK pushed after a login: i32 code (SUCCESS, or PLAYER_NUM_FULL when every channel is full).
        // A first-init account names its character first (StateNewPlayer / StatePlayer) and enters after that (604).
        static void EnterChannel(Session s)
        {
            s.Send(new Writer(612).I32((int)State.Enter(s, null)));
            Notices(s);
        }

        // The operator's notices, --notice-seconds after the login: each of --gm-notices as 716 XG_NOTICEMSG_ACK (str text),
        // each of --announcements as 822 XG_BANNER_ACK (i32 0, u8 type 1: the plain banner, str text, then title, age,
        // man and woman, which only a wedding's banner fills: empty).
        static void Notices(Session s)
        {
            string[] gm = Settings.List("gm-notices", '|'), banners = Settings.List("announcements", '|');
            if (gm.Length + banners.Length == 0) return;
            new System.Threading.Thread(() =>
            {
                System.Threading.Thread.Sleep(Settings.Int("notice-seconds") * 1000);
                if (s.Closed) return;
                foreach (string text in gm) s.Send(new Writer(716).Str(text));
                foreach (string text in banners) s.Send(new Writer(822).I32(0).U8(1).Str(text).Str("").Str("").Str("").Str(""));
            }) { IsBackground = true }.Start();
        }
    }
}
