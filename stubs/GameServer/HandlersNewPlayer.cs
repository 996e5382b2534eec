// Game-server stand-in: a new player's requests: naming the character (StateNewPlayer / StatePlayer) and the
// new-player guide step (StateGuide), which the account keeps and the next login (603) hands back.
using System.Linq;

namespace GameServer
{
    public partial class Account
    {
        public string Nick = "";
    }

    static class HandlersNewPlayer
    {
        static State State { get { return Program.State; } }

        // 604 GW_CHAR_CREAT_REQ: str name, u8 gender. 605: i32 code (EXIST: another character has the name).
        // A created character is no longer first-init; it enters a channel as after a login (the push 612).
        [Handles(604)]
        static void CreateCharacter(Session s, Reader r)
        {
            string name = r.Str().Trim();
            byte gender = r.U8();
            Code code = s.Account == null ? Code.LOAD_FAILED
                : name.Length == 0 ? Code.ILLEGAL
                : State.Accounts.Any(a => a != s.Account && a.Nick == name) ? Code.EXIST
                : Code.SUCCESS;
            if (code == Code.SUCCESS)
            {
                s.Account.Nick = name;
                s.Account.Sex = gender;
                s.Account.FirstInit = 0;
                State.Save();
                Program.Log(s.Name + " named " + name);
            }
            s.Send(new Writer(605).I32((int)code));
            if (code == Code.SUCCESS) s.Send(new Writer(612).I32((int)State.Enter(s, null)));
        }

        // 779 XG_NEWPLAYER_STEP_UPDATE_REQ: u8 step. 780: u8 step, i32 result (0: kept).
        [Handles(779)]
        static void StepUpdate(Session s, Reader r)
        {
            byte step = r.U8();
            if (s.Account == null) return;
            s.Account.NewPlayerStep = step;
            State.Save();
            Program.Log(s.Name + " new-player step " + step);
            s.Send(new Writer(780).U8(step).I32(0));
        }
    }
}
