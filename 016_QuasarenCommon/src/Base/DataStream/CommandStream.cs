using System;
using System.Net.Sockets;
using System.IO;


namespace Quasaren.Common.Base.DataStream
{
    public class CommandStream : MemoryStream
    {
        private const int BUFFER_SIZE = 1024;//dim il buffer

        /// <summary>
        /// il datastream sottostante
        /// </summary>
        public NetworkStream StreamSource
        {
            get;
            private set;
        }

        /// <summary>
        /// Totale dei dati presenti nel buffer
        /// </summary>
        public Int64 DataLength
        {
            get;
            private set;
        }

        public Int64 TotalDataRead
        {
            get;
            private set;
        }

        public Int64 TotalDataWrited
        {
            get;
            private set;
        }

        #region Private Variable very Fast

        byte[] buff = new byte[BUFFER_SIZE];

        #endregion

        public CommandStream(NetworkStream streamSource) : base(BUFFER_SIZE)
        {
            this.StreamSource = streamSource;
            //Inizializza la underref datastream
            SetLength(BUFFER_SIZE);
        }

        public void Clear()
        {
            this.Position = 0;
            this.DataLength = 0;
        }

        public override int WriteTimeout
        {
            get
            {
                return StreamSource.WriteTimeout;
            }
            set
            {
                StreamSource.WriteTimeout = value;
            }
        }

        public override int ReadTimeout
        {
            get
            {
                return StreamSource.ReadTimeout;
            }
            set
            {
                StreamSource.ReadTimeout = value;
            }
        }

        public override int ReadByte()
        {
            if (Position == DataLength)
            {
                //loadbuffer
                LoadBuffer(1);
            }
            return Position < DataLength ? base.ReadByte() : -1;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {

            Int64 pos_sim = Position;

            if (this.DataLength - pos_sim < count)
            {
                int missing_data = (int)(count - (DataLength - pos_sim));

                LoadBuffer(missing_data);
            }

            return base.Read(buffer, offset, (int)Math.Min(count, DataLength - Position));
        }

        public override void WriteByte(byte value)
        {
            UpdateBufferSize(1);

            base.WriteByte(value);

            this.DataLength++;
            this.TotalDataWrited++;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {

            UpdateBufferSize(count);

            base.Write(buffer, offset, count);
            this.DataLength += count;
            this.TotalDataWrited += count;

        }


        public override void Flush()
        {
            //buffer
            byte[] my_buffer = GetBuffer();

            StreamSource.Write(my_buffer, 0, (int)DataLength);

            StreamSource.Flush();

            //clear this stream
            Clear();
        }

        #region Private Function

        void LoadBuffer(int count)
        {
            int pos = UpdateBufferSize(count);

            int reads = 0, read;
            do
            {
                read = StreamSource.Read(buff, reads, count - reads);

                if (read < 1)
                    return; //nessun dato letto

                reads += read;
            } while (reads < count);

            //inserisce i dati letti nella memoria stream
            // after the data already held: a reader that went back to try another format still
            // has it ahead of it
            Position = DataLength;
            Write(buff, 0, count);

            DataLength = this.Position;

            //riposiziona il puntatore dove eravamo
            this.Position = pos;

            this.TotalDataRead += count;
        }

        private int CalculateNewSize(int req)
        {
            int offset_size = BUFFER_SIZE;

            return ((req / offset_size) * offset_size) + offset_size;
        }

        void SetBufferSize(int len)
        {

            Capacity = len;
            Array.Resize(ref buff, len);
        }

        int UpdateBufferSize(int count)
        {
            int pos = (int)Position;

            if (pos + count > Capacity)
            {
                int new_size = CalculateNewSize(pos + count);

                SetBufferSize(new_size);
            }

            return pos;
        }
        #endregion
    }
}
