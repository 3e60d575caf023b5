/*
 * Extension methods that turn a Stream into a simple binary reader and writer. They cover
 * fixed-width numbers through BitConverter, strings framed by zero padding, a length prefix or a
 * terminator byte, packed bit arrays, marshaled structs, and JSON or BinaryFormatter objects. Most
 * formats come as a synchronous and an async pair that produce the same bytes, so either side can
 * read what the other wrote. Higher formats are layered on a few primitives: SafeRead and
 * SafeReadAsync gather an exact byte count, ReadUntil and SafeReadUntil collect bytes up to a
 * predicate, and CreateBuffer stages output in a MemoryStream. Nothing in the stream records which
 * format or encoding was used, so a reader must call the matching method with the same width and
 * encoding as the writer.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.Json;

namespace garsaLio.ExtensionsLegacy;
#pragma warning disable CS0809 // 過時成員覆寫未過時的成員
#pragma warning disable CA1502 // 避免過多複雜度
#pragma warning disable CA1510 // 使用 ArgumentNullException 範圍檢查運算式，而非撰寫手冊的檢查運算式
#pragma warning disable CA1861 // 避免以常數陣列作為引數
/// <summary>
/// Every member is an extension method on Stream or a static helper; the class is marked Obsolete,
/// so each call site gets a compiler warning.
/// </summary>
[Obsolete]
public static class StreamExtensions
{
    /// <summary>
    /// Runs writer against a fresh MemoryStream and returns a copy of its bytes; a null writer
    /// gives an empty array. The stream is disposed on return, so writer must not keep a reference
    /// to it.
    /// </summary>
    public static byte[] CreateBuffer(Action<MemoryStream> writer)
    {
        using var ms = new MemoryStream();
        writer?.Invoke(ms);
        return ms.ToArray();
    }

    /// <summary>
    /// Async twin of CreateBuffer: awaits writerTask on a private MemoryStream, copies the bytes
    /// out before the finally block disposes it, and returns an empty array when writerTask is
    /// null.
    /// </summary>
    public static async ValueTask<byte[]> CreateBufferAsync(Func<MemoryStream, Task> writerTask)
    {
        var ms = new MemoryStream();
        try
        {
            if (writerTask != null)
                await writerTask.Invoke(ms);
            return ms.ToArray();
        }
        finally
        {
            ms?.Dispose();
        }
    }

    /// <summary>
    /// Bytes between Position and Length; only usable on seekable streams, since Stream.Length and
    /// Position throw NotSupportedException on streams that cannot seek.
    /// </summary>
    public static long BytesLeft(this Stream s) => s.Length - s.Position;

    public static void Write(this Stream s, byte[] buffer)
        => s.Write(buffer, 0, buffer.Length);

    /// <summary>
    /// Writes only the first length bytes of buffer; the length-prefixed string writers use it to
    /// emit the capped part of the encoded text.
    /// </summary>
    public static void Write(this Stream s, byte[] buffer, int length)
        => s.Write(buffer, 0, length);

    /// <summary>
    /// Builds the whole payload in memory first, then hands it to s in a single Write call.
    /// </summary>
    public static void WriteBuffered(this Stream s, Action<MemoryStream> writer)
        => s.Write(CreateBuffer(writer));

    /// <summary>
    /// ReadByte reports -1 at end of stream; instead of returning, the loop asks again, so this
    /// call only comes back once a real byte arrives and keeps waiting on a stream that has ended.
    /// </summary>
    public static byte SafeRead(this Stream s)
    {
        int ret;
        do
        {
            ret = s.ReadByte();
        } while (ret == -1);

        return (byte)ret;
    }

    /// <summary>
    /// 從來源串流不停的讀取資料到完整讀取，非同步者請見 <see cref="SafeReadAsync(Stream, int)"/>
    /// </summary>
    /// <param name="s"></param>
    /// <param name="length"></param>
    /// <returns></returns>
    public static byte[] SafeRead(this Stream s, int length)
    {
        byte[] ret = new byte[length];
        // i is the fill offset; each Read adds whatever count it returned. Example: length 8 with
        // reads of 5 then 3 finishes after two passes. A length of 0 makes one Read with count 0
        // and returns an empty array.
        int i = 0;
        do
        {
            i += s.Read(ret, i, length - i); //每次回傳不論是否讀到實際數量
        } while (i < length);

        return ret;
    }

    /// <summary>
    /// Blocking counterpart of ReadUntil: reads until a byte equals value and returns the bytes
    /// before it; the matching byte is consumed from s but not returned.
    /// </summary>
    public static byte[] SafeReadUntil(this Stream s, byte value)
        => s.SafeReadUntil(b => b == value);

    /// <summary>
    /// Drops the byte that ended the read, keeping only the collected bytes.
    /// </summary>
    public static byte[] SafeReadUntil(this Stream s, Predicate<byte> p)
        => s.SafeReadUntil(p, out byte _);

    /// <summary>
    /// 持續讀取但不跳出, 非同步者請見 <see cref="ReadUntilAsync(Stream, Predicate{byte})"/>
    /// </summary>
    /// <param name="s"></param>
    /// <param name="p"></param>
    /// <param name="nByte"></param>
    /// <returns></returns>
    public static byte[] SafeReadUntil(this Stream s, Predicate<byte> p, out byte nByte)
    {
        // nByte ends holding the byte that satisfied p; it is consumed from s but left out of the
        // returned array.
        using var ms = new MemoryStream();
        while (!p(nByte = s.SafeRead())) //不照Stream可否再讀取決定 (CanRead, CanSeek)
            ms.WriteByte(nByte);
        return ms.ToArray();
    }

    /// <summary>
    /// 從Stream一次一byte讀取，遇到則停止回傳遇到前的byte(s)
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static byte[] ReadUntil(this Stream s, byte value)
        => s.ReadUntil(b => b == value);

    /// <summary>
    /// Discards the out value that says whether the stop came from a match or from end of stream.
    /// </summary>
    public static byte[] ReadUntil(this Stream s, Predicate<byte> p)
        => s.ReadUntil(p, out int _);

    public static byte[] ReadUntil(this Stream s, Predicate<byte> p, out int nByte)
    {
        // Stops on either the predicate or end of stream; nByte then holds the matching byte or
        // -1, which lets a caller tell a found delimiter from a stream that ran out. Example:
        // bytes 61 62 0A with p matching 0x0A return 61 62 with nByte 10.
        using var ms = new MemoryStream();
        while ((nByte = s.ReadByte()) != -1 && !p((byte)nByte))
            ms.WriteByte((byte)nByte);
        return ms.ToArray();
    }

    /// <summary>
    /// Discards bytes up to and including the first byte equal to value.
    /// </summary>
    public static void SkipUntil(this Stream s, byte value)
        => s.SkipUntil(b => b == value);

    /// <summary>
    /// Returns the byte that matched; built on SafeRead, so it waits at end of stream rather than
    /// stopping.
    /// </summary>
    public static byte SkipUntil(this Stream s, Predicate<byte> p)
    {
        byte nByte;
        do
        {
            nByte = s.SafeRead();
        } while (!p(nByte));
        return nByte;
    }

    /// <summary>
    /// Copies chunks of up to bufferSize bytes from the current Position until Read returns 0,
    /// which marks end of stream; unlike SafeRead this stops at the end.
    /// </summary>
    public static byte[] ReadToEnd(this Stream s, int bufferSize = 4096)
    {
        var ms = new MemoryStream();
        var temp = new byte[bufferSize];
        int len = 0;
        while ((len = s.Read(temp)) > 0)
            ms.Write(temp, 0, len);
        return ms.ToArray();
    }

    /// <summary>
    /// 把 source 串流直接抄到目標此串流中
    /// </summary>
    /// <param name="s"></param>
    /// <param name="source"></param>
    /// <param name="bufferSize"></param>
    public static void WriteStream(this Stream s, Stream source, int bufferSize = 4096)
    {
        // Copies from source's current position until source.Read returns 0; s receives chunks no
        // larger than bufferSize, and neither stream is rewound or flushed here.
        byte[] buffer = new byte[bufferSize];
        int length;
        while ((length = source.Read(buffer, 0, bufferSize)) > 0)
            s.Write(buffer, 0, length);
    }

    /// <summary>
    /// The byte goes into a one-element array because WriteAsync takes a buffer.
    /// </summary>
    public static async Task WriteByteAsync(this Stream s, byte value)
        => await s.WriteAsync(new byte[] { value });

    /// <summary>
    /// Stages the payload with CreateBufferAsync, then writes it to s in one call.
    /// </summary>
    public static async Task WriteBufferedAsync(this Stream s, Func<MemoryStream, Task> writerTask)
        => await s.WriteAsync(await CreateBufferAsync(writerTask));

    /// <summary>
    /// One byte through the length-based overload, taken from index 0.
    /// </summary>
    public static async Task<byte> SafeReadAsync(this Stream s)
    {
        return (await SafeReadAsync(s, 1))[0];
    }

    /// <summary>
    /// Async form of SafeRead(int): at is the fill offset, advanced by each returned count until
    /// length bytes are in; a count of 0 leaves at unchanged and the loop asks again.
    /// </summary>
    public static async Task<byte[]> SafeReadAsync(this Stream s, int length)
    {
        byte[] buffer = new byte[length];
        int at = 0;
        do
        {
            int size, pos = at;
            at = (size = await s.ReadAsync(buffer, at, length - at)) >= 0 ? at + size : pos;
        } while (at < length);

        return buffer;
    }

    /// <summary>
    /// Keeps only the collected bytes from the tuple, dropping the byte that ended the read.
    /// </summary>
    public static async Task<byte[]> ReadUntilAsync(this Stream s, byte value)
        => (await s.ReadUntilAsync(b => b == value)).Item1;

    /// <summary>
    /// Reads one byte per ReadAsync call until the predicate matches or a read returns something
    /// other than 1. Item2 is the matching byte, or on end of stream the last byte read, or 0 if
    /// none was read. Unlike SkipUntilAsync this stops at end of stream.
    /// </summary>
    public static async Task<Tuple<byte[], byte>> ReadUntilAsync(this Stream s, Predicate<byte> p)
    {
        var buffer = new MemoryStream();
        byte nByte = 0;
        var one = new byte[1];
        while (await s.ReadAsync(one) == 1 && !p(nByte = one[0]))
            await buffer.WriteByteAsync(nByte);

        return new(buffer.ToArray(), nByte);
    }

    public static async Task SkipUntilAsync(this Stream s, byte value)
        => await s.SkipUntilAsync(b => b == value);

    /// <summary>
    /// Discards bytes through the first match and returns it; uses SafeReadAsync, so it waits for
    /// more data at end of stream.
    /// </summary>
    public static async Task<byte> SkipUntilAsync(this Stream s, Predicate<byte> p)
    {
        byte nByte;
        do
        {
            nByte = await s.SafeReadAsync();
        } while (!p(nByte));
        return nByte;
    }

    /// <summary>
    /// 將 short 轉成 2 bytes 寫入串流
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    public static void WriteInt16(this Stream s, short value) => s.Write(BitConverter.GetBytes(value));

    /// <summary>
    /// 從來源串流取出 2 bytes 的數字並轉成 short
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static short ReadInt16(this Stream s) => BitConverter.ToInt16(s.SafeRead(2));

    /// <summary>
    /// 將 int 轉成 4 bytes 寫入串流
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    public static void WriteInt32(this Stream s, int value) => s.Write(BitConverter.GetBytes(value));

    /// <summary>
    /// 從來源串流取出 4 bytes 的數字並轉成 int
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static int ReadInt32(this Stream s) => BitConverter.ToInt32(s.SafeRead(4));

    /// <summary>
    /// 將 long 轉成 8 bytes 寫入串流
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    public static void WriteInt64(this Stream s, long value) => s.Write(BitConverter.GetBytes(value));

    /// <summary>
    /// 從來源串流取出 8 bytes 的數字並轉成 long
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static long ReadInt64(this Stream s) => BitConverter.ToInt64(s.SafeRead(8));

    /// <summary>
    /// 將 ushort 轉成 2 bytes 寫入串流
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    public static void WriteUInt16(this Stream s, ushort value) => s.Write(BitConverter.GetBytes(value));

    /// <summary>
    /// 從來源串流取出 2 bytes 的數字並轉成 ushort
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static ushort ReadUInt16(this Stream s) => BitConverter.ToUInt16(s.SafeRead(2));

    /// <summary>
    /// 將 uint 轉成 4 bytes 寫入串流
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    public static void WriteUInt32(this Stream s, uint value) => s.Write(BitConverter.GetBytes(value));

    /// <summary>
    /// 從來源串流取出 4 bytes 的數字並轉成 uint
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static uint ReadUInt32(this Stream s) => BitConverter.ToUInt32(s.SafeRead(4));

    /// <summary>
    /// 將 ulong 轉成 8 bytes 寫入串流
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    public static void WriteUInt64(this Stream s, ulong value) => s.Write(BitConverter.GetBytes(value));

    /// <summary>
    /// 從來源串流取出 8 bytes 的數字並轉成 ulong
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static ulong ReadUInt64(this Stream s) => BitConverter.ToUInt64(s.SafeRead(8));

    /// <summary>
    /// 將 float 轉成 4 bytes 寫入串流
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    public static void WriteFloat(this Stream s, float value) => s.Write(BitConverter.GetBytes(value));

    /// <summary>
    /// 從來源串流取出 4 bytes 的數字並轉成 float
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static float ReadFloat(this Stream s) => BitConverter.ToSingle(s.SafeRead(4));

    /// <summary>
    /// 將 double 轉成 8 bytes 寫入串流
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    public static void WriteDouble(this Stream s, double value) => s.Write(BitConverter.GetBytes(value));

    /// <summary>
    /// 從來源串流取出 8 bytes 的數字並轉成 double
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static double ReadDouble(this Stream s) => BitConverter.ToDouble(s.SafeRead(8));

    /// <summary>
    /// The async numeric writers and readers use BitConverter like the synchronous ones, so values
    /// are laid out in the machine's native byte order and both ends must share it. Example: on a
    /// little-endian host WriteInt32Async(1) writes 01 00 00 00.
    /// </summary>
    public static async Task WriteInt16Async(this Stream s, short value)
        => await s.WriteAsync(BitConverter.GetBytes(value));

    /// <summary>
    /// Reads exactly 2 bytes via SafeReadAsync before converting, so a short stream leaves the call
    /// waiting instead of yielding a partial value.
    /// </summary>
    public static async Task<short> ReadInt16Async(this Stream s)
        => BitConverter.ToInt16(await s.SafeReadAsync(2), 0);

    public static async Task WriteInt32Async(this Stream s, int value)
        => await s.WriteAsync(BitConverter.GetBytes(value));

    public static async Task<int> ReadInt32Async(this Stream s)
        => BitConverter.ToInt32(await s.SafeReadAsync(4), 0);

    public static async Task WriteInt64Async(this Stream s, long value)
        => await s.WriteAsync(BitConverter.GetBytes(value));

    public static async Task<long> ReadInt64Async(this Stream s)
        => BitConverter.ToInt64(await s.SafeReadAsync(8), 0);

    public static async Task WriteUInt16Async(this Stream s, ushort value)
        => await s.WriteAsync(BitConverter.GetBytes(value));

    public static async Task<ushort> ReadUInt16Async(this Stream s)
        => BitConverter.ToUInt16(await s.SafeReadAsync(2), 0);

    public static async Task WriteUInt32Async(this Stream s, uint value)
        => await s.WriteAsync(BitConverter.GetBytes(value));

    public static async Task<uint> ReadUInt32Async(this Stream s)
        => BitConverter.ToUInt32(await s.SafeReadAsync(4), 0);

    public static async Task WriteUInt64Async(this Stream s, ulong value)
        => await s.WriteAsync(BitConverter.GetBytes(value));

    public static async Task<ulong> ReadUInt64Async(this Stream s)
        => BitConverter.ToUInt64(await s.SafeReadAsync(8), 0);

    public static async Task WriteFloatAsync(this Stream s, float value)
        => await s.WriteAsync(BitConverter.GetBytes(value));

    /// <summary>
    /// The float is rebuilt from its 4-byte IEEE 754 bit pattern, so values such as NaN and
    /// negative zero come back bit for bit.
    /// </summary>
    public static async Task<float> ReadFloatAsync(this Stream s)
        => BitConverter.ToSingle(await s.SafeReadAsync(4), 0);

    public static async Task WriteDoubleAsync(this Stream s, double value)
        => await s.WriteAsync(BitConverter.GetBytes(value));

    public static async Task<double> ReadDoubleAsync(this Stream s)
        => BitConverter.ToDouble(await s.SafeReadAsync(8), 0);

    /// <summary>
    /// 寫入固定長度的字串, 不足補0, 超過截斷. 這不是 String Table/Pool!
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    /// <param name="byteLength">是 byte 長度！</param>
    public static void WriteFixedString(this Stream s, string value, int byteLength = 256)
        => s.WriteFixedString(value, byteLength, Encoding.UTF8);

    /// <summary>
    /// 寫入固定長度的字串, 不足補0, 超過截斷. 這不是 String Table/Pool!
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    /// <param name="byteLength"></param>
    /// <param name="encoding"></param>
    public static void WriteFixedString(this Stream s, string value, int byteLength, Encoding encoding)
    {
        // A null value writes nothing at all, not even the zero padding, so this call leaves the
        // fixed-width slot unwritten.
        if (value is null) return;
        byte[] buffer = encoding.GetBytes(value);
        // Three cases keep the output exactly byteLength bytes: shorter text is followed by zero
        // bytes, an exact fit is written as is, and longer text is cut to its first byteLength
        // bytes. Example: "AB" with byteLength 4 in UTF-8 writes 41 42 00 00.
        if (buffer.Length < byteLength)
        {
            s.Write(buffer);
            buffer = new byte[byteLength - buffer.Length];
            s.Write(buffer);
        }
        else if (buffer.Length == byteLength)
        {
            s.Write(buffer);
        }
        else
        { s.Write(buffer, byteLength); }
    }

    /// <summary>
    /// Decodes as UTF-8; byteLength must equal the width the writer used.
    /// </summary>
    public static string ReadFixedString(this Stream s, int byteLength)
        => s.ReadFixedString(byteLength, Encoding.UTF8);

    public static string ReadFixedString(this Stream s, int byteLength, Encoding encoding)
    {
        // Reads the whole slot, then trims trailing '\0' characters; this removes the padding but
        // also drops any zero characters at the end of the text itself.
        var temp = s.SafeRead(byteLength);
        return encoding.GetString(temp).TrimEnd('\0');
    }

    /// <summary>
    /// 寫入以 0~255 bytes 指定長度之字串, 超過無效.
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    public static void WriteString8(this Stream s, string value)
     => s.WriteString8(value, Encoding.UTF8);

    /// <summary>
    /// 寫入以 0~255 bytes 指定長度之字串, 超過無效
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    /// <param name="encoding"></param>
    public static void WriteString8(this Stream s, string value, Encoding encoding)
    {
        // A null value writes neither the prefix nor any text.
        if (value is null) return;
        byte[] buffer = encoding.GetBytes(value);
        // The prefix is one byte, so encoded text longer than 255 bytes is cut to its first 255
        // bytes and the prefix says 255. Example: a 300-byte string writes FF followed by 255
        // bytes.
        int length = buffer.Length <= byte.MaxValue ? buffer.Length : byte.MaxValue;
        s.WriteByte((byte)length);
        s.Write(buffer, length);
    }

    public static string ReadString8(this Stream s)
        => s.ReadString8(Encoding.UTF8);

    public static string ReadString8(this Stream s, Encoding encoding)
    {
        // Reads the one-byte prefix, then exactly that many bytes; a prefix of 0 gives an empty
        // string.
        var length = s.SafeRead();
        var temp = s.SafeRead(length);
        return encoding.GetString(temp);
    }

    /// <summary>
    /// 寫入 0~65535 bytes 指定長度之字串, 超過無效
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    public static void WriteString16(this Stream s, string value)
        => s.WriteString16(value, Encoding.UTF8);

    /// <summary>
    /// 寫入 0~65535 bytes 指定長度之字串, 超過無效
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    /// <param name="encoding"></param>
    public static void WriteString16(this Stream s, string value, Encoding encoding)
    {
        if (value is null) return;
        byte[] buffer = encoding.GetBytes(value);
        // Same scheme with a two-byte native-order prefix from WriteUInt16; encoded text beyond
        // 65535 bytes is cut.
        int length = buffer.Length <= ushort.MaxValue ? buffer.Length : ushort.MaxValue;
        s.WriteUInt16((ushort)length);
        s.Write(buffer, length);
    }

    public static string ReadString16(this Stream s)
     => s.ReadString16(Encoding.UTF8);

    public static string ReadString16(this Stream s, Encoding encoding)
    {
        // Prefix from ReadUInt16, then exactly that many bytes through SafeRead.
        var length = s.ReadUInt16();
        var temp = s.SafeRead(length);
        return encoding.GetString(temp);
    }

    /// <summary>
    /// 寫入 0~4,294,967,295 bytes 指定長度之字串, 超過無效
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    public static void WriteString32(this Stream s, string value)
     => s.WriteString32(value, Encoding.UTF8);

    /// <summary>
    /// 寫入 0~4,294,967,295 bytes 指定長度之字串, 超過無效
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    /// <param name="encoding"></param>
    public static void WriteString32(this Stream s, string value, Encoding encoding)
    {
        if (value is null) return;
        byte[] buffer = encoding.GetBytes(value);
        long length = buffer.Length <= uint.MaxValue ? buffer.Length : uint.MaxValue;
        // Four-byte native-order prefix from WriteUInt32, then the encoded bytes.
        s.WriteUInt32((uint)length);
        s.Write(buffer, (int)length);
    }

    public static string ReadString32(this Stream s)
    => s.ReadString32(Encoding.UTF8);

    public static string ReadString32(this Stream s, Encoding encoding)
    {
        // Prefix from ReadUInt32, then exactly that many bytes through SafeRead.
        var length = s.ReadUInt32();
        var temp = s.SafeRead((int)length);
        return encoding.GetString(temp);
    }

    /// <summary>
    /// 寫入 terminator 結尾的自訂字串
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    /// <param name="terminator"></param>
    public static void WriteTerminatedString(this Stream s, string value, byte terminator)
      => s.WriteTerminatedString(value, terminator, Encoding.UTF8);

    /// <summary>
    /// 寫入 terminator 結尾的自訂字串
    /// </summary>
    /// <param name="s"></param>
    /// <param name="value"></param>
    /// <param name="terminator"></param>
    /// <param name="encoding"></param>
    public static void WriteTerminatedString(this Stream s, string value, byte terminator, Encoding encoding)
    {
        // The encoded bytes go out unescaped, followed by the terminator, so the value must not
        // contain the terminator byte or a reader stops early. A null value reaches
        // encoding.GetBytes, which throws ArgumentNullException.
        var temp = encoding.GetBytes(value);
        s.Write(temp);
        s.WriteByte(terminator);
    }

    /// <summary>
    /// Built on SafeReadUntil, so it keeps waiting for the terminator even at end of stream.
    /// </summary>
    public static string SafeReadTerminatedString(this Stream s, byte terminator)
        => s.SafeReadTerminatedString(terminator, Encoding.UTF8);

    public static string SafeReadTerminatedString(this Stream s, byte terminator, Encoding encoding)
        => encoding.GetString(s.SafeReadUntil(terminator));

    /// <summary>
    /// Built on ReadUntil, so end of stream also ends the string and returns what was read so far.
    /// </summary>
    public static string ReadTerminatedString(this Stream s, byte terminator)
        => s.ReadTerminatedString(terminator, Encoding.UTF8);

    public static string ReadTerminatedString(this Stream s, byte terminator, Encoding encoding)
       => encoding.GetString(s.ReadUntil(terminator));

    /// <summary>
    /// Terminator byte 0; in UTF-8 that byte appears only for the character U+0000.
    /// </summary>
    public static void WriteNullTerminatedString(this Stream s, string value)
       => s.WriteNullTerminatedString(value, Encoding.UTF8);

    public static void WriteNullTerminatedString(this Stream s, string value, Encoding encoding)
        => s.WriteTerminatedString(value, 0, encoding);

    public static string SafeReadNullTerminatedString(this Stream s)
        => s.SafeReadNullTerminatedString(Encoding.UTF8);

    public static string SafeReadNullTerminatedString(this Stream s, Encoding encoding)
        => s.SafeReadTerminatedString(0, encoding);

    public static string ReadNullTerminatedString(this Stream s)
        => s.ReadNullTerminatedString(Encoding.UTF8);

    public static string ReadNullTerminatedString(this Stream s, Encoding encoding)
        => s.ReadTerminatedString(0, encoding);

    /// <summary>
    /// Decodes everything from the current position to the end of the stream.
    /// </summary>
    public static string ReadStringToEnd(this Stream s, int bufferSize = 4096)
        => s.ReadStringToEnd(Encoding.UTF8, bufferSize);

    public static string ReadStringToEnd(this Stream s, Encoding encoding, int bufferSize = 4096)
    => encoding.GetString(s.ReadToEnd(bufferSize));

    /// <summary>
    /// The async string writers below emit the same bytes as their synchronous twins, so data
    /// written with one can be read with the other.
    /// </summary>
    public static async Task WriteFixedStringAsync(this Stream s, string value, int byteLength)
        => await s.WriteFixedStringAsync(value, byteLength, Encoding.UTF8);

    public static async Task WriteFixedStringAsync(this Stream s, string value, int byteLength, Encoding encoding)
    {
        // A null value writes nothing.
        if (value is null) return;
        byte[] buffer = encoding.GetBytes(value);
        // Pads with zeros, writes an exact fit as is, or writes only the first byteLength bytes
        // through a Memory slice.
        if (buffer.Length < byteLength)
        {
            await s.WriteAsync(buffer);
            buffer = new byte[byteLength - buffer.Length];
            await s.WriteAsync(buffer);
        }
        else if (buffer.Length == byteLength)
        {
            await s.WriteAsync(buffer);
        }
        else
        { await s.WriteAsync(buffer.AsMemory(0, byteLength)); }
    }

    public static async Task<string> ReadFixedStringAsync(this Stream s, int byteLength)
        => await s.ReadFixedStringAsync(byteLength, Encoding.UTF8);

    public static async Task<string> ReadFixedStringAsync(this Stream s, int byteLength, Encoding encoding)
    {
        // Reads the full slot, then trims the trailing '\0' padding.
        var temp = await s.SafeReadAsync(byteLength);
        return encoding.GetString(temp).TrimEnd('\0');
    }

    public static async Task WriteString8Async(this Stream s, string value)
        => await s.WriteString8Async(value, Encoding.UTF8);

    public static async Task WriteString8Async(this Stream s, string value, Encoding encoding)
    {
        if (value is null) return;
        byte[] buffer = encoding.GetBytes(value);
        // The single-byte prefix caps the text at 255 bytes.
        int length = buffer.Length <= byte.MaxValue ? buffer.Length : byte.MaxValue;
        await s.WriteByteAsync((byte)length);
        await s.WriteAsync(buffer.AsMemory(0, length));
    }

    public static async Task<string> ReadString8Async(this Stream s)
        => await s.ReadString8Async(Encoding.UTF8);

    public static async Task<string> ReadString8Async(this Stream s, Encoding encoding)
    {
        // Length byte, then exactly that many bytes; both reads wait at end of stream.
        var length = await s.SafeReadAsync();
        var temp = await s.SafeReadAsync(length);
        return encoding.GetString(temp);
    }

    public static async Task WriteString16Async(this Stream s, string value)
        => await s.WriteString16Async(value, Encoding.UTF8);

    public static async Task WriteString16Async(this Stream s, string value, Encoding encoding)
    {
        if (value is null) return;
        byte[] buffer = encoding.GetBytes(value);
        // Two-byte prefix through WriteUInt16Async; text beyond 65535 bytes is cut.
        int length = buffer.Length <= ushort.MaxValue ? buffer.Length : ushort.MaxValue;
        await s.WriteUInt16Async((ushort)length);
        await s.WriteAsync(buffer.AsMemory(0, length));
    }

    public static async Task<string> ReadString16Async(this Stream s)
        => await s.ReadString16Async(Encoding.UTF8);

    public static async Task<string> ReadString16Async(this Stream s, Encoding encoding)
    {
        var length = await s.ReadUInt16Async();
        var temp = await s.SafeReadAsync(length);
        return encoding.GetString(temp);
    }

    public static async Task WriteString32Async(this Stream s, string value)
        => await s.WriteString32Async(value, Encoding.UTF8);

    public static async Task WriteString32Async(this Stream s, string value, Encoding encoding)
    {
        if (value is null) return;
        byte[] buffer = encoding.GetBytes(value);
        long length = buffer.Length <= uint.MaxValue ? buffer.Length : uint.MaxValue;
        // Four-byte native-order prefix through WriteUInt32Async, then the encoded bytes.
        await s.WriteUInt32Async((uint)length);
        await s.WriteAsync(buffer.AsMemory(0, (int)length));
    }

    public static async Task<string> ReadString32Async(this Stream s)
        => await s.ReadString32Async(Encoding.UTF8);

    public static async Task<string> ReadString32Async(this Stream s, Encoding encoding)
    {
        var length = await s.ReadUInt32Async();
        var temp = await s.SafeReadAsync((int)length);
        return encoding.GetString(temp);
    }

    public static async Task WriteTerminatedStringAsync(this Stream s, string value, byte terminator)
        => await s.WriteTerminatedStringAsync(value, terminator, Encoding.UTF8);

    public static async Task WriteTerminatedStringAsync(this Stream s, string value, byte terminator, Encoding encoding)
    {
        // Same unescaped text plus terminator as the synchronous writer.
        var temp = encoding.GetBytes(value);
        await s.WriteAsync(temp);
        await s.WriteByteAsync(terminator);
    }

    public static async Task<string> ReadTerminatedStringAsync(this Stream s, byte terminator)
        => await s.ReadTerminatedStringAsync(terminator, Encoding.UTF8);

    /// <summary>
    /// Uses ReadUntilAsync, which stops at end of stream as well as at the terminator.
    /// </summary>
    public static async Task<string> ReadTerminatedStringAsync(this Stream s, byte terminator, Encoding encoding)
        => encoding.GetString(await s.ReadUntilAsync(terminator));

    public static async Task WriteNullTerminatedStringAsync(this Stream s, string value)
       => await s.WriteNullTerminatedStringAsync(value, Encoding.UTF8);

    public static async Task WriteNullTerminatedStringAsync(this Stream s, string value, Encoding encoding)
        => await s.WriteTerminatedStringAsync(value, 0, encoding);

    public static async Task<string> ReadNullTerminatedStringAsync(this Stream s)
        => await s.ReadNullTerminatedStringAsync(Encoding.UTF8);

    public static async Task<string> ReadNullTerminatedStringAsync(this Stream s, Encoding encoding)
        => await s.ReadTerminatedStringAsync(0, encoding);

    /// <summary>
    /// Packs up to 8 bits into one byte with BitArray.CopyTo, bit i going to bit i counting from
    /// the least significant; unused high bits stay 0. Example: true, false, true gives 0x05.
    /// </summary>
    public static void WriteBitArrayByte(this Stream s, BitArray value)
    {
        if (value.Length > 8)
            throw new ArgumentOutOfRangeException(nameof(value), "BitArray length is greather than 8");

        var temp = new byte[1];
        value.CopyTo(temp, 0);
        s.Write(temp);
    }

    /// <summary>
    /// Always returns a BitArray of 8 bits, whatever length was written.
    /// </summary>
    public static BitArray ReadBitArrayByte(this Stream s)
        => new(new byte[] { s.SafeRead() });

    /// <summary>
    /// The range check counts bits, but the prefix counts bytes, ceil(bits / 8). Example: 10 bits
    /// give prefix 2 and two data bytes, and ReadBitArray8 returns 16 bits, so the exact bit count
    /// does not survive the round trip.
    /// </summary>
    public static void WriteBitArray8(this Stream s, BitArray value)
    {
        if (value.Length > byte.MaxValue)
            throw new ArgumentOutOfRangeException(nameof(value), $"BitArray length is greather than {byte.MaxValue}");

        byte length = (byte)Math.Ceiling(value.Length / 8.0);
        var temp = new byte[length];
        value.CopyTo(temp, 0);
        s.WriteByte(length);
        s.Write(temp);
    }

    /// <summary>
    /// Reads the byte count, then that many bytes, yielding count × 8 bits.
    /// </summary>
    public static BitArray ReadBitArray8(this Stream s)
    {
        byte length = s.SafeRead();
        var temp = s.SafeRead(length);
        return new(temp);
    }

    /// <summary>
    /// Checked against 65535 bits; the prefix is the byte count as a two-byte native-order value.
    /// </summary>
    public static void WriteBitArray16(this Stream s, BitArray value)
    {
        if (value.Length > ushort.MaxValue)
            throw new ArgumentOutOfRangeException(nameof(value), $"BitArray length is greather than {ushort.MaxValue}");

        ushort length = (ushort)Math.Ceiling(value.Length / 8.0);
        var temp = new byte[length];
        value.CopyTo(temp, 0);
        s.WriteUInt16(length);
        s.Write(temp);
    }

    /// <summary>
    /// Byte-count prefix, then data; the bit length comes back as a multiple of 8.
    /// </summary>
    public static BitArray ReadBitArray16(this Stream s)
    {
        ushort length = s.ReadUInt16();
        var temp = s.SafeRead(length);
        return new(temp);
    }

    /// <summary>
    /// No range check here; the four-byte prefix is the byte count, ceil(bits / 8).
    /// </summary>
    public static void WriteBitArray32(this Stream s, BitArray value)
    {
        uint length = (uint)Math.Ceiling(value.Length / 8.0);
        var temp = new byte[length];
        value.CopyTo(temp, 0);
        s.WriteUInt32(length);
        s.Write(temp);
    }

    public static BitArray ReadBitArray32(this Stream s)
    {
        uint length = s.ReadUInt32();
        var temp = s.SafeRead((int)length);
        return new(temp);
    }

    /// <summary>
    /// Wraps the flags in a BitArray and stores them in one byte.
    /// </summary>
    public static void WriteFlagByte(this Stream s, bool[] value)
    {
        if (value.Length > 8)
            throw new ArgumentOutOfRangeException(nameof(value), "Flags length is greather than 8");

        s.WriteBitArrayByte(new(value));
    }

    /// <summary>
    /// Copies every bit of the byte into a bool array, so the result always has 8 entries. Example:
    /// writing 3 flags reads back 8, with the last 5 false.
    /// </summary>
    public static bool[] ReadFlagByte(this Stream s)
    {
        List<bool> values = [];
        var temp = s.ReadBitArrayByte();
        for (int i = 0; i < temp.Length; i++)
            values.Add(temp.Get(i));
        return [.. values];
    }

    /// <summary>
    /// Up to 255 flags, stored as a byte-count prefix followed by the packed bytes.
    /// </summary>
    public static void WriteFlags(this Stream s, bool[] value)
    {
        if (value.Length > byte.MaxValue)
            throw new ArgumentOutOfRangeException(nameof(value), $"Flags length is greather than {byte.MaxValue}");

        s.WriteBitArray8(new(value));
    }

    /// <summary>
    /// The result length is the stored byte count times 8, not the original flag count.
    /// </summary>
    public static bool[] ReadFlags(this Stream s)
    {
        List<bool> values = [];
        var temp = s.ReadBitArray8();
        for (int i = 0; i < temp.Length; i++)
            values.Add(temp.Get(i));
        return [.. values];
    }

    /// <summary>
    /// Async twin of WriteBitArrayByte with the same one-byte layout.
    /// </summary>
    public static async Task WriteBitArrayByteAsync(this Stream s, BitArray value)
    {
        if (value.Length > 8)
            throw new ArgumentOutOfRangeException(nameof(value), "BitArray length is greather than 8");

        var temp = new byte[1];
        value.CopyTo(temp, 0);
        await s.WriteAsync(temp);
    }

    public static async Task<BitArray> ReadBitArrayByteAsync(this Stream s)
        => new(new byte[] { await s.SafeReadAsync() });

    /// <summary>
    /// Byte-count prefix, then packed bytes, as in WriteBitArray8.
    /// </summary>
    public static async Task WriteBitArray8Async(this Stream s, BitArray value)
    {
        if (value.Length > byte.MaxValue)
            throw new ArgumentOutOfRangeException(nameof(value), $"BitArray length is greather than {byte.MaxValue}");

        byte length = (byte)Math.Ceiling(value.Length / 8.0);
        var buffer = new byte[length];
        value.CopyTo(buffer, 0);
        await s.WriteByteAsync(length);
        await s.WriteAsync(buffer);
    }

    public static async Task<BitArray> ReadBitArray8Async(this Stream s)
    {
        byte length = await s.SafeReadAsync();
        var bytes = await s.SafeReadAsync(length);
        return new(bytes);
    }

    public static async Task WriteBitArray16Async(this Stream s, BitArray value)
    {
        if (value.Length > ushort.MaxValue)
            throw new ArgumentOutOfRangeException(nameof(value), $"BitArray length is greather than {ushort.MaxValue}");

        ushort length = (ushort)Math.Ceiling(value.Length / 8.0);
        var buffer = new byte[length];
        value.CopyTo(buffer, 0);
        await s.WriteUInt16Async(length);
        await s.WriteAsync(buffer);
    }

    public static async Task<BitArray> ReadBitArray16Async(this Stream s)
    {
        ushort length = await s.ReadUInt16Async();
        var bytes = await s.SafeReadAsync(length);
        return new(bytes);
    }

    /// <summary>
    /// Four-byte byte-count prefix, then packed bytes, with no range check, as in WriteBitArray32.
    /// </summary>
    public static async Task WriteBitArray32Async(this Stream s, BitArray value)
    {
        uint length = (uint)Math.Ceiling(value.Length / 8.0);
        var buffer = new byte[length];
        value.CopyTo(buffer, 0);
        await s.WriteUInt32Async(length);
        await s.WriteAsync(buffer);
    }

    public static async Task<BitArray> ReadBitArray32Async(this Stream s)
    {
        uint length = await s.ReadUInt32Async();
        var bytes = await s.SafeReadAsync((int)length);
        return new(bytes);
    }

    public static async Task WriteFlagByteAsync(this Stream s, bool[] value)
    {
        if (value.Length > 8)
            throw new ArgumentOutOfRangeException(nameof(value), "Flags length is greather than 8");

        await s.WriteBitArrayByteAsync(new(value));
    }

    /// <summary>
    /// Always returns 8 flags, one per bit of the byte read.
    /// </summary>
    public static async Task<bool[]> ReadFlagByteAsync(this Stream s)
    {
        List<bool> values = [];
        var temp = await s.ReadBitArrayByteAsync();
        for (int i = 0; i < temp.Length; i++)
            values.Add(temp.Get(i));
        return [.. values];
    }

    public static async Task WriteFlagsAsync(this Stream s, bool[] value)
    {
        if (value.Length > byte.MaxValue)
            throw new ArgumentOutOfRangeException(nameof(value), $"Flags length is greather than {byte.MaxValue}");

        await s.WriteBitArray8Async(new(value));
    }

    /// <summary>
    /// Result length is a multiple of 8, from the stored byte count.
    /// </summary>
    public static async Task<bool[]> ReadFlagsAsync(this Stream s)
    {
        List<bool> values = [];
        var temp = await s.ReadBitArray8Async();
        for (int i = 0; i < temp.Length; i++)
            values.Add(temp.Get(i));
        return [.. values];
    }
    /// <summary>
    /// Marshals structure into an unmanaged block of Marshal.SizeOf(type) bytes, copies that block
    /// into a managed array, frees it, then writes the array; the bytes follow the type's
    /// marshaling layout, including any padding.
    /// </summary>
    public static void WriteStructure(this Stream s, object structure, Type type)
    {
        int length = Marshal.SizeOf(type);

        var buffer = new byte[length];
        // pointer starts at zero so the finally block can call FreeHGlobal even if allocation
        // throws; FreeHGlobal does nothing for IntPtr.Zero.
        var pointer = IntPtr.Zero;
        try
        {
            pointer = Marshal.AllocHGlobal(length);
            // fDeleteOld is false because the freshly allocated block holds no earlier structure
            // whose fields need releasing.
            Marshal.StructureToPtr(structure, pointer, false);
            Marshal.Copy(pointer, buffer, 0, length);
        }
        finally
        {
            Marshal.FreeHGlobal(pointer);
        }
        s.Write(buffer);
    }

    /// <summary>
    /// Boxes the struct and passes typeof(T) to the non-generic overload.
    /// </summary>
    public static void WriteStructure<T>(this Stream s, T structure) where T : struct
        => s.WriteStructure(structure, typeof(T));

    /// <summary>
    /// Reverse of WriteStructure: reads exactly SizeOf(type) bytes, copies them into unmanaged
    /// memory and lets PtrToStructure build a new instance.
    /// </summary>
    public static object ReadStructure(this Stream s, Type type)
    {
        int length = Marshal.SizeOf(type);
        var buffer = s.SafeRead(length);
        object ret;
        var pointer = IntPtr.Zero;
        try
        {
            pointer = Marshal.AllocHGlobal(length);
            Marshal.Copy(buffer, 0, pointer, length);
            ret = Marshal.PtrToStructure(pointer, type);
        }
        finally
        {
            Marshal.FreeHGlobal(pointer);
        }
        return ret;
    }

    public static T ReadStructure<T>(this Stream s) where T : struct
        => (T)s.ReadStructure(typeof(T));

    /// <summary>
    /// The WriteObject and ReadObject methods delegate to the JSON format. This overload serializes
    /// by obj's runtime type, so a null obj fails at obj.GetType().
    /// </summary>
    public static void WriteObject(this Stream s, object obj)
        => s.WriteObjectAsJson(obj, options: null);

    public static void WriteObject(this Stream s, object obj, Type type)
     => s.WriteObjectAsJson(obj, type, null);

    /// <summary>
    /// Serializes by the declared type T, so System.Text.Json leaves out properties that exist only
    /// on a derived runtime type.
    /// </summary>
    public static void WriteObject<T>(this Stream s, T obj)
        => s.WriteObjectAsJson(obj, typeof(T));

    /// <summary>
    /// Reads null-terminated UTF-8 JSON with default serializer options.
    /// </summary>
    public static object ReadObject(this Stream s, Type type)
      => s.ReadObjectAsJson(type);

    public static T ReadObject<T>(this Stream s)
         => (T)s.ReadObjectAsJson(typeof(T));

    /// <summary>
    /// Writes obj in BinaryFormatter's format; ReadObjectFromBinary reads it back.
    /// </summary>
    public static void WriteObjectAsBinary(this Stream s, object obj)
    {
        var bin = new BinaryFormatter();
        bin.Serialize(s, obj);
    }

    public static void WriteObjectAsBinary<T>(this Stream s, T obj)
        => s.WriteObjectAsBinary((object)obj);

    /// <summary>
    /// Deserializes one BinaryFormatter object graph starting at the current position.
    /// </summary>
    public static object ReadObjectFromBinary(this Stream s)
    {
        var bin = new BinaryFormatter();
        return bin.Deserialize(s);
    }

    public static T ReadObjectFromBinary<T>(this Stream s)
        => (T)s.ReadObjectFromBinary();

    public static void WriteObjectAsJson(this Stream s, object obj, JsonSerializerOptions options = null)
        => s.WriteObjectAsJson(obj, obj.GetType(), options);

    /// <summary>
    /// Frames the JSON as null-terminated UTF-8 text. JSON never contains a raw zero byte, because
    /// the standard requires control characters inside strings to be escaped, so the 0 terminator
    /// cannot be mistaken for content.
    /// </summary>
    public static void WriteObjectAsJson(this Stream s, object obj, Type type, JsonSerializerOptions options = null)
    {
        var json = JsonSerializer.Serialize(obj, type, options);
        s.WriteNullTerminatedString(json);
    }

    public static void WriteObjectAsJson<T>(this Stream s, T obj, JsonSerializerOptions options = null)
        => s.WriteObjectAsJson(obj, typeof(T), options);

    /// <summary>
    /// Reads up to the 0 byte or end of stream, then deserializes; options should match those used
    /// when writing.
    /// </summary>
    public static object ReadObjectAsJson(this Stream s, Type type, JsonSerializerOptions options = null)
    {
        var json = s.ReadNullTerminatedString();
        return JsonSerializer.Deserialize(json, type, options);
    }

    public static T ReadObjectAsJson<T>(this Stream s, JsonSerializerOptions options = null)
        => (T)s.ReadObjectAsJson(typeof(T), options);

    /// <summary>
    /// Text delimiters are encoded, as UTF-8 by default, and matched as byte sequences.
    /// </summary>
    public static byte[] ReadUntilArray(this Stream source, char value)
        => source.ReadUntilArray(value, Encoding.UTF8);

    public static byte[] ReadUntilArray(this Stream source, string value)
        => source.ReadUntilArray(value, Encoding.UTF8);

    public static byte[] ReadUntilArray(this Stream source, string[] values)
        => source.ReadUntilArray(values, Encoding.UTF8);

    public static byte[] ReadUntilArray(this Stream source, char value, Encoding encoding)
        => source.ReadUntilArray(encoding.GetBytes(value.ToString()));

    public static byte[] ReadUntilArray(this Stream source, string value, Encoding encoding)
        => source.ReadUntilArray(encoding.GetBytes(value));

    /// <summary>
    /// Each candidate is encoded separately; all of them are tried after every byte, and the first
    /// in array order whose bytes end the buffer wins.
    /// </summary>
    public static byte[] ReadUntilArray(this Stream source, string[] values, Encoding encoding)
    {
        List<byte[]> results = [];
        foreach (var item in values)
            results.Add(encoding.GetBytes(item));
        return source.ReadUntilArray([.. results]);
    }

    public static byte[] ReadUntilArray(this Stream source, byte[] value)
        => source.ReadUntilArray([value]);

    /// <summary>
    /// Reads one byte at a time with SafeRead and appends it to ms. After each byte it checks, for
    /// every delimiter, whether ContentEquals matches the buffer at offset ms.Length -
    /// value.Length. On a match it returns everything before the delimiter, and the delimiter
    /// itself is consumed. Example: delimiter 0D 0A with input 61 62 0D 0A returns 61 62.
    /// </summary>
    public static byte[] ReadUntilArray(this Stream source, byte[][] values)
    {
        var ms = new MemoryStream();
        do
        {
            byte b = source.SafeRead();
            ms.WriteByte(b);
            var temp = ms.ToArray();
            foreach (var value in values)
                if (ms.Length >= value.Length && value.ContentEquals(temp, (int)ms.Length - value.Length))
                {
                    // Rewinding lets SafeRead on ms copy out the part before the delimiter.
                    ms.Position = 0;
                    return ms.SafeRead((int)(ms.Length - value.Length));
                }
        } while (source.CanRead);
        return null;
    }

    public static void SkipUntilArray(this Stream source, char value)
        => source.SkipUntilArray(value, Encoding.UTF8);

    public static void SkipUntilArray(this Stream source, string value)
        => source.SkipUntilArray(value, Encoding.UTF8);

    /// <summary>
    /// Returns the text of whichever delimiter was found.
    /// </summary>
    public static string SkipUntilArray(this Stream source, string[] values)
        => source.SkipUntilArray(values, Encoding.UTF8);

    public static void SkipUntilArray(this Stream source, char value, Encoding encoding)
        => source.SkipUntilArray(encoding.GetBytes(value.ToString()));

    public static void SkipUntilArray(this Stream source, string value, Encoding encoding)
        => source.SkipUntilArray(encoding.GetBytes(value));

    /// <summary>
    /// Encodes each candidate, then decodes the matched byte sequence back to text for the caller.
    /// </summary>
    public static string SkipUntilArray(this Stream source, string[] values, Encoding encoding)
    {
        List<byte[]> results = [];
        foreach (var item in values)
            results.Add(encoding.GetBytes(item));
        return encoding.GetString(source.SkipUntilArray([.. results]));
    }

    public static void SkipUntilArray(this Stream source, byte[] value)
        => source.SkipUntilArray([value]);

    /// <summary>
    /// Uses the same tail matching as ReadUntilArray, but the data bytes are discarded. It returns
    /// the delimiter array that matched, which is the same instance that was passed in values.
    /// </summary>
    public static byte[] SkipUntilArray(this Stream source, byte[][] values)
    {
        var ms = new MemoryStream();
        do
        {
            byte b = source.SafeRead();
            ms.WriteByte(b);
            var temp = ms.ToArray();
            foreach (var value in values)
                if (ms.Length >= value.Length && value.ContentEquals(temp, (int)ms.Length - value.Length))
                    return value;
        } while (source.CanRead);
        return null;
    }
}
#pragma warning restore CA1861 // 避免以常數陣列作為引數
#pragma warning restore CA1510 // 使用 ArgumentNullException 範圍檢查運算式，而非撰寫手冊的檢查運算式
#pragma warning restore CA1502 // 避免過多複雜度
#pragma warning restore CS0809 // 過時成員覆寫未過時的成員
