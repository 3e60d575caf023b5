/*
 * Pins exact results of the garsaLio extension methods: sequence text and comparison, hex
 * conversion, byte-size units, numeric helpers, MovingAverage, stream-based serialization,
 * reflection helpers, socket receives, StringBuilder and string cutting, and task helpers. Each
 * test builds small inputs inline and asserts the precise output, so together they act as a worked
 * specification for these helpers.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using garsaLio.Extensions;
using garsaLio.Maths;
using Xunit;
using static garsaLio.Extensions.HumanReadableExtensions;
using MemoryExtensions = garsaLio.Extensions.MemoryExtensions;

namespace garsaLio.Tests;

public class ExtensionsTests
{
    [Fact]
    public void SequenceText()
    {
        int[] values = [1, 2, 3];

        Assert.Equal("1, 2, 3", values.ToString(", "));
        Assert.Equal("1;2;3", values.ToString(';'));
        Assert.Equal("[1][2][3]", values.ToString(v => $"[{v}]"));
        Assert.Equal("1,2,3", values.Print());
        // Format is the name, the element count in brackets, then uppercase two-digit hex bytes in
        // braces.
        Assert.Equal("data[2] {0A, FF}", new byte[] { 0x0A, 0xFF }.PrintHexadecimal<byte>("data"));
        // Each element is formatted with D3 and joined without separator: 1 gives 001 and 22 gives
        // 022.
        Assert.Equal("001022", new[] { 1, 22 }.ToNumericFormatString("D3", CultureInfo.InvariantCulture));
    }

    [Fact]
    public void EmptyJoinOffsetCompareAndHexPadding()
    {
        Assert.Equal("", new int[0].ToString(","));
        Assert.Equal("", new List<int>().Print());

        // The receiver is compared with the other array starting at index 1: {2,3} matches {2,3},
        // while {2,3,4} needs three elements where only two remain.
        Assert.True(new byte[] { 2, 3 }.ContentEquals(new byte[] { 1, 2, 3 }, 1));
        Assert.False(new byte[] { 2, 4 }.ContentEquals(new byte[] { 1, 2, 3 }, 1));
        Assert.False(new byte[] { 2, 3, 4 }.ContentEquals(new byte[] { 1, 2, 3 }, 1));

        Assert.Equal("0AFF", new byte[] { 0x0A, 0xFF }.ToHexadecimalString());
        Assert.Equal("0aff", new byte[] { 0x0A, 0xFF }.ToHexadecimalString(true));
        // An int element is written as eight hex digits, one pair per byte.
        Assert.Equal("00000001", new[] { 1 }.ToHexadecimalString());
        Assert.Equal(new byte[] { 0x0A, 0xFF }, "0AFF".FromHexadecimalString());
    }

    [Fact]
    public void SequenceActions()
    {
        var seen = new List<int>();
        new[] { 1, 2, 3 }.ForEach(seen.Add);
        Assert.Equal([1, 2, 3], seen);

        Assert.Null(new[] { 1, 2 }.TryForEach(_ => { }));

        Action<int> failAbove1 = i => { seen.Add(i); if (i > 1) throw new InvalidOperationException($"{i}"); };
        seen.Clear();
        // Without stopOnError every element runs and the returned exception is the last one
        // thrown, from 3, not the first from 2.
        Assert.Equal("3", new[] { 1, 2, 3 }.TryForEach(failAbove1)!.Message);
        Assert.Equal([1, 2, 3], seen);

        seen.Clear();
        // With stopOnError the first failure, from 2, ends the loop and 3 is never visited.
        Assert.Equal("2", new[] { 1, 2, 3 }.TryForEach(failAbove1, stopOnError: true)!.Message);
        Assert.Equal([1, 2], seen);
    }

    [Fact]
    public void SequenceComparison()
    {
        int[] a = [1, 2, 3];

        Assert.True(a.ContentEquals(new[] { 1, 2, 3 }));
        Assert.False(new[] { 1, 2 }.ContentEquals(a));
        Assert.False(a.ContentEquals(new[] { 1, 2 }));
        // Compares a[1..3) = {2,3} with the other array's [1..3) = {2,3}; the next case compares
        // {1,2} with {1,3}.
        Assert.True(a.ContentEquals(1, 2, new[] { 9, 2, 3 }, 1, 2));
        Assert.False(a.ContentEquals(0, 2, new[] { 1, 3 }, 0, 2));
    }

    [Fact]
    public void HumanByteSizes()
    {
        // Thresholds are in steps of 1000: 1500 is KB and 999 stays B.
        Assert.Equal(HumanByteUnit.KB, 1500.GetHumanByteUnit());
        Assert.Equal(HumanByteUnit.B, 999L.GetHumanByteUnit());
        Assert.Equal(2.5, 2_500_000.ConvertToHumanByteUnit(HumanByteUnit.MB));
        // 1.9999 KB is 1999.9 bytes, and the result 1999 shows truncation, not rounding.
        Assert.Equal(1999L, 1.9999.ConvertFromHumanByteUnit(HumanByteUnit.KB));
        // 1536 bytes is 1.536 KB and prints with two decimals as 1.54, using the current culture's
        // separator.
        Assert.Equal($"{1.54} KB", 1536.ToHumanByteSize());
        Assert.Equal($"{2.5} Megabyte", 2_500_000L.ToHumanByteSize(HumanByteUnit.MB, true));
    }

    [Fact]
    public void MathsAndLoops()
    {
        // 10 + (20 − 10) × 0.25 = 12.5; a factor of 1.5 is held at 1 and gives 20, while
        // InterpolateBetween with true lets 1.5 give 25.
        Assert.Equal(12.5, 10.0.InterpolateTo(20, 0.25));
        Assert.Equal(20.0, 10.0.InterpolateTo(20, 1.5));
        Assert.Equal(25.0, 1.5.InterpolateBetween(10, 20, true));
        Assert.Equal(5, 9.Cap(0, 5));
        Assert.Equal(3, 1.CapMin(3));
        Assert.Equal(2L, 7L.CapMax(2));
        Assert.Equal(1f, 1.2f.CapPercentage());
        Assert.Equal(-1.0, (-3.0).CapNormalize());
        // 10 − 3 = 7.
        Assert.Equal(7, 3.Reverse(10));
        Assert.Equal(0.25, 0.75.ReversePercentage());
        Assert.Equal(0.75f, 0.25f.OneMinus());
        Assert.Equal(0.1, (-10.0).Percentage());
        Assert.Equal(150.0, 5.0.Remap(0, 10, 100, 200));
        // 190 exceeds 180 and wraps by 360 to −170; −190 wraps the other way to 170.
        Assert.Equal(-170f, 190f.Overflow(180));
        Assert.Equal(170f, MathX.Overflow(-190f, 180));

        var seen = new List<int>();
        // Counts from 2 up to, but not including, 5.
        5.AsForTo(2, seen.Add);
        Assert.Equal([2, 3, 4], seen);
        Assert.Equal([0, 2, 4], 3.AsForTo(i => i * 2));
        // Runs from 2 up to 4 exclusive and squares each: 4 and 9; equal bounds produce nothing.
        Assert.Equal([4, 9], 2.AsForFrom(4, i => i * i));
        Assert.Empty(MathExtensions.For(3, 3, i => i));
    }

    [Fact]
    public void RunningMean()
    {
        var average = new MovingAverage();
        foreach (var value in new[] { 2f, 4f, 6f, 8f })
            average.Add(value);

        Assert.Equal(4, average.Samples);
        // Mean of 2, 4, 6, 8 is 20 / 4 = 5.
        Assert.Equal(5f, average.Value);

        average.Initialize(10);
        Assert.Equal((1, 10f), (average.Samples, average.Value));

        average.Clear();
        Assert.Equal((0, 0f), (average.Samples, average.Value));
    }

    /// <summary>
    /// Writes X then Y as one byte each and reads them back in the same order; both methods must
    /// keep that order in step.
    /// </summary>
    class Point : IStreamWriteable, IStreamReadable
    {
        public byte X, Y;
        public void OnWrite(Stream s) { s.WriteByte(X); s.WriteByte(Y); }
        public void OnRead(Stream s) { X = (byte)s.ReadByte(); Y = (byte)s.ReadByte(); }
    }

    [Fact]
    public async Task MemoryBuffers()
    {
        Assert.Equal(16, MemoryExtensions.CreateRandom(16).Length);

        byte[] data = new Point { X = 1, Y = 2 }.ToArray();
        Assert.Equal(new byte[] { 1, 2 }, data);

        var back = new Point();
        data.Stream(s => back.OnRead(s));
        Assert.Equal((1, 2), (back.X, back.Y));

        // The final argument sizes the scratch buffer to 4, and a read into it returns only the 2
        // bytes available.
        data.Stream((s, scratch) => Assert.Equal(2, s.Read(scratch)), 4);
        Assert.False(data.Stream().CanWrite);
        await data.StreamAsync(async s => Assert.Equal(2, await s.ReadAsync(new byte[4])));
    }

    public static int Twice(int x) => x * 2;
    public int Add(int x) => x + marked;
    public void Mark(int value) => marked = value;
    public static async Task Later() => await Task.Yield();
    /// <summary>
    /// Starts at 1, so Add(3) returns 4 until Mark changes it.
    /// </summary>
    private int marked = 1;

    [Fact]
    public void Reflection()
    {
        var twice = GetType().GetMethod(nameof(Twice))!;
        var add = GetType().GetMethod(nameof(Add))!;

        Assert.Equal(6, ((Func<int, int>)twice.CreateDelegate()!)(3));
        Assert.Equal(4, ((Func<int, int>)add.CreateDelegate(this)!)(3));
        // Add is an instance method, so making a delegate without a target throws, while
        // CreateUnsafeDelegate still returns one.
        Assert.Throws<ArgumentNullException>(() => add.CreateDelegate());
        Assert.NotNull(add.CreateUnsafeDelegate());

        GetType().GetMethod(nameof(Mark))!.Invoke(this, 5);
        Assert.Equal(5, marked);

        Assert.True(GetType().GetMethod(nameof(Later))!.IsAsync());
        Assert.False(twice.IsAsync());

        Assert.IsType<ExtensionsTests>(GetType().Assembly.CreateInstance<ExtensionsTests>());
        Assert.Null(GetType().Assembly.CreateInstance(typeof(StringBuilder)));
    }

    [Fact]
    public void SocketsReceive()
    {
        // Port 0 lets the system pick a free port, which LocalEndpoint then reports.
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        using var client = new TcpClient();
        client.Connect((IPEndPoint)listener.LocalEndpoint);
        using var server = listener.AcceptSocket();
        using var stream = client.Client.GetStream();

        stream.Write([7, 1, 2]);
        // Only the first byte, 7, is taken; 1 and 2 stay queued.
        Assert.Equal(7, server.SafeReceive());

        // Two of the four bytes are already queued; the result can only be {1,2,3,4} if the call
        // keeps receiving until the later write of 3 and 4 arrives.
        var rest = Task.Run(() => server.SafeReceive(4));
        Thread.Sleep(50);
        stream.Write([3, 4]);
        Assert.True(rest.Wait(5000));
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, rest.Result);
    }

    [Fact]
    public void StringBuilderCursor()
    {
        var sb = new StringBuilder("key=value;rest");

        Assert.Equal('k', sb.PeakChar());
        // PeakChar leaves the cursor in place; ReadUntil also consumes the '=' itself, since
        // NextChar then yields v.
        Assert.Equal("key", sb.ReadUntil('='));
        Assert.Equal('v', sb.NextChar());
        sb.SkipUntil(';');
        Assert.Equal("rest", sb.ToString());

        // −1 drops the last character of "rest" giving "res", then 1 drops the first giving "es".
        sb.Cut(-1);
        sb.Cut(1);
        Assert.Equal("es", sb.ToString());
    }

    [Fact]
    public void Strings()
    {
        Assert.Equal("abcd", "abcdef".Cut(-2));
        Assert.Equal("def", "abcdef".Cut(3));
        // An odd-length hex string cannot form whole bytes and throws.
        Assert.Throws<ArgumentOutOfRangeException>(() => "ABC".FromHexadecimalString());
    }

    [Fact]
    public void Tasks()
    {
        using var source = new CancellationTokenSource();
        using var target = new CancellationTokenSource();
        // Cancelling the target must cancel the source it is bound to.
        source.BindTo(target);
        target.Cancel();
        Assert.True(source.IsCancellationRequested);

        Assert.Equal(42, Task.FromResult(42).WaitResult());
        // A task that never completes gives the default 0 after the timeout of 10.
        Assert.Equal(0, new TaskCompletionSource<int>().Task.WaitResult(10));

        Func<int> five = () => 5;
        Assert.Equal(5, five.Run().Result);
    }
}
