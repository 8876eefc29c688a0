/*
 * A serializable message for the playback link, made of a command type, a parameter code naming
 * what is asked or answered, a value of any type and a numeric Id. PlaybackSession serializes it
 * into outgoing frames and hands each deserialized incoming one to its receive element.
 */
using System;

namespace Quasaren.Net.PlaybackServer.PlaybackServer_Common.Command
{
    [Serializable]
    public class Command
    {
        public Command()
        { }
        public Command(CommandType ct, CommandParameters cp, object obj)
        {
            commandType = ct;
            parameter = cp;
            parameterValue = obj;
        }

        CommandType commandType = CommandType.Null;
        public CommandType CommandType
        {
            get { return commandType; }
            set { commandType = value; }
        }

        CommandParameters parameter = CommandParameters.Null;
        public CommandParameters Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        object parameterValue = null;
        public object ParameterValue
        {
            get { return parameterValue; }
            set { parameterValue = value; }
        }

        public long Id { get; set; }

        /// <summary>
        /// Only Parameter and ParameterValue are set, so CommandType stays Null rather than Answer
        /// and Id stays 0.
        /// </summary>
        public static Command CreateAnswer(CommandParameters Parameters, object PValue = null)
        {
            Command cmd = new Command
            {
                Parameter = Parameters,
                ParameterValue = PValue
            };
            return cmd;
        }

        public override string ToString()
        {
            // Prints the value's type name, not the value itself; a null ParameterValue leaves the
            // last part empty.
            return $"{CommandType} {Parameter} {ParameterValue?.GetType().Name}";
        }
    }
}
