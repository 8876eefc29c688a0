/*
 * Builds byte frames for three serial camera protocols behind one MakePacket signature. Each
 * builder switches on a numeric function code and turns X, Y and Z speeds or param[0] into command
 * bytes. It then passes them to its private Protocol method, which lays out the frame and appends
 * a checksum. NOVUSc uses a 7-byte or 5-byte binary frame, NOVUSc1 a 7-byte frame with
 * nibble-packed direction data, and NOVUSc2 an 11-byte frame partly written as ASCII hex digits.
 * An unknown function code or out-of-range parameter yields null, and no builder keeps state
 * between calls.
 */
using System;


namespace Quasaren.PTZcontrol.Protocol
{
    /// <summary>
    /// Base for the builders. An implementation returns a complete frame with its checksum, or null
    /// when it has nothing to send for the request.
    /// </summary>
    [Serializable]
    public abstract class PTZprotocol : IPTZprotocol
    {
        public abstract byte[] MakePacket(byte CamID, int X, int Y, int Z, byte function, params int[] param);
    }

    /// <summary>
    /// Binary protocol whose frames start with 250 and 80, then the camera ID. Moving and parameter
    /// commands fill three data bytes; fixed commands fill one.
    /// </summary>
    [Serializable]
    public class PTZprotocolNOVUSc : PTZprotocol
    {

        /// <summary>
        /// Starts from a neutral set (tilt 128, zoom 0, pan 0), so codes that assign only tilt send
        /// zero in the other two bytes.
        /// </summary>
        public override byte[] MakePacket(byte CamID, int X, int Y, int Z, byte function, params int[] param)
        {
            byte zoom = 0;  //array[3]
            byte pan = 0;   //array[4]
            byte tilt = 128;//array[5]
            byte commandSingle = 0;

       
          
            switch (function)
            {
                case 0:   //STOP
                    zoom = 0;
                    pan = 0;
                    tilt = 128;
                    // Protocol takes its bytes by position, so here byte 3 receives tilt, byte 4
                    // zoom and byte 5 pan; every three-byte command below uses the same order. For
                    // CamID 1 the stop frame is 250, 80, 1, 128, 0, 0 with checksum 459 mod 256 =
                    // 203.
                    return Protocol(CamID, tilt, zoom, pan);

                case 1:   //Direction 
                    // X is sent as a magnitude up to 63, with 128 added on the negative side: X =
                    // -10 gives 138 and X = 10 gives 10. A magnitude above 255 makes
                    // Convert.ToByte throw OverflowException, because the clamp to 63 runs after
                    // the conversion.
                    if (X < 0)
                    {
                        X = X * (-1);
                        zoom = System.Convert.ToByte(X);

                        if (zoom > 63) zoom = 63;
                        zoom = (byte)(zoom + 128);
                    }
                    else if (X == 0)
                    {
                        zoom = 0;
                    }
                    else if (X > 0)
                    {
                        zoom = System.Convert.ToByte(X);
                        if (zoom > 63) zoom = 63;
                    }





                    // Y uses the opposite sign convention: 128 is added for positive values, so Y
                    // = 20 gives 148 and Y = -20 gives 20.
                    if (Y < 0)
                    {
                        Y = Y * (-1);
                        pan = System.Convert.ToByte(Y);
                        if (pan > 63) pan = 63;
                    }
                    else if (Y == 0)
                    {
                        pan = 0;
                    }
                    else if (Y > 0)
                    {
                        pan = System.Convert.ToByte(Y);
                        if (pan > 63) pan = 63;
                        pan = (byte)(pan + 128);
                    }



                    // Z is divided by 8 before conversion, so Z = -20 gives 2 and tilt 146.
                    // Negative values fill 144 to 151 and positive ones 152 to 159, with the cap
                    // applied after adding: Z = 64 gives 8 + 152 = 160, capped to 159. Z = 0 keeps
                    // 128, the same byte the stop command sends.
                    if (Z < 0)
                    {
                        Z = (Z * (-1)) / 8;
                        tilt = System.Convert.ToByte(Z);
                        tilt = (byte)(tilt + 144);
                        if (tilt > 151) tilt = 151;
                    }
                    else if (Z == 0)
                    {
                        tilt = 128;
                    }
                    else if (Z > 0)
                    {
                        Z = Z / 8;
                        tilt = System.Convert.ToByte(Z);
                        tilt = (byte)(tilt + 152);
                        if (tilt > 159) tilt = 159;
                    }

                    return Protocol(CamID, tilt, zoom, pan);


                //Z <0 zoom in
                //Z >0 zoom out


                case 2:   //FAST Direction 
                    // X and Y are encoded exactly as in case 1; only the Z bands differ, so the
                    // fast variant is told apart by that byte alone.
                    if (X < 0)
                    {
                        X = X * (-1);
                        zoom = System.Convert.ToByte(X);
                        if (zoom > 63) zoom = 63;
                        zoom = (byte)(zoom + 128);
                    }
                    else if (X == 0)
                    {
                        zoom = 0;
                    }
                    else if (X > 0)
                    {
                        zoom = System.Convert.ToByte(X);
                        if (zoom > 63) zoom = 63;
                    }





                    if (Y < 0)
                    {
                        Y = Y * (-1);
                        pan = System.Convert.ToByte(Y);
                        if (pan > 63) pan = 63;
                    }
                    else if (Y == 0)
                    {
                        pan = 0;
                    }
                    else if (Y > 0)
                    {
                        pan = System.Convert.ToByte(Y);
                        if (pan > 63) pan = 63;
                        pan = (byte)(pan + 128);
                    }



                    // Fast bands: negative Z fills 176 to 183, positive Z fills 184 to 191, and
                    // zero sends 160 rather than 128.
                    if (Z < 0)
                    {
                        Z = (Z * (-1)) / 8;
                        tilt = System.Convert.ToByte(Z);
                        tilt = (byte)(tilt + 176);
                        if (tilt > 183) tilt = 183;
                    }
                    else if (Z == 0)
                    {
                        tilt = 160;
                    }
                    else if (Z > 0)
                    {
                        Z = Z / 8;
                        tilt = System.Convert.ToByte(Z);
                        tilt = (byte)(tilt + 184);
                        if (tilt > 191) tilt = 191;
                    }
                    return Protocol(CamID, tilt, zoom, pan);

                // Iris and focus commands assign only tilt a fixed code and leave zoom and pan at
                // 0.
                case 16: //Iris Close
                    tilt = 129;
                    return Protocol(CamID, tilt, zoom, pan);

                case 17: //Iris Open
                    tilt = 130;
                    return Protocol(CamID, tilt, zoom, pan);

                case 18: //Focusing Near
                    tilt = 136;
                    return Protocol(CamID, tilt, zoom, pan);

                case 19: //Focusing Far
                    tilt = 132;
                    return Protocol(CamID, tilt, zoom, pan);




                // param must hold at least one value, or indexing throws IndexOutOfRangeException.
                // Presets 1 to 240 are accepted and carried in zoom with tilt 17; 0 or anything
                // above 240 returns null. Preset Set differs only by tilt 23.
                case 48: //Preset Shot
                    if (param[0] <= 240 && param[0] > 0) //0~240
                    {
                        tilt = 17;
                        zoom = System.Convert.ToByte(param[0]);
                        return Protocol(CamID, tilt, zoom, pan);
                    }
                    else return null;

                case 49: //Preset Set
                    if (param[0] <= 240 && param[0] > 0) //0~240
                    {
                        tilt = 23;
                        zoom = System.Convert.ToByte(param[0]);
                        return Protocol(CamID, tilt, zoom, pan);
                    }
                    else return null;

                // Codes 65, 52, 55, 60 and 80 to 82 send one fixed command byte through the 5-byte
                // overload.
                case 65:
                    commandSingle = 32;
                    return Protocol(CamID, commandSingle);

                case 51:    //Zoom Speed up
                    // Speed commands accept param[0] only in a narrow range (1 to 8 for zoom, 1 to
                    // 4 for focus, 1 to 9 for iris) and return null otherwise. The value travels
                    // in zoom.
                    if (param[0] <= 8 && param[0] > 0)
                    {
                        tilt = 18;
                        zoom = System.Convert.ToByte(param[0]);
                        return Protocol(CamID, tilt, zoom, pan);
                    }
                    else return null;


                case 52:
                    commandSingle = 33;
                    return Protocol(CamID, commandSingle);


                case 54:    //Focus Speed up
                    if (param[0] <= 4 && param[0] > 0)
                    {
                        tilt = 19;
                        zoom = System.Convert.ToByte(param[0]);
                        return Protocol(CamID, tilt, zoom, pan);
                    }
                    else return null;

                case 55:
                    commandSingle = 34;
                    return Protocol(CamID, commandSingle);

                case 59:    //Iris Speed up
                    if (param[0] <= 9 && param[0] > 0)
                    {
                        tilt = 20;
                        zoom = System.Convert.ToByte(param[0]);
                        return Protocol(CamID, tilt, zoom, pan);
                    }
                    else return null;


                case 60:
                    commandSingle = 35;
                    return Protocol(CamID, commandSingle);

                case 80: //Menu on
                    commandSingle = 36;
                    return Protocol(CamID, commandSingle);

                case 81: //Menu OK
                    commandSingle = 39;
                    return Protocol(CamID, commandSingle);

                case 82: //Menu Reset
                    commandSingle = 37;
                    return Protocol(CamID, commandSingle);

                // Custom slots accept 1 to 255, a range in which Convert.ToByte cannot fail.
                case 128: //Custom Shot
                    if (param[0] <= 255 && param[0] > 0)
                    {
                        tilt = 24;
                        zoom = System.Convert.ToByte(param[0]);
                        return Protocol(CamID, tilt, zoom, pan);
                    }
                    else return null;

                case 129: //Custom Set
                    if (param[0] <= 255 && param[0] > 0)
                    {
                        tilt = 25;
                        zoom = System.Convert.ToByte(param[0]);
                        return Protocol(CamID, tilt, zoom, pan);
                    }
                    else return null;


                default:
                    return null;
            }
        }

        /// <summary>
        /// Lays out the 7-byte frame: two fixed lead bytes, the camera ID, the three data bytes in
        /// argument order, then the sum of bytes 0 to 5 truncated to 8 bits by the cast. Placement
        /// follows argument position, not the names at the call site.
        /// </summary>
        private byte[] Protocol(byte CamID, byte zoom, byte pan, byte tilt)
        {
            byte[] cameraControl = new Byte[7];
            cameraControl[0] = (byte)250;
            cameraControl[1] = (byte)80;
            cameraControl[2] = (byte)CamID;
            cameraControl[3] = (byte)zoom;
            cameraControl[4] = (byte)pan;
            cameraControl[5] = (byte)tilt;
            cameraControl[6] = (byte)(cameraControl[0] + cameraControl[1] + cameraControl[2]
                                                + cameraControl[3] + cameraControl[4] + cameraControl[5]);
            return cameraControl;
        }


        /// <summary>
        /// Five-byte form for commands without data: lead bytes, camera ID, the command, and the
        /// low 8 bits of the sum of the first four bytes. For CamID 1 and command 36 the sum is
        /// 367, so the checksum is 111.
        /// </summary>
        private byte[] Protocol(byte CamID, byte command)
        {
            byte[] cameraControlSingle = new Byte[5];
            cameraControlSingle[0] = (byte)250;
            cameraControlSingle[1] = (byte)80;
            cameraControlSingle[2] = (byte)CamID;
            cameraControlSingle[3] = (byte)command;
            cameraControlSingle[4] = (byte)(cameraControlSingle[0] + cameraControlSingle[1] + cameraControlSingle[2]
                                                + cameraControlSingle[3]);
            return cameraControlSingle;
        }
    }

    /// <summary>
    /// Protocol with a 0xA5 lead byte, a camera ID, two command bytes, two data bytes and a
    /// checksum. Direction speeds are packed into the two nibbles of one byte, where 8 means still.
    /// </summary>
    [Serializable]
    public class PTZprotocolNOVUSc1 : PTZprotocol
    {
        /// <summary>
        /// The defaults describe a stopped camera (0x10, 0x0D, 0x88, 0x55), so a direction request
        /// whose Z matches no zoom band still sends the stop zoom bytes.
        /// </summary>
        public override byte[] MakePacket(byte CamID, int X, int Y, int Z, byte function, params int[] param)
        {
            byte cmd1 = (byte)0x10;       //array[2]
            byte cmd2 = (byte)0x0D;       //array[3]
            byte data1 = (byte)0x88;       //array[4]
            byte data2 = (byte)0x55;       //array[5]


            byte act;
            switch (function)
            {
                case 0:   //STOP
                    cmd1 = (byte)0x10;
                    cmd2 = (byte)0x0D;
                    data1 = (byte)0x88;
                    data2 = (byte)0x55;
                    return Protocol(CamID, cmd1, cmd2, data1, data2);

                case 1:   //Direction 
                    // X becomes the high nibble of data1: 8 is still, 1 to 7 move one way and 9 to
                    // 15 the other, using |X| / 8 as the step. X = -10 gives 8 - 1 = 7, and X =
                    // -64 gives 0, which is raised to 1. X below -71 gives a negative value, and
                    // Convert.ToByte throws OverflowException.
                    if (X < 0)
                    {
                        X = (X * (-1)) / 8;
                        X = 8 - X;
                        if (X == 0) X = 1;
                        data1 = System.Convert.ToByte(X);
                        data1 = (byte)(data1 << 4);
                    }
                    else if (X == 0)
                    {
                        // 0x80 puts 8 in the high nibble and 0 in the low nibble, ready for the Y
                        // nibble to be added.
                        data1 = 0x80;
                    }
                    else if (X > 0)
                    {
                        // X = 10 gives 1 + 8 = 9. X = 5 gives 8, bumped to 9 so any positive X
                        // moves. X = 64 gives 16, capped to 15.
                        X = X / 8;
                        X = X + 8;
                        if (X == 8) X = 9;
                        if (X > 15) X = 15;
                        data1 = System.Convert.ToByte(X);
                        data1 = (byte)(data1 << 4);
                    }





                    // Y fills the low nibble with the same mapping and is added rather than OR'ed,
                    // which works because the X step always leaves the low nibble at 0. X = 10 and
                    // Y = 0 give 0x90 + 8 = 0x98.
                    if (Y < 0)
                    {
                        Y = (Y * (-1)) / 8;
                        Y = 8 - Y;
                        if (Y == 0) Y = 1;
                        act = System.Convert.ToByte(Y);
                        data1 = (byte)(data1 + act);
                    }
                    else if (Y == 0)
                    {
                        act = 0x08;
                        data1 = (byte)(act + data1);
                    }
                    else if (Y > 0)
                    {
                        Y = Y / 8;
                        Y = Y + 8;
                        if (Y == 8) Y = 9;
                        if (Y > 15) Y = 15;
                        act = System.Convert.ToByte(Y);
                        data1 = (byte)(act + data1);
                    }



                    // Zoom goes into cmd2 in five speed bands. Z values of -32, -1, 1 and 32, and
                    // anything beyond ±64, match no band and keep the initial 0x10/0x0D pair, the
                    // same as Z = 0.
                    if (Z >= -64 && Z < -32)
                    {
                        cmd1 = (byte)0x10;
                        cmd2 = (byte)0x0F;
                    }
                    else if (Z >= -31 && Z < -1)
                    {
                        cmd1 = (byte)0x10;
                        cmd2 = (byte)0x0E;
                    }
                    else if (Z == 0)
                    {
                        cmd1 = (byte)0x10;
                        cmd2 = (byte)0x0D;
                    }
                    else if (1 < Z && Z <= 31)
                    {
                        cmd1 = (byte)0x10;
                        cmd2 = (byte)0x0C;
                    }
                    else if (32 < Z && Z <= 64)
                    {
                        cmd1 = (byte)0x10;
                        cmd2 = (byte)0x0B;
                    }

                    // For this protocol data2 is always 0x55; it lands in the byte just before the
                    // checksum.
                    data2 = (byte)0x55;
                    return Protocol(CamID, cmd1, cmd2, data1, data2);


                //Z >= -64 && Z < -32   ==>  Zoom WIDE (high speed)
                //Z >= -31 && Z < -1    ==>  Zoom WIDE (low speed)
                //  Z == 0                ==>  Zoom STOP
                //1 < Z && Z <= 31     ==>  Zoom TELE (low speed)
                //32 < Z && Z <= 64    ==>  Zoom TELE (high speed)


                case 2:   //FAST Direction
                    // X and Y are packed exactly as in case 1; only the zoom bytes differ, with
                    // 0x4D for zero and 0x4B to 0x4F across the bands from negative to positive Z.
                    if (X < 0)
                    {
                        X = (X * (-1)) / 8;
                        X = 8 - X;
                        if (X == 0) X = 1;
                        data1 = System.Convert.ToByte(X);
                        data1 = (byte)(data1 << 4);
                    }
                    else if (X == 0)
                    {
                        data1 = 0x80;
                    }
                    else if (X > 0)
                    {
                        X = X / 8;
                        X = X + 8;
                        if (X == 8) X = 9;
                        if (X > 15) X = 15;
                        data1 = System.Convert.ToByte(X);
                        data1 = (byte)(data1 << 4);
                    }





                    if (Y < 0)
                    {
                        Y = (Y * (-1)) / 8;
                        Y = 8 - Y;
                        if (Y == 0) Y = 1;
                        act = System.Convert.ToByte(Y);
                        data1 = (byte)(data1 + act);
                    }
                    else if (Y == 0)
                    {
                        act = 0x08;
                        data1 = (byte)(act + data1);
                    }
                    else if (Y > 0)
                    {
                        Y = Y / 8;
                        Y = Y + 8;
                        if (Y == 8) Y = 9;
                        if (Y > 15) Y = 15;
                        act = System.Convert.ToByte(Y);
                        data1 = (byte)(act + data1);
                    }


                    //T = -32	Z = -31	STOP = 0	Z = 1	T= 32		
                    if (Z >= -64 && Z < -32)
                    {
                        cmd1 = (byte)0x10;
                        cmd2 = (byte)0x4B;
                    }
                    else if (Z >= -31 && Z < -1)
                    {
                        cmd1 = (byte)0x10;
                        cmd2 = (byte)0x4C;
                    }
                    else if (Z == 0)
                    {
                        cmd1 = (byte)0x10;
                        cmd2 = (byte)0x4D;
                    }
                    else if (1 < Z && Z <= 31)
                    {
                        cmd1 = (byte)0x10;
                        cmd2 = (byte)0x4E;
                    }
                    else if (32 < Z && Z <= 64)
                    {
                        cmd1 = (byte)0x10;
                        cmd2 = (byte)0x4F;
                    }
                    data2 = (byte)0x55;
                    return Protocol(CamID, cmd1, cmd2, data1, data2);



                // Lens commands send a fixed cmd2 with the data pair 0x88, 0x55, so both direction
                // nibbles read as still.
                case 16: //Iris Close
                    cmd1 = (byte)0x10;
                    cmd2 = (byte)0x06;
                    data1 = (byte)0x88;
                    data2 = (byte)0x55;


                    return Protocol(CamID, cmd1, cmd2, data1, data2);

                case 17: //Iris Open
                    cmd1 = (byte)0x10;
                    cmd2 = (byte)0x05;
                    data1 = (byte)0x88;
                    data2 = (byte)0x55;

                    return Protocol(CamID, cmd1, cmd2, data1, data2);

                case 18: //Focusing Near
                    cmd1 = (byte)0x10;
                    cmd2 = (byte)0x03;
                    data1 = (byte)0x88;
                    data2 = (byte)0x55;

                    return Protocol(CamID, cmd1, cmd2, data1, data2);

                case 19: //Focusing Far
                    cmd1 = (byte)0x10;
                    cmd2 = (byte)0x04;
                    data1 = (byte)0x88;
                    data2 = (byte)0x55;

                    return Protocol(CamID, cmd1, cmd2, data1, data2);



                //Function_Preset~

                case 48: //Preset Shot
                    // Preset numbers 1 to 240 are split across two bytes by NOVUSc80byteH and
                    // NOVUSc80byteL. Shot uses cmd1 0x11, Set uses 0x27 and Add uses 0x26. An
                    // empty param array makes the indexing throw.
                    if (param[0] <= 240 && param[0] > 0) //0~240
                    {
                        cmd1 = (byte)0x11;
                        cmd2 = NOVUSc80byteH(param[0]);
                        data1 = NOVUSc80byteL(param[0]);

                        data2 = (byte)0x55;

                        return Protocol(CamID, cmd1, cmd2, data1, data2);
                    }
                    else return null;

                case 49: //Preset Set
                    if (param[0] <= 240 && param[0] > 0) //0~240
                    {
                        cmd1 = (byte)0x27;
                        cmd2 = NOVUSc80byteH(param[0]);
                        data1 = NOVUSc80byteL(param[0]);

                        data2 = (byte)0x55;

                        return Protocol(CamID, cmd1, cmd2, data1, data2);
                    }
                    else return null;

                case 50: //Preset Add
                    if (param[0] <= 240 && param[0] > 0) //0~240
                    {
                        cmd1 = (byte)0x26;
                        cmd2 = NOVUSc80byteH(param[0]);
                        data1 = NOVUSc80byteL(param[0]);

                        data2 = (byte)0x55;

                        return Protocol(CamID, cmd1, cmd2, data1, data2);
                    }
                    else return null;




                // Speeds 1 to 8 go through the same split, so the high byte is always 0x80 and the
                // low byte is 0x81 to 0x88.
                case 51:    //Zoom Speed up
                    if (param[0] <= 8 && param[0] > 0)
                    {
                        cmd1 = (byte)0x13;
                        cmd2 = NOVUSc80byteH(param[0]);
                        data1 = NOVUSc80byteL(param[0]);

                        data2 = (byte)0x55;

                        return Protocol(CamID, cmd1, cmd2, data1, data2);
                    }
                    else return null;

                // Codes 52, 55, 60 and 80 to 83 send a fixed cmd1 with the neutral data pair 0x80,
                // 0x80.
                case 52:
                    cmd1 = 0x14;
                    cmd2 = 0x80;
                    data1 = 0x80;
                    data2 = 0x55;
                    return Protocol(CamID, cmd1, cmd2, data1, data2);

                case 54:    //Focus Speed up
                    if (param[0] <= 8 && param[0] > 0)
                    {
                        cmd1 = (byte)0x15;
                        cmd2 = NOVUSc80byteH(param[0]);
                        data1 = NOVUSc80byteL(param[0]);

                        data2 = (byte)0x55;

                        return Protocol(CamID, cmd1, cmd2, data1, data2);
                    }
                    else return null;

                case 55:
                    cmd1 = 0x16;
                    cmd2 = 0x80;
                    data1 = 0x80;
                    data2 = 0x55;
                    return Protocol(CamID, cmd1, cmd2, data1, data2);

                case 59:    //Iris Speed up
                    if (param[0] <= 8 && param[0] > 0)
                    {
                        cmd1 = (byte)0x17;
                        cmd2 = NOVUSc80byteH(param[0]);
                        data1 = NOVUSc80byteL(param[0]);

                        data2 = (byte)0x55;

                        return Protocol(CamID, cmd1, cmd2, data1, data2);
                    }
                    else return null;


                case 60:
                    cmd1 = 0x18;
                    cmd2 = 0x80;
                    data1 = 0x80;
                    data2 = 0x55;
                    return Protocol(CamID, cmd1, cmd2, data1, data2);

                // Built like Preset Shot, with cmd1 0x11, the split value and 0x55, but sent to
                // camera byte 0xFF instead of CamID; the arguments shift so the split halves land
                // in bytes 3 and 4.
                case 62:    //Iris Speed up in case Setting
                    if (param[0] <= 8 && param[0] > 0)
                    {
                        byte data3;
                        cmd1 = (byte)0x11;
                        data1 = NOVUSc80byteH(param[0]);
                        data2 = NOVUSc80byteL(param[0]);

                        data3 = (byte)0x55;

                        return Protocol((byte)0xFF, cmd1, data1, data2, data3);
                    }
                    else return null;

                case 80: //Menu on
                    cmd1 = 0x19;
                    cmd2 = 0x80;
                    data1 = 0x80;
                    data2 = 0x55;
                    return Protocol(CamID, cmd1, cmd2, data1, data2);

                case 81: //Menu OK
                    cmd1 = 0x1F;
                    cmd2 = 0x80;
                    data1 = 0x80;
                    data2 = 0x55;
                    return Protocol(CamID, cmd1, cmd2, data1, data2);

                case 82: //Menu Reset
                    cmd1 = 0x1C;
                    cmd2 = 0x80;
                    data1 = 0x80;
                    data2 = 0x55;
                    return Protocol(CamID, cmd1, cmd2, data1, data2);

                case 83: //Menu Reset
                    cmd1 = 0x1D;
                    cmd2 = 0x80;
                    data1 = 0x80;
                    data2 = 0x55;
                    return Protocol(CamID, cmd1, cmd2, data1, data2);

                // Custom slots here accept only 1 to 8.
                case 128: //Custom Shot
                    if (param[0] <= 8 && param[0] > 0)
                    {
                        cmd1 = (byte)0x2C;
                        cmd2 = NOVUSc80byteH(param[0]);
                        data1 = NOVUSc80byteL(param[0]);

                        data2 = (byte)0x55;

                        return Protocol(CamID, cmd1, cmd2, data1, data2);
                    }
                    else return null;

                case 129: //Custom Set
                    if (param[0] <= 8 && param[0] > 0)
                    {
                        cmd1 = (byte)0x2D;
                        cmd2 = NOVUSc80byteH(param[0]);
                        data1 = NOVUSc80byteL(param[0]);

                        data2 = (byte)0x55;

                        return Protocol(CamID, cmd1, cmd2, data1, data2);
                    }
                    else return null;


                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the 7-byte frame: 0xA5, camera ID, the four command and data bytes in argument
        /// order, then the low 8 bits of the sum of bytes 0 to 5. The stop frame for CamID 1 sums
        /// 165 + 1 + 16 + 13 + 136 + 85 = 416, giving checksum 160.
        /// </summary>
        private byte[] Protocol(byte CamID, byte cmd, byte data1, byte data2, byte end)
        {
            byte[] cameraControl = new Byte[7];
            cameraControl[0] = (byte)0xA5;
            cameraControl[1] = (byte)CamID;
            cameraControl[2] = (byte)cmd;
            cameraControl[3] = (byte)data1;
            cameraControl[4] = (byte)data2;
            cameraControl[5] = (byte)end;
            cameraControl[6] = (byte)(cameraControl[0] + cameraControl[1] + cameraControl[2]
                                                + cameraControl[3] + cameraControl[4] + cameraControl[5]);
            return cameraControl;
        }

        /// <summary>
        /// Returns the high nibble of a 0..255 value plus 128: 200 is 0xC8, giving 12 + 128 = 140.
        /// Every caller checks the range first, so Convert.ToByte does not throw here.
        /// </summary>
        private byte NOVUSc80byteH(int num)
        {
            byte temp = System.Convert.ToByte(num);
            return (byte)((temp >> 4) + 128);
        }

        /// <summary>
        /// Low nibble plus 128, the partner of NOVUSc80byteH: 200 gives 8 + 128 = 136, so both
        /// halves always have bit 7 set.
        /// </summary>
        private byte NOVUSc80byteL(int num)
        {
            byte temp = System.Convert.ToByte(num);
            return (byte)((temp & 15) + 128);
        }
    }


    //0x07 kx2 ir CMU
    [Serializable]
    public class PTZprotocolNOVUSc2 : PTZprotocol
    {
        /// <summary>
        /// Only codes 0, 1, 80 and 85 produce a frame. Each supplies four command bytes and leaves
        /// the layout and checksum to Protocol.
        /// </summary>
        public override byte[] MakePacket(byte CamID, int X, int Y, int Z, byte function, params int[] param)
        {
            byte groupH = 0;   //array[3]
            byte groupL = 0;   //array[4]
            byte commandH = 0; //array[5]
            byte commandL = 0; //array[6]



            switch (function)
            {
                case 0:   //STOP
                    groupH = 0x37;
                    groupL = 0x35;
                    commandH = 0x30;
                    commandL = 0x39;
                    return Protocol(CamID, groupH, groupL, commandH, commandL);

                case 1:   //Direction 
                    //SLOW 
                    groupH = 0x37;    // byte 7
                    groupL = 0x35;  // byte 5
                    commandH = 0x30;
                    commandL = 0x39;

                    // Each axis has a dead zone of -20 to 20. A packet is sent only when at most
                    // one axis is outside it and that axis stays within ±64. A move on two axes at
                    // once, or beyond ±64, returns null. X = -20 still counts as dead zone,
                    // because this test needs X < -20.
                    if (X >= -64 && X < -20 && Y >= -20 && Y <= 20 && Z >= -20 && Z <= 20)
                    {
                        groupH = 0x37;    // byte 7
                        groupL = 0x35;  // byte 5
                        commandH = 0x30;
                        commandL = 0x36;
                        return Protocol(CamID, groupH, groupL, commandH, commandL);
                    }

                    else if (X >= -20 && X <= 20 && Y >= -20 && Y <= 20 && Z >= -20 && Z <= 20)
                    {
                        groupH = 0x37;
                        groupL = 0x35;
                        commandH = 0x30;
                        commandL = 0x39;
                        return Protocol(CamID, groupH, groupL, commandH, commandL);
                    }

                    else if (X > 20 && X <= 64 && Y >= -20 && Y <= 20 && Z >= -20 && Z <= 20)
                    {
                        groupH = 0x37;
                        groupL = 0x35;
                        commandH = 0x30;
                        commandL = 0x35;
                        return Protocol(CamID, groupH, groupL, commandH, commandL);
                    }




                    else if (X >= -20 && X <= 20 && Y >= -64 && Y < -20 && Z >= -20 && Z <= 20)
                    {
                        groupH = 0x37;
                        groupL = 0x35;
                        commandH = 0x30;
                        commandL = 0x33;
                        return Protocol(CamID, groupH, groupL, commandH, commandL);
                    }
                    else if (X >= -20 && X <= 20 && Y > 20 && Y <= 64 && Z >= -20 && Z <= 20)
                    {
                        groupH = 0x37;
                        groupL = 0x35;
                        commandH = 0x30;
                        commandL = 0x31;
                        return Protocol(CamID, groupH, groupL, commandH, commandL);
                    }




                    else if (X >= -20 && X <= 20 && Y >= -20 && Y <= 20 && Z >= -64 && Z < -20)
                    {

                        groupH = 0x37;
                        groupL = 0x35;
                        commandH = 0x30;
                        commandL = 0x31;
                        return Protocol(CamID, groupH, groupL, commandH, commandL);

                    }
                    else if (X >= -20 && X <= 20 && Y >= -20 && Y <= 20 && Z > 20 && Z <= 64)
                    {

                        groupH = 0x37;
                        groupL = 0x35;
                        commandH = 0x30;
                        commandL = 0x33;
                        return Protocol(CamID, groupH, groupL, commandH, commandL);
                    }


                    else return null;





                case 80: //Menu on
                    groupH = 0x37;
                    groupL = 0x35;
                    commandH = 0x31;
                    commandL = 0x30;
                    return Protocol(CamID, groupH, groupL, commandH, commandL);






                case 85: //Menu Reset
                    groupH = 0x37;
                    groupL = 0x35;
                    commandH = 0x37;
                    commandL = 0x31;
                    return Protocol(CamID, groupH, groupL, commandH, commandL);




                default:
                    return null;
            }
        }

        //[0] : Begin
        //[1] + [2] : Camid
        //[7] + [8]: 0x30
        // [9] + [10]: Hex(SUM([0]~[8]))

        byte[] Protocol(byte CamID, byte groupH, byte groupL, byte commandH, byte commandL)
        {
            byte[] cameraControl = new Byte[11];

            // Splits CamID into high and low nibbles; CamID 26 gives 1 and 10.
            byte camIDh = (byte)(CamID / 16);
            byte camIDl = (byte)(CamID - camIDh * 16);



            // Each nibble becomes an upper-case ASCII hex digit: 48 plus the value for 0 to 9, and
            // 65 plus the value minus 10 for 10 to 15. So 1 becomes '1' and 10 becomes 'A'.
            if (camIDh <= 9)
            {
                camIDh = (byte)(48 + camIDh);
            }
            else if (camIDh > 9)
            {
                camIDh = (byte)(65 + camIDh - 10);
            }


            if (camIDl <= 9)
            {
                camIDl = (byte)(48 + camIDl);
            }
            else if (camIDl > 9)
            {
                camIDl = (byte)(65 + camIDl - 10);
            }


            cameraControl[0] = (byte)42;
            cameraControl[1] = (byte)camIDh;
            cameraControl[2] = (byte)camIDl;
            cameraControl[3] = (byte)groupH;
            cameraControl[4] = (byte)groupL;
            cameraControl[5] = (byte)commandH;
            cameraControl[6] = (byte)commandL;
            cameraControl[7] = (byte)0x30;
            cameraControl[8] = (byte)0x30;





            // Summing bytes 0 to 8 and casting to byte keeps only the low 8 bits. For CamID 1 and
            // the stop command the bytes add to 448, which keeps 192 (0xC0), sent as 'C' and '0'.
            byte sumbyte = (byte)(cameraControl[0] + cameraControl[1] + cameraControl[2] + cameraControl[3] +
                                    cameraControl[4] + cameraControl[5] + cameraControl[6] + cameraControl[7] +
                                       cameraControl[8]);

            byte sumH = (byte)(sumbyte / 16);
            byte sumL = (byte)(sumbyte - sumH * 16);


            if (sumH <= 9)
            {
                sumH = (byte)(48 + sumH);
            }
            else if (sumH > 9)
            {
                sumH = (byte)(65 + sumH - 10);
            }


            if (sumL <= 9)
            {
                sumL = (byte)(48 + sumL);
            }
            else if (sumL > 9)
            {
                sumL = (byte)(65 + sumL - 10);
            }

            cameraControl[9] = (byte)sumH;
            cameraControl[10] = (byte)sumL;

            return cameraControl;

        }


    }



}
