using System;

using Quasaren.Common.Enums;
using Quasaren.Common.Base.Motion;
using Quasaren.Common.Base.Fisheye;

using Quasaren.Common.Interfaces.NBuffer;

namespace Quasaren.Common.Base.DataStream
{
    /// <summary>
    /// Frame di dati con intestazione
    /// </summary>
    [Serializable]
    public class DataFrame : IDataItem, IDisposable
    {
        public const int MAX_DATA_LENGTH = 1024 * 1024 * 2;

        public HeadFrame head = null;
        public byte[] metadata = null;
        public byte[] data = null;
        [NonSerialized]
        private Boolean dontRender = false;
                
        /// <summary>
        /// tempo di presentazione
        /// </summary>
        private DateTime timestamp = DateTime.MinValue;

		/// <summary>
		/// indica se il data frame è in corso di registrazione
		/// </summary>
		bool isRec = false;

        Fisheye.FisheyeParameters fisheyeParams;
		
		public static DataFrame CreateEvent(FrameType type)
		{
			HeadFrameEvent head = new HeadFrameEvent();
			head.FrameType = type;
			return new DataFrame(head, null);
		}
        /// <summary>
        /// From packet to frame
        /// Legge e converte il datel buffer
        /// </summary>
        /// <param name="buff"></param>
        /// <returns></returns>
        public static DataFrame FromBinary(byte[] buff)
        {
            DataFrame vdf = null;

            HeadFrame htmp = null;

            if (buff != null)
            {
                if (buff.Length >= 32)
                {
                    StreamType st = (StreamType)buff[13];//indovina a che tipo appartenga

                    switch (st)
                    {
                        case StreamType.Video:
                            htmp = new HeadFrameVideo(buff, 0);
                            break;

                        case StreamType.Audio:
                            htmp = new HeadFrameAudio(buff, 0);
                            break;

                        case StreamType.Events:
                            htmp = new HeadFrameEvent(buff, 0);
                            break;

                        default:
                            htmp = new HeadFrame(buff, 0);
                            break;
                    }
                }

                if (htmp != null)
                {
                    byte[] metadata = null;
                    //controllo frame di dati extra
                    if (buff.Length > 32)
                    {
                        //controllo dati
                        if ((htmp.DataLength > 0) && (htmp.DataLength < MAX_DATA_LENGTH))
                        {
                            try
                            {
                                byte[] dataVideo = new byte[htmp.DataLength];

                                Array.Copy(buff, 32, dataVideo, 0, dataVideo.Length);

                                vdf = new DataFrame(htmp, dataVideo);
                            }
                            catch
                            { }
                        }

                        if (htmp.MetadataLen > 0)
                        {
                            metadata = new byte[htmp.MetadataLen];
                            Array.Copy(buff, 32 + htmp.DataLength, metadata, 0, metadata.Length);
                            
                            //fisheye
                            if(htmp is HeadFrameVideo)
                                if(((HeadFrameVideo)htmp).IsFisheye)
                                {
                                    if (vdf == null)
                                        vdf = new DataFrame(htmp, null);
                                    vdf.fisheyeParams.FromBinary(metadata);
                                }

                        }
                    }

                    //solo intestazione
                    if (vdf == null)
                        vdf = new DataFrame(htmp, null);

                    vdf.metadata = metadata;
                }
            }

            return vdf;
        }

		/// <summary>
		/// indica se il data frame è in corso di registrazione
		/// </summary>
		public bool IsRec
		{
			get { return isRec; }
			set { isRec = value; }
		}

		/// <summary>
		/// indica se il data frame è in panico
		/// </summary>
		public bool IsInPanic
		{
			get { return head.InPanic; }
			set { head.InPanic = value; }
		}

		/// <summary>
		/// indica se il data frame è in motion
		/// </summary>
		public bool IsInMotion
		{
			get { return head.InMotion; }
			set { head.InMotion = value; }
		}

		/// <summary>
		/// indica se il data frame è in motion termico
		/// </summary>
		public bool IsInThermalDetection
		{
			get { return head.InThermalDetection; }
			set { head.InThermalDetection = value; }
		}

		/// <summary>
		/// indica se il data frame è in rilevazione analitica
		/// </summary>
		public bool IsInAnalyticDetection
		{
			get { return head.IsInAnalyticDetection; }
			set { head.IsInAnalyticDetection = value; }
		}

		/// <summary>
		/// indica se il data frame è in alarm
		/// </summary>
		public bool IsInAlarm
		{
			get { return head.InAlarm; }
			set { head.InAlarm = value; }
		}

		/// <summary>
		/// indica se il data frame è in comunicazione
		/// </summary>
		public bool IsInComunicate
		{
			get { return head.InComunicate; }
			set { head.InComunicate = value; }
		}

        public UInt32 FrameId
        {
            get { return head.Id; }
        }

		public HeadFrameVideo VideoHeader
		{
			get { return head as HeadFrameVideo; }
		}
		public HeadFrameAudio AudioHeader
		{
			get { return head as HeadFrameAudio; }
		}
		public HeadFrameEvent EventHeader
		{
			get { return head as HeadFrameEvent; }
		}

        public Fisheye.FisheyeParameters FisheyeParams
        {
            get { return fisheyeParams; }
        }
        private DataFrame(HeadFrame hf)
        {
            head = hf;
        }
        public static DataFrame CreateEmptyDataFrame(HeadFrame hf,DateTime timestamp)
        {
            var ret = new DataFrame(hf);
            ret.DataTimeStamp = timestamp;
            return ret;
        }

        public static DataFrame CreateFrame_eAuthorizationFailed()
        {
            var hdr = new HeadFrame()
            {
                FrameType = FrameType.eAuthorizationFailed
            };
            return new DataFrame(hdr);
        }

        public DataFrame(HeadFrame hf, byte[] data)
        {
            head = hf;
			if(data!=null)
				head.DataLength = data.Length;
			else
				head.DataLength = 0;
            this.data = data;
            timestamp = DateTime.Now;
        }
        /// <summary>
        /// LEgge e scrive il frame su un buffer esterno
        /// </summary>
        /// <param name="dataOut"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public unsafe bool ToBuffer(byte* dataOut, ref int length)
        {
            length = 0;
            byte[] buff = head.ToBinary();
            byte* b = dataOut;
            int dataLen = data != null ? data.Length : 0;
            fixed (byte* Buf = &buff[0], D = data)
            {
                byte* buf = Buf;
                byte* d = D;


                for (int i = 0; i < buff.Length; i++)
                {
                    (*b) = (*buf); ++buf; ++b;
                }

                for (int i = 0; i < dataLen; i++)
                {
                    (*b) = (*d); ++d; ++b;
                }
            }

            length = buff.Length + dataLen;

            return true;
        }
        /// <summary>
        /// Serializza in un array di byte
        /// </summary>
        /// <returns></returns>
        public byte[] ToArray()
        {
            if (metadata != null)
                head.MetadataLen = (Int16)metadata.Length;

            byte[] header = head.ToBinary();

            int dataLen = 0;
            if (data != null)
                dataLen = data.Length;
            int i = 0;
            byte[] buffer = new byte[header.Length + dataLen + head.MetadataLen];

            Array.Copy(header, buffer, header.Length);
            i += header.Length;

            if (dataLen != 0)
            {
                Array.Copy(data, 0, buffer, i, dataLen);
                i += dataLen;
            }

            if (metadata != null)
                Array.Copy(metadata, 0, buffer, i, metadata.Length);

            return buffer;
        }

        #region public call

        /// <summary>
        /// restituisce la dimensione del buffer dati
        /// </summary>
        /// <returns></returns>
        public int BuffSize
        {
            get
            {
                return head.HeaderConstSize + (data != null ? data.Length : 0);
            }
        }

        /// <summary>
        /// indica se il frame è un iframe
        /// </summary>
        public bool IsFullFrame
        {
            get
            {
                if (head != null)
                {
                    //controlla il tipo di aderenza
                    FrameType tst = head.FrameType;
                    return (FrameTypeConst.IsKeyFrame(tst));
                }
                return false;
            }
        }

        /// <summary>
        /// Check is virtual key frame
        /// </summary>
        public bool IsVirtualKeyFrame
        {
            get
            {
                return head?.FrameType == FrameType.vH264_VI || head?.FrameType == FrameType.vH265_VI;
            }
        }
        /// <summary>
        /// indica se il frame è video
        /// </summary>
        public bool IsVideoFrame
        {
            get
            {
                return (head.StreamType == StreamType.Video);
            }
        }

        /// <summary>
        /// indica se il frame è audio
        /// </summary>
        public bool IsAudioFrame
        {
            get
            {
                return (head.StreamType == StreamType.Audio);
            }
        }

        public bool IsMotionDetectedFrame
        {
            get { return head.FrameType == FrameType.eMotionDetected; }
        }

        public bool IsPcmFrame
        {
            get
            {
                return (head.FrameType == FrameType.aPCM);
            }
        }

        /// <summary>
        /// Indica se il frame trasporta controlli
        /// </summary>
        public bool IsControlFrame
        {
            get { return head.StreamType == StreamType.Controls; }
        }

        /// <summary>
        /// indica la dimensione del frame
        /// </summary>
        public int Size
        {
            get
            {
                return head.HeaderConstSize + (data != null ? data.Length : 0) + (metadata != null ? metadata.Length : 0);
            }
            set
            {
            }
        }

        int nrFrame = -1;

        /// <summary>
        /// Progressivo del frame
        /// </summary>
        public int NrFrame
        {
            get { return nrFrame; }
            set { nrFrame = value; }
        }

        /// <summary>
        /// variazione temporale
        /// </summary>
        public long Stamp
        {
            get { return timestamp.ToBinary(); }
            set { timestamp = DateTime.FromBinary(value); }
        }

        public DateTime DataTimeStamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }

        /// <summary>
        /// buffer dati serializzato
        /// </summary>
        public byte[] Buff
        {
            get { return ToArray(); }
        }

        public int MetadataLenght
        {
            get { if (metadata != null) return metadata.Length; else return 0; }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (head != null)
                    head.Dispose();
                GC.SuppressFinalize(this);
            }
        }
		#endregion

        public override string ToString()
        {
            if (head != null)
                return string.Format("{0}, {1}, {2}, RT:{3}, ST{4}, Length= {5}",head.Id, head.StreamType, head.FrameType,DataTimeStamp.ToString("dd/MM/yy H:mm:ss.fff"),head.TimeStamp.ToString("dd/MM/yy H:mm:ss.fff"),head.DataLength);
            else
                return base.ToString();
        }

        public bool DoNotRender { get => dontRender; set => dontRender = value; }
    }
}
