using System;
using Rockey4NDClass;

namespace Rockey4ND
{
    /// <summary>
    /// Wrapper for the ROCKEY4ND API.
    /// </summary>
    public class KeyRockey4ND
    {
        /// <summary>
        /// Handle to the ROCKEY4ND device
        /// </summary>
        private ushort handle;
        /// <summary>
        /// 1st parameter
        /// </summary>
        private ushort p1;
        /// <summary>
        /// 2nd parameter
        /// </summary>
        private ushort p2;
        /// <summary>
        /// 3rd parameter
        /// </summary>
        private ushort p3;
        /// <summary>
        /// 4th parameter
        /// </summary>
        private ushort p4;
        /// <summary>
        /// 1st parameter with length 32bit
        /// </summary>
        private uint lp1;
        /// <summary>
        /// 2nd parameter with length 32bit
        /// </summary>
        private uint lp2;
        /// <summary>
        /// Error code
        /// </summary>
        private uint errorcode;
        /// <summary>
        /// Identifier of ROCKEY4ND
        /// </summary>
        private uint hid;
        /// <summary>
        /// Calculate Starting point
        /// </summary>
        private ushort startingpoint;
        /// <summary>
        /// Buffer for calling API
        /// </summary>
        private byte[] buf = new byte[10];
        /// <summary>
        /// Buffer for calling WriteArithmetic()
        /// </summary>
        private byte[] bufArithmetic = new byte[1000];
        /// <summary>
        /// ROCKEY4ND API 
        /// </summary>
        private Rockey4NDClass.Rockey4ND R4nd = new Rockey4NDClass.Rockey4ND();
        /// <summary>
        /// ROCK4ND commands
        /// </summary>
        private enum Ry4Cmd : ushort
        {
            /// <summary>
            /// These numbers are sent to the device as the command code. RY_FIND is 1 and each
            /// later member is one more, so inserting or reordering members changes every code
            /// after it.
            /// </summary>
            RY_FIND = 1,
            RY_FIND_NEXT,
            RY_OPEN,
            RY_CLOSE,
            RY_READ,
            RY_WRITE,
            RY_RANDOM,
            RY_SEED,
            RY_WRITE_USERID,
            RY_READ_USERID,
            RY_SET_MODULE,
            RY_CHECK_MODULE,
            RY_WRITE_ARITHMETIC,
            RY_CALCULATE1,
            RY_CALCULATE2,
            RY_CALCULATE3,
            RY_DECREASE
        };
        /// <summary>
        /// ROCKEY4ND error codes
        /// </summary>
        public enum Ry4ErrCode : uint
        {
            /// <summary>
            /// Each call's return value is compared with these; ERR_SUCCESS (0) is the only value
            /// the methods treat as success.
            /// </summary>
            ERR_SUCCESS = 0,
            ERR_NO_PARALLEL_PORT = 1,
            ERR_NO_DRIVER = 2,
            ERR_NO_ROCKEY = 3,
            ERR_INVALID_PASSWORD = 4,
            ERR_INVALID_PASSWORD_OR_ID = 5,
            ERR_SETID = 6,
            ERR_INVALID_ADDR_OR_SIZE = 7,
            ERR_UNKNOWN_COMMAND = 8,
            ERR_NOTBELEVEL3 = 9,
            ERR_READ = 10,
            ERR_WRITE = 11,
            ERR_RANDOM = 12,
            ERR_SEED = 13,
            ERR_CALCULATE = 14,
            ERR_NO_OPEN = 15,
            ERR_OPEN_OVERFLOW = 16,
            ERR_NOMORE = 17,
            ERR_NEED_FIND = 18,
            ERR_DECREASE = 19,
            ERR_AR_BADCOMMAND = 20,
            ERR_AR_UNKNOWN_OPCODE = 21,
            ERR_AR_WRONGBEGIN = 22,
            ERR_AR_WRONG_END = 23,
            ERR_AR_VALUEOVERFLOW = 24,
            ERR_TOOMUCHTHREAD = 25,
            ERR_RECEIVE_NULL = 256,
            ERR_PRNPORT_BUSY = 257,
            ERR_UNKNOWN_SYSTEM = 258,
            ERR_UNKNOWN = 65535
        };
        /// <summary>
        /// Class constructor
        /// </summary>
        public KeyRockey4ND()
        {
        }

        #region Properties
        /// <summary>
        /// Return error code
        /// </summary>
        public uint ErrorCode
        {
            // Holds the result of the most recent call only; every wrapper overwrites it,
            // including on success.
            get { return errorcode; }
        }

        /// <summary>
        /// Read/Write HID
        /// </summary>
        public uint HID
        {
            // Find, find-next and open pass hid by reference in the first 32-bit slot, so whatever
            // the library leaves there is what the next Open sends.
            get { return hid; }
            set { hid = value; }
        }
        /// <summary>
        /// Setup starting point for GenerateSeedCode and WriteArithmetic
        /// </summary>
        public ushort StartingPoint
        {
            // Write-only, and 0 until set. WriteArithmetic passes the field itself by reference,
            // while the Calculate methods pass a copy.
            set { startingpoint = value; }
        }
        #endregion
        #region Public functions
        /// <summary>
        /// Returns error information
        /// </summary>
        /// <param name="errcode">Dller errcode</param>
        /// <returns>error information</returns>
        public string ErrorDescription(uint errcode)
        {
            // Codes without a case here, such as 1, 2 and 257, return an empty string.
            string errDescription = "";
            switch (errcode)
            {
                case (uint)Ry4ErrCode.ERR_SUCCESS:
                    errDescription = "Success";
                    break;
                case (uint)Ry4ErrCode.ERR_NO_ROCKEY:
                    errDescription = "No ROCKEY4ND dongle";
                    break;
                case (uint)Ry4ErrCode.ERR_INVALID_PASSWORD:
                    errDescription = "Found ROCKEY4ND dongle, but Basic passwords are incorect";
                    break;
                case (uint)Ry4ErrCode.ERR_INVALID_PASSWORD_OR_ID:
                    errDescription = "Wrong password or ROCKEY4ND HID";
                    break;
                case (uint)Ry4ErrCode.ERR_SETID:
                    errDescription = "Set ROCKEY4ND HID wrong";
                    break;
                case (uint)Ry4ErrCode.ERR_INVALID_ADDR_OR_SIZE:
                    errDescription = "Read/Write address or length is wrong";
                    break;
                case (uint)Ry4ErrCode.ERR_UNKNOWN_COMMAND:
                    errDescription = "No such command";
                    break;
                case (uint)Ry4ErrCode.ERR_NOTBELEVEL3:
                    errDescription = "Internal error";
                    break;
                case (uint)Ry4ErrCode.ERR_READ:
                    errDescription = "Read error";
                    break;
                case (uint)Ry4ErrCode.ERR_WRITE:
                    errDescription = "Write error";
                    break;
                case (uint)Ry4ErrCode.ERR_RANDOM:
                    errDescription = "Random number error";
                    break;
                case (uint)Ry4ErrCode.ERR_SEED:
                    errDescription = "Seed code error";
                    break;
                case (uint)Ry4ErrCode.ERR_CALCULATE:
                    errDescription = "Calculate error";
                    break;
                case (uint)Ry4ErrCode.ERR_NO_OPEN:
                    errDescription = "No open dongle before operating dongle";
                    break;
                case (uint)Ry4ErrCode.ERR_OPEN_OVERFLOW:
                    errDescription = "Too many dongles (>16)";
                    break;
                case (uint)Ry4ErrCode.ERR_NOMORE:
                    errDescription = "No more dongle";
                    break;
                case (uint)Ry4ErrCode.ERR_NEED_FIND:
                    errDescription = "No Find before FindNext";
                    break;
                case (uint)Ry4ErrCode.ERR_DECREASE:
                    errDescription = "Decrease error";
                    break;
                case (uint)Ry4ErrCode.ERR_AR_BADCOMMAND:
                    errDescription = "Arithmetic instruction error";
                    break;
                case (uint)Ry4ErrCode.ERR_AR_UNKNOWN_OPCODE:
                    errDescription = "Arithmetic operator error";
                    break;
                case (uint)Ry4ErrCode.ERR_AR_WRONGBEGIN:
                    errDescription = "Const number can't use on first arithmetic instruction";
                    break;
                case (uint)Ry4ErrCode.ERR_AR_WRONG_END:
                    errDescription = "Const number can't use on last arithmetic instruction";
                    break;
                case (uint)Ry4ErrCode.ERR_AR_VALUEOVERFLOW:
                    errDescription = "Const number>63";
                    break;
                case (uint)Ry4ErrCode.ERR_TOOMUCHTHREAD:
                    errDescription = "Too many (>100) threads in the single process open the dongle";
                    break;
                case (uint)Ry4ErrCode.ERR_RECEIVE_NULL:
                    errDescription = "Receive null";
                    break;
                case (uint)Ry4ErrCode.ERR_UNKNOWN_SYSTEM:
                    errDescription = "Unknown operating system";
                    break;
                case (uint)Ry4ErrCode.ERR_UNKNOWN:
                    errDescription = "Unknown error";
                    break;
            }
            return errDescription;
        }

        /// <summary>
        /// Check to see if any ROCKEY4ND dongle connects to LPT.
        /// </summary>
        /// <param name="password1">Password1</param>
        /// <param name="password2">Password2</param>
        /// <returns>True or fase</returns>
        public bool IsKeyConnected(ushort password1, ushort password2)
        {
            // The passwords take the first two 16-bit slots, and p3 and p4 carry whatever those
            // fields hold. Returns true only on ERR_SUCCESS; otherwise ErrorCode has the reason.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_FIND,ref handle,ref hid,ref lp2,ref password1,ref password2,ref p3,ref p4,buf);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Search for the next ROCKEY4ND, after calling of Find()
        /// </summary>
        /// <param name="password1">Password1</param>
        /// <param name="password2">Password2</param>
        /// <returns>True or false</returns>
        public bool FindNext(ushort password1, ushort password2)
        {
            // Must follow a find on this instance; the handle and hid left by that call are passed
            // back in.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_FIND_NEXT, ref handle, ref hid, ref lp2, ref password1, ref password2, ref p3, ref p4, buf);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Return the open status of the dongle, if it have had opened, all other api will return ERR_NO_OPEN(15).
        /// </summary>
        /// <param name="password1">Password1</param>
        /// <param name="password2">Password2</param>
        /// <returns>True or false</returns>
        public bool Open(ushort password1, ushort password2)
        {
            // The third and fourth password slots get the current p3 and p4 fields. They start at
            // zero, but other calls pass them by reference, so they may have been changed.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_OPEN, ref handle, ref hid, ref lp2, ref password1, ref password2, ref p3, ref p4, buf);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Return the open status of the dongle, if it have had opened, all other api will return ERR_NO_OPEN(15).
        /// </summary>
        /// <param name="password1">Password1</param>
        /// <param name="password2">Password2</param>
        /// <param name="password3">Password3</param>
        /// <param name="password4">Password4</param>
        /// <returns>True or false</returns>
        public bool Open(ushort password1, ushort password2, ushort password3, ushort password4)
        {
            // All four passwords are sent. Whatever the library leaves in handle is what later
            // calls on this instance send.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_OPEN, ref handle, ref hid, ref lp2, ref password1, ref password2, ref password3, ref password4, buf);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Closes ROCKEY4ND
        /// </summary>
        /// <returns>True or false</returns>
        public bool Close()
        {
            // Sends the current handle; the other slots carry the shared scratch fields.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_CLOSE, ref handle, ref lp1, ref lp2, ref p1, ref p2, ref p3, ref p4, buf);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads data from Rockey
        /// </summary>
        /// <param name="offset">The address of reading in ROCKEY4ND(0-255)</param>
        /// <param name="bufferLength">Length of data (between 1 and 16)</param>
        /// <param name="buffer">16 bytes.Store the read data from the ROCKEY4ND</param>
        /// <returns>True or false</returns>
        public bool ReadUDZ(ushort offset, ushort bufferLength, ref byte[] buffer)
        {
            // The caller's array goes straight to the library instead of buf, so it must hold at
            // least bufferLength bytes.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_READ, ref handle, ref lp1, ref lp2, ref offset, ref bufferLength, ref p3, ref p4, buffer);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Write date to ROCKEY4ND.
        /// </summary>
        /// <param name="offset">The address of reading in ROCKEY4ND(0-255)</param>
        /// <param name="bufferLength">Length of data (between 1 and 16)</param>
        /// <param name="buffer">16 bytes.Store the read data from the ROCKEY4ND</param>
        /// <returns>True or false</returns>
        public bool WriteUDZ(ushort offset, ushort bufferLength ,byte[] buffer)
        {
            // offset and bufferLength are parameters, so any value the library writes back into
            // them is discarded rather than kept in the fields.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_WRITE, ref handle, ref lp1, ref lp2, ref offset, ref bufferLength, ref p3, ref p4, buffer);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Generate a 16bit random number
        /// </summary>
        /// <param name="randomNumber">Random number</param>
        /// <returns>True or false</returns>
        public bool GenerateRandomNumber(ref ushort randomNumber)
        {
            // The number comes back through the first 16-bit slot, which is why randomNumber is
            // passed by reference.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_RANDOM, ref handle, ref lp1, ref lp2, ref randomNumber, ref p2, ref p3, ref p4, buf);
            if (errorcode !=(uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Generate a 32bit seed code for calculator
        /// </summary>
        /// <param name="code1">Random 16 bit number</param>
        /// <param name="code2">Random 16 bit number</param>
        /// <param name="code3">Random 16 bit number</param>
        /// <param name="code4">Random 16 bit number</param>
        /// <param name="seedCode">Seed code</param>
        /// <returns>True or false</returns>
        public bool GenerateSeedCode(ref ushort code1, ref ushort code2, ref ushort code3, ref ushort code4, ref uint seedCode)
        {
            // seedCode takes the second 32-bit slot and code1 to code4 take the four 16-bit slots.
            // All are passed by reference, so the library can read and write each of them.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_SEED, ref handle, ref lp1, ref seedCode, ref code1, ref code2, ref code3, ref code4, buf);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes a dword data(4 bytes) into the hidden blocks of dongle, it is a part of user data
        /// </summary>
        /// <param name="userID">user ID written to the dongle</param>
        /// <returns>True or false</returns>
        public bool WriteUserID(uint userID)
        {
            // The user id takes the first 32-bit slot, the one find and open use for hid.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_WRITE_USERID, ref handle, ref userID, ref lp2, ref p1, ref p2, ref p3, ref p4, buf);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads a double words data (4 bytes) from the hidden blocks of dongle as user ID
        /// </summary>
        /// <param name="userID">user ID read from the dongle</param>
        /// <returns>True or false</returns>
        public bool ReadUserID(ref uint userID)
        {
            // Uses the same slot as WriteUserID; the value read comes back through userID.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_READ_USERID, ref handle, ref userID, ref lp2, ref p1, ref p2, ref p3, ref p4, buf);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Changes the initial value of the designated module
        /// </summary>
        /// <param name="moduleNumber">Module number(1-63). If module number equals 0, all the modules will be changed the same value</param>
        /// <param name="moduleValue">Initial value of module</param>
        /// <param name="decreasingAllowed">Protecting flag to initialize modules if ROCKEY4ND have been finished implant in the application.</param>
        /// <returns>True or false</returns>
        public bool SetModule(ushort moduleNumber, ushort moduleValue, ushort decreasingAllowed)
        {
            // The module number, value and decreasingAllowed fill the first three 16-bit slots in
            // that order.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_SET_MODULE, ref handle, ref lp1, ref lp2, ref moduleNumber, ref moduleValue, ref decreasingAllowed, ref p4, buf);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Check the module value of dongle module
        /// </summary>
        /// <param name="moduleNumber">Module number</param>
        /// <param name="zeroValueAttribute">Module present value:0 means 0.other outcome mean this module value</param>
        /// <param name="decrementAttribute">Allow decrease:0 forbid decrease.other outcome mean don`t forbid</param>
        /// <returns>True or false</returns>
        public bool CheckModule(ushort moduleNumber, ref ushort zeroValueAttribute, ref ushort decrementAttribute)
        {
            // Both attributes come back through the second and third 16-bit slots.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_CHECK_MODULE, ref handle, ref lp1, ref lp2, ref moduleNumber, ref zeroValueAttribute, ref decrementAttribute, ref p4, buf);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Write arithmetic expression to ROCKEY4ND
        /// </summary>
        /// <param name="commandArithmetic">Arithmetic expression(max :64bytes)</param>
        /// <returns>True or false</returns>
        public bool WriteArithmetic(string commandArithmetic)
        {
            // Each char is cast to a byte, keeping only its low 8 bits: 'A' (U+0041) gives 0x41,
            // and U+0141 also gives 0x41. A null string throws NullReferenceException.
            int index = 0;
            while (index < commandArithmetic.Length)
            {
                bufArithmetic[index] = (byte)commandArithmetic[index];
                index++;
            }
            // The zero byte marks the end, so the 1000-byte buffer holds at most 999 characters,
            // and a longer string throws IndexOutOfRangeException. Bytes past the terminator keep
            // earlier content.
            bufArithmetic[index] = (byte)0x00;

            // startingpoint is passed by reference, so any value the library writes back stays in
            // the field for the Calculate methods.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_WRITE_ARITHMETIC, ref handle, ref lp1, ref lp2, ref startingpoint, ref p2, ref p3, ref p4, bufArithmetic);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Calculates code based on embedded algorithm (fast).
        /// </summary>
        /// <param name="moduleNumber">Module bumber used for calculating</param>
        /// <param name="value1">Expected calculating result</param>
        /// <param name="value2">calculating result</param>
        /// <param name="value3">Not support</param>
        /// <param name="value4">Maximum value can be calculated</param>
        /// <returns>True or false</returns>
        public bool Calculate1(uint moduleNumber, ref ushort value1, ref ushort value2, ref ushort value3, ref ushort value4)
        {
            // Copied into a 32-bit local to fill the first 32-bit slot. Anything the library
            // writes back lands in the copy, so the StartingPoint value is unchanged.
            uint startingpoint_l = startingpoint;
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_CALCULATE1, ref handle, ref startingpoint_l, ref moduleNumber, ref value1, ref value2, ref value3, ref value4, buf);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Calculates code based on a group of passwords
        /// </summary>
        /// <param name="seedCode">Seed code</param>
        /// <param name="value1">Expected calculating result</param>
        /// <param name="value2">calculating result</param>
        /// <param name="value3">Not supported</param>
        /// <param name="value4">Maximum value can be calculated</param>
        /// <returns>True or false</returns>
        public bool Calculate2(uint seedCode, ref ushort value1, ref ushort value2, ref ushort value3, ref ushort value4)
        {
            // Same as Calculate1, except the seed code takes the module-number slot.
            uint startingpoint_l = startingpoint;
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_CALCULATE2, ref handle, ref startingpoint_l, ref seedCode, ref value1, ref value2, ref value3, ref value4, buf);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Calculates code based on embedded advance algorithm
        /// </summary>
        /// <param name="moduleNumber">Module bumber used for calculating</param>
        /// <param name="value1">Expected calculating result</param>
        /// <param name="value2">calculating result</param>
        /// <param name="value3">Not supported</param>
        /// <param name="value4">Maximum value can be calculated</param>
        /// <returns>True or false</returns>
        public bool Calculate3(uint moduleNumber, ref ushort value1, ref ushort value2, ref ushort value3, ref ushort value4)
        {
            // Same as Calculate1; only the command differs.
            uint startingpoint_l = startingpoint;
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_CALCULATE3, ref handle, ref startingpoint_l, ref moduleNumber, ref value1, ref value2, ref value3, ref value4, buf);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Decrease 1 from the value of the designating module, it used for limitation of the number of usage of the software
        /// </summary>
        /// <param name="moduleNumber">Modile number(1-63)</param>
        /// <returns>True or false</returns>
        public bool DecreaseModuleValue(ushort moduleNumber)
        {
            // The module number takes the first 16-bit slot; the other slots carry the scratch
            // fields.
            errorcode = R4nd.Rockey((ushort)Ry4Cmd.RY_DECREASE, ref handle, ref lp1, ref lp2, ref moduleNumber, ref p2, ref p3, ref p4, buf);
            if (errorcode != (uint)Ry4ErrCode.ERR_SUCCESS)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
