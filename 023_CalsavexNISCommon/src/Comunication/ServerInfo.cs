/*
 * Describes the server: its IP addresses, kernel version and key policy, with CPU and RAM given as
 * strings.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class ServerInfo
    {
        public List<string> AdressesIP { get; set; }
        public string KernelVersion { get; set; }
        public KeyPolicy keyPolicy { get; set; }
        public string CPU { get; set; }
        public string RAM { get; set; }
    }
}
