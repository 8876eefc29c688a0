/*
 * Common contract for the serial, TCP and UDP frame streams. syncRoot is static, so reads on every
 * stream of every derived type exclude one another.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    public abstract class DSCStreamBase
    {
        protected static object syncRoot = new object();

        public abstract bool readUntilEndFrame(out byte[] result);

        public abstract bool Write(byte[] msg);

        public virtual void CloseInterface()
        { }
    }
}
