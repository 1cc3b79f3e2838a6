/*
 * Parses a command string of the form Screen.NameSpace.Object.Command(Argument) into its parts. It
 * reads the dotted names from the right, so shorter strings fill Command first, then Object,
 * NameSpace and Screen. An argument that contains a dot is parsed again into a nested SubCommand,
 * and ToString prints the whole chain.
 */
#region

using Mobilus.Helper;

#endregion

namespace Mobilus
{
    public class CommandInfo
    {
        public string NameSpace;
        public string Screen;
        public string Object;
        public string Command;
        public string Argument;
        public CommandInfo SubCommand;

        public CommandInfo()
        {
        }

        public CommandInfo(string NameSpace, string Screen, string Object, string Command, string Paramater)
        {
        }

        /// <summary>
        /// Example: "Main.Media.Player.Play(Skin.Show)" gives Screen Main, NameSpace Media, Object
        /// Player, Command Play and Argument "Skin.Show". It also gives a SubCommand with Object
        /// Skin and Command Show.
        /// </summary>
        public CommandInfo(string RawCommandString)
        {
            int FirstBracket = RawCommandString.IndexOf("(");
            // No bracket (-1) or a bracket at position 0 makes the whole string the command name
            // and leaves the argument empty.
            if (FirstBracket <= 0)
                FirstBracket = RawCommandString.Length;
            string command = RawCommandString.Substring(0, FirstBracket);
            string[] Sequence = command.Split(".".ToCharArray());
            string arguments = RawCommandString.Substring(FirstBracket);

            if (Sequence.Length - 1 >= 0)
                Command = Sequence[Sequence.Length - 1];
            if (Sequence.Length - 2 >= 0)
                Object = Sequence[Sequence.Length - 2];
            if (Sequence.Length - 3 >= 0)
                NameSpace = Sequence[Sequence.Length - 3];
            if (Sequence.Length - 4 >= 0)
                Screen = Sequence[Sequence.Length - 4];
            Argument = arguments.TrimEnd(")".ToCharArray()).Trim("(".ToCharArray());
            // A dot at position 0 does not start a subcommand.
            if (Argument.IndexOf(".") > 0)
                SubCommand = new CommandInfo(Argument);
            Log.Verbose("Parsed Command:" + ToString());
        }

        public override string ToString()
        {
            return SubCommand == null
                       ? string.Format(
                                       "Screen:[{0}] Namespace:[{1}] Object:[{2}] Command:[{3}] Argument:[{4}] SubCommand:({5})",
                                       Screen, NameSpace, Object, Command, Argument, "null")
                       : string.Format(
                                       "Screen:[{0}] Namespace:[{1}] Object:[{2}] Command:[{3}] Argument:[{4}] SubCommand:({5})",
                                       Screen, NameSpace, Object, Command, Argument, SubCommand.ToString());
        }
    } //End class
} //End Namespace
