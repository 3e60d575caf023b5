/*
 * Two callback contracts that let a type write itself to, or read itself back from, a stream.
 */
using System.IO;

namespace garsaLio.Extensions
{
    public interface IStreamWriteable
    {
        void OnWrite(Stream s);
    }
    public interface IStreamReadable
    {
        void OnRead(Stream s);
    }
}
