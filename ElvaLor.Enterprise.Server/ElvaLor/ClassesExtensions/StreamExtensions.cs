using System.IO;

namespace ElvaLor.ClassesExtensions
{
    public static class StreamExtensions
    {
        public static string Content(this Stream stream)
        {
            // Non-seekable streams return null. Otherwise the whole stream is read and the
            // caller's position is restored.
            if (!stream.CanSeek) return null;

            long pos = stream.Position;
            stream.Position = 0;
            string content = new StreamReader(stream).ReadToEndAsync().Result;
            stream.Position = pos;

            return content;
        }
    }
}
