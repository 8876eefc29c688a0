using System.IO;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The cursor files of the zone editor, embedded in the assembly from Resources\Cursors.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] add_point_cursor => Read("add_point_cursor.cur");
        internal static byte[] remove_point_cursor => Read("remove_point_cursor.cur");
        internal static byte[] move_point_cursor => Read("move_point_cursor.cur");
        internal static byte[] move_cursor => Read("move_cursor.cur");
        internal static byte[] rotation_cursor => Read("rotation_cursor.cur");

        private static byte[] Read(string fileName)
        {
            using (System.IO.Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("Calsavex.NIS.Common.Cursors." + fileName))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
