/*
 * Runs the checks of the modern extension tests against the obsolete garsaLio.ExtensionsLegacy
 * versions and adds coverage of their stream helpers: numbers, framed strings, bit arrays and
 * flags, structures and objects, and delimiter scanning. Each stream test writes a sequence,
 * rewinds Position to 0 and reads it back in exactly the written order, so adding a write without
 * the matching read shifts every later assertion. Pipe cases check the same reads on a stream that
 * cannot seek and that ends only when the writer is disposed.
 */
using System.Collections;
using System.IO.Pipes;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using garsaLio.ExtensionsLegacy;
using Xunit;

#pragma warning disable CS0612 // the legacy extensions are obsolete but still public

namespace garsaLio.Tests;

public class LegacyTests
{
    [Fact]
    public void BytesAndHex()
    {
        byte[] data = [0x0A, 0xFF, 0x10];

        Assert.True(data.ContentEquals(new byte[] { 0x0A, 0xFF, 0x10 }));
        // The receiver is compared with data from index 1: {FF,10} matches, while three bytes
        // cannot fit in the two remaining.
        Assert.True(new byte[] { 0xFF, 0x10 }.ContentEquals(data, 1));
        Assert.False(new byte[] { 0xFF, 0x10, 0 }.ContentEquals(data, 1));
        Assert.False(data.ContentEquals(new byte[] { 0x0A, 0xFF }));
        Assert.Equal("bytes[3] {0A, FF, 10}", data.ToContentString("bytes"));
        Assert.Equal(8, ByteArrayExtensions.CreateRandom(8).Length);
        Assert.Equal("0aff10", data.ToHexadecimalString(true));
        Assert.Equal(data, "0AFF10".ConvertHexadecimalStringToBytes());
    }

    public static int Twice(int x) => x * 2;

    [Fact]
    public void LegacyTwins()
    {
        Assert.Equal("", new int[0].ToString(","));
        Assert.Equal("1,2", new[] { 1, 2 }.Print());
        var seen = new List<int>();
        new[] { 1, 2 }.ForEach(seen.Add);
        Assert.Equal([1, 2], seen);
        // Both elements throw, and the legacy TryForEach returns the last exception, from 2.
        Assert.Equal("2", new[] { 1, 2 }.TryForEach(i => throw new InvalidOperationException($"{i}"))!.Message);

        Assert.Equal($"{1.5} KB", 1500.ToHumanByteSize());
        Assert.Equal(12.5, 10.0.InterpolateTo(20, 0.25));
        // The upper bound is exclusive: 2 to 5 yields 2, 3, 4.
        Assert.Equal([2, 3, 4], MathExtensions.For(2, 5, i => i));

        var twice = GetType().GetMethod(nameof(Twice))!;
        Assert.Equal(6, ((Func<int, int>)twice.CreateDelegate())(3));
        // LegacyTwins is an instance method, so creating a delegate without a target throws.
        Assert.Throws<ArgumentNullException>(() => GetType().GetMethod(nameof(LegacyTwins))!.CreateDelegate());

        var sb = new StringBuilder("ab;cd");
        // The ';' is consumed along with "ab", so PeakChar then sees c.
        Assert.Equal("ab", sb.ReadUntil(';'));
        Assert.Equal('c', sb.PeakChar());
        // −2 drops the last two characters of "hello".
        Assert.Equal("hel", "hello".Cut(-2));

        using var source = new CancellationTokenSource();
        using var target = new CancellationTokenSource();
        source.BindTo(target);
        target.Cancel();
        Assert.True(source.IsCancellationRequested);
        Assert.Equal(0, new TaskCompletionSource<int>().Task.WaitResult(10));

        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        using var client = new TcpClient();
        client.Connect((IPEndPoint)listener.LocalEndpoint);
        using var server = listener.AcceptSocket();
        // The three bytes are sent in one write but taken as one byte and then a pair.
        client.Client.GetStream().Write([5, 6, 7]);
        Assert.Equal(5, server.SafeReceive());
        Assert.Equal(new byte[] { 6, 7 }, server.SafeReceive(2));
    }

    [Fact]
    public async Task StreamBuffersAndReads()
    {
        // The action writes into a MemoryStream whose bytes are returned as the buffer.
        byte[] buffer = StreamExtensions.CreateBuffer(ms => ms.Write(Encoding.ASCII.GetBytes("a,b;")));
        Assert.Equal("a,b;", Encoding.ASCII.GetString(buffer));
        Assert.Equal(new byte[] { 1 }, await StreamExtensions.CreateBufferAsync(async ms => await ms.WriteByteAsync(1)));

        using var s = new MemoryStream();
        s.Write(buffer);
        // This Write overload writes only the first 4 bytes, "c,d;", which the later total of 13
        // bytes confirms.
        s.WriteBuffered(ms => ms.Write(Encoding.ASCII.GetBytes("c,d;xx"), 4));
        await s.WriteBufferedAsync(async ms => await ms.WriteAsync(Encoding.ASCII.GetBytes("e|")));
        s.WriteStream(new MemoryStream(Encoding.ASCII.GetBytes("fgh")));
        s.Position = 0;

        // The stream now holds "a,b;c,d;e|fgh": 4 + 4 + 2 + 3 = 13 bytes.
        Assert.Equal(13, s.BytesLeft());
        Assert.Equal((byte)'a', s.SafeRead());
        Assert.Equal(",b", Encoding.ASCII.GetString(s.SafeRead(2)));
        // The next byte is already ';', so an empty result comes back and the ';' is consumed.
        Assert.Equal("", Encoding.ASCII.GetString(s.SafeReadUntil((byte)';')));
        Assert.Equal("c", Encoding.ASCII.GetString(await s.ReadUntilAsync((byte)',')));
        // Skips "d;" and then "e|", leaving "fgh".
        s.SkipUntil((byte)';');
        await s.SkipUntilAsync((byte)'|');
        Assert.Equal((byte)'f', await s.SafeReadAsync());
        // With no '!' in the data, the read stops at end of stream and returns "gh".
        Assert.Equal("gh", Encoding.ASCII.GetString(s.ReadUntil((byte)'!')));

        // Offset 10 is the start of "fgh"; ReadToEnd(2) still returns all three bytes.
        s.Position = 10;
        Assert.Equal("fgh", Encoding.ASCII.GetString(s.ReadToEnd(2)));

        using var pipe = new AnonymousPipeServerStream(PipeDirection.Out);
        using var pipeEnd = new AnonymousPipeClientStream(PipeDirection.In, pipe.ClientSafePipeHandle);
        pipe.Write(buffer);
        // Disposing the writing end lets the reader see end of stream instead of waiting.
        pipe.Dispose();
        Assert.Equal("a,b;", Encoding.ASCII.GetString(pipeEnd.ReadToEnd(2)));
    }

    [Fact]
    public async Task StreamNumbers()
    {
        using var s = new MemoryStream();
        s.WriteInt16(-2); s.WriteInt32(-3); s.WriteInt64(-4);
        s.WriteUInt16(5); s.WriteUInt32(6); s.WriteUInt64(7);
        s.WriteFloat(1.5f); s.WriteDouble(2.5);
        await s.WriteInt16Async(-2); await s.WriteInt32Async(-3); await s.WriteInt64Async(-4);
        await s.WriteUInt16Async(5); await s.WriteUInt32Async(6); await s.WriteUInt64Async(7);
        await s.WriteFloatAsync(1.5f); await s.WriteDoubleAsync(2.5);
        // One pass writes 2 + 4 + 8 + 2 + 4 + 8 + 4 + 8 = 40 bytes, and the sync and async passes
        // write it twice.
        Assert.Equal(2 * 40, s.Length);
        s.Position = 0;

        Assert.Equal((-2, -3, -4L), (s.ReadInt16(), s.ReadInt32(), s.ReadInt64()));
        Assert.Equal((5, 6u, 7ul), (s.ReadUInt16(), s.ReadUInt32(), s.ReadUInt64()));
        Assert.Equal((1.5f, 2.5), (s.ReadFloat(), s.ReadDouble()));
        Assert.Equal((-2, -3, -4L), (await s.ReadInt16Async(), await s.ReadInt32Async(), await s.ReadInt64Async()));
        Assert.Equal((5, 6u, 7ul), (await s.ReadUInt16Async(), await s.ReadUInt32Async(), await s.ReadUInt64Async()));
        Assert.Equal((1.5f, 2.5), (await s.ReadFloatAsync(), await s.ReadDoubleAsync()));
    }

    [Fact]
    public async Task StreamStrings()
    {
        using var s = new MemoryStream();
        // "ab" is padded to a 4-byte field and reads back without padding; "abcdef" in a 3-byte
        // field is cut to "abc".
        s.WriteFixedString("ab", 4); s.WriteFixedString("abcdef", 3);
        // "dé" includes a non-ASCII character, so its encoded bytes differ from its character
        // count.
        s.WriteString8("c"); s.WriteString16("dé"); s.WriteString32("e");
        s.WriteTerminatedString("f", (byte)'|'); s.WriteNullTerminatedString("g");
        await s.WriteFixedStringAsync("h", 2); await s.WriteString8Async("i"); await s.WriteString16Async("j"); await s.WriteString32Async("k");
        await s.WriteTerminatedStringAsync("l", (byte)'|'); await s.WriteNullTerminatedStringAsync("m");
        s.WriteTerminatedString("n", (byte)'|'); s.WriteNullTerminatedString("o");
        s.WriteFixedString("rest", 4);
        s.Position = 0;

        Assert.Equal(["ab", "abc"], [s.ReadFixedString(4), s.ReadFixedString(3)]);
        Assert.Equal(["c", "dé", "e"], [s.ReadString8(), s.ReadString16(), s.ReadString32()]);
        Assert.Equal(["f", "g"], [s.ReadTerminatedString((byte)'|'), s.ReadNullTerminatedString()]);
        Assert.Equal(["h", "i", "j", "k"], [await s.ReadFixedStringAsync(2), await s.ReadString8Async(), await s.ReadString16Async(), await s.ReadString32Async()]);
        Assert.Equal(["l", "m"], [await s.ReadTerminatedStringAsync((byte)'|'), await s.ReadNullTerminatedStringAsync()]);
        // The SafeRead variants read the same framing that WriteTerminatedString and
        // WriteNullTerminatedString produce.
        Assert.Equal(["n", "o"], [s.SafeReadTerminatedString((byte)'|'), s.SafeReadNullTerminatedString()]);
        Assert.Equal("rest", s.ReadStringToEnd());

        using var pipe = new AnonymousPipeServerStream(PipeDirection.Out);
        using var pipeEnd = new AnonymousPipeClientStream(PipeDirection.In, pipe.ClientSafePipeHandle);
        await pipe.WriteTerminatedStringAsync("p", (byte)'|');
        pipe.Dispose();
        Assert.Equal("p", await pipeEnd.ReadTerminatedStringAsync((byte)'|'));
    }

    [Fact]
    public async Task StreamBitsAndFlags()
    {
        var bits = new BitArray(new[] { true, false, true });
        // Each three-bit input reads back as eight entries: the three bits followed by five false
        // values.
        bool[] firstByte = [true, false, true, false, false, false, false, false];
        using var s = new MemoryStream();
        s.WriteBitArrayByte(bits); s.WriteBitArray8(bits); s.WriteBitArray16(bits); s.WriteBitArray32(bits);
        s.WriteFlagByte([true, false, true]); s.WriteFlags([true, false, true]);
        await s.WriteBitArrayByteAsync(bits); await s.WriteBitArray8Async(bits); await s.WriteBitArray16Async(bits); await s.WriteBitArray32Async(bits);
        await s.WriteFlagByteAsync([true, false, true]); await s.WriteFlagsAsync([true, false, true]);
        s.Position = 0;

        foreach (var read in new Func<BitArray>[] { s.ReadBitArrayByte, s.ReadBitArray8, s.ReadBitArray16, s.ReadBitArray32 })
            Assert.Equal(firstByte, read().Cast<bool>());
        Assert.Equal(firstByte, s.ReadFlagByte());
        Assert.Equal(firstByte, s.ReadFlags());
        foreach (var read in new Func<Task<BitArray>>[] { s.ReadBitArrayByteAsync, s.ReadBitArray8Async, s.ReadBitArray16Async, s.ReadBitArray32Async })
            Assert.Equal(firstByte, (await read()).Cast<bool>());
        Assert.Equal(firstByte, await s.ReadFlagByteAsync());
        Assert.Equal(firstByte, await s.ReadFlagsAsync());
    }

    [Fact]
    public async Task StreamLengthLimitsThrow()
    {
        using var s = new MemoryStream();

        // The limits tested: more than 8 bits for the byte form, 256 or more for the 8 form, 65536
        // or more for the 16 form, 9 flags for a flag byte and 256 for flags.
        Assert.Throws<ArgumentOutOfRangeException>(() => s.WriteBitArrayByte(new BitArray(9)));
        Assert.Throws<ArgumentOutOfRangeException>(() => s.WriteBitArray8(new BitArray(256)));
        Assert.Throws<ArgumentOutOfRangeException>(() => s.WriteBitArray16(new BitArray(65536)));
        Assert.Throws<ArgumentOutOfRangeException>(() => s.WriteFlagByte(new bool[9]));
        Assert.Throws<ArgumentOutOfRangeException>(() => s.WriteFlags(new bool[256]));
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => s.WriteBitArrayByteAsync(new BitArray(9)));
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => s.WriteBitArray8Async(new BitArray(256)));
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => s.WriteBitArray16Async(new BitArray(65536)));
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => s.WriteFlagByteAsync(new bool[9]));
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => s.WriteFlagsAsync(new bool[256]));
        // Nothing was written, so the length checks all happen before any byte reaches the stream.
        Assert.Equal(0, s.Length);
    }

    /// <summary>
    /// Sequential layout keeps A before B in memory, so the structure's write and read use the same
    /// field order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Pair { public int A; public short B; }

    [Fact]
    public void StreamStructuresAndObjects()
    {
        using var s = new MemoryStream();
        s.WriteStructure(new Pair { A = 1, B = 2 });
        // Two object encodings follow one another and must be read back in this order.
        s.WriteObject(new List<string> { "x" });
        s.WriteObjectAsBinary(new List<string> { "y", "z" });
        s.Position = 0;

        Assert.Equal(new Pair { A = 1, B = 2 }, s.ReadStructure<Pair>());
        Assert.Equal(["x"], s.ReadObject<List<string>>());
        Assert.Equal(["y", "z"], s.ReadObjectFromBinary<List<string>>());
    }

    [Fact]
    public void StreamDelimiters()
    {
        // Tracing the reads: "a" before ';', "b" before "--", "c" before the first of "\r\n" or
        // "|", then "d" before the "\r\n" bytes.
        using var s = new MemoryStream(Encoding.UTF8.GetBytes("a;b--c|d\r\nxx;yy--zz|ww\0end"));
        string Next(byte[] read) => Encoding.UTF8.GetString(read);

        Assert.Equal("a", Next(s.ReadUntilArray(';')));
        Assert.Equal("b", Next(s.ReadUntilArray("--")));
        Assert.Equal("c", Next(s.ReadUntilArray(["\r\n", "|"])));
        Assert.Equal("d", Next(s.ReadUntilArray(Encoding.UTF8.GetBytes("\r\n"))));
        // Skips "xx;" and "yy--"; the array form then returns which delimiter matched first, "|"
        // after "zz".
        s.SkipUntilArray(';');
        s.SkipUntilArray("--");
        Assert.Equal("|", s.SkipUntilArray(["\0", "|"]));
        // Skipping through the zero byte leaves "end" for ReadToEnd.
        s.SkipUntilArray(new byte[] { 0 });
        Assert.Equal("end", Next(s.ReadToEnd()));
    }
}
