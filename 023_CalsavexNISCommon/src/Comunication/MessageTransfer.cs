using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
namespace Calsavex.NIS.Common.Comunication
{
    /// <summary>
    /// Message class use to synchronize Command result an status
    /// </summary>
    [Serializable]
    public class MessageTransfer
    {
        /// <summary>
        /// uniq id of the current comand
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// Type of the command execute on server side
        /// </summary>
        public CommandType commandType { get; set; }
        /// <summary>
        /// Type of the status result (Error, Done, Working)
        /// </summary>
        public CommandResult commandResult { get; set; }
        /// <summary>
        /// Progression in percent
        /// </summary>
        public int progress { get; set; }
        /// <summary>
        /// Result data of the current command. Can be null see status and type to identify result
        /// </summary>
        public Object result { get; set; }
        /// <summary>
        /// content use full to other command (ex: a client tell the server to transfer a file => client can send progression to the server so the server can tell where is the progression to others client)
        /// </summary>
        public Object data { get; set; }


        /// <summary>
        /// Needed so the message can be built empty and filled in through its properties.
        /// </summary>
        public MessageTransfer() { }
    }
}
