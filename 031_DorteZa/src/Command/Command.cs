/*
 * Command wraps one message as a kind (question or answer), a parameter code naming the subject,
 * and an optional payload object. The static factories are the only way to attach a payload from
 * outside, because the three-argument constructor is private. CreateQuestion(parameter) forwards a
 * null payload, so a bare question and an answer differ only in CommandType.
 */
using Quasaren.Common.Base;
using System;

namespace DorteZa.Command
{
    [Serializable]
    public class Command
    { 
        public Command()
        {
            CommandType = CommandType.Null;
            Parameter = CommandParameters.Null;
        }

        public Command(CommandType commandType, CommandParameters parameter)
        {
            this.CommandType = commandType;
            this.Parameter = parameter;
        }

        /// <summary>
        /// Having no access modifier makes this constructor private, so other classes reach it only
        /// through CreateQuestion and CreateAnswer.
        /// </summary>
        Command(CommandType commandType, CommandParameters parameter, object obj)
        {
            this.CommandType = commandType;
            this.Parameter = parameter;
            this.ParameterValue = obj;
        }
        
        private CommandType commandType = CommandType.Null;
        public CommandType CommandType { get { return commandType; } set { commandType = value; } }

        private CommandParameters parameter = CommandParameters.Null;
        public CommandParameters Parameter { get { return parameter; } set { parameter = value; } }

        private object parameterValue = null;
        public object ParameterValue { get { return parameterValue; } set { parameterValue = value; } }
        

        /// <summary>
        /// No constructor or factory sets Id, so it stays 0 until a caller assigns it.
        /// </summary>
        public long Id { get; set; }

        public static Command CreateQuestion(CommandParameters parameter)
        {
            return CreateQuestion(parameter, null);
        }

        public static Command CreateQuestion(CommandParameters parameter, object val)
        {
            return new Command(CommandType.Question, parameter, val);
        }

        public static Command CreateAnswer(CommandParameters parameter, object obj)
        {
            return new Command(CommandType.Answer, parameter, obj);
        }
    }
}
