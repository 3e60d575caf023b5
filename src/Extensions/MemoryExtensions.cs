/*
 * Creates random byte arrays, serializes a writer into bytes, and wraps copied byte buffers in
 * read-only MemoryStreams. The callback overloads dispose the stream once the callback returns, or
 * once its task completes for the async ones.
 */
namespace garsaLio.Extensions;

public static class MemoryExtensions
{
    /// <summary>
    /// Uses a new System.Random per call; a size of zero gives an empty array.
    /// </summary>
    public static byte[] CreateRandom(int size)
    {
        Random random = new();
        byte[] bytes = new byte[size];
        random.NextBytes(bytes);

        return bytes;
    }

    /// <summary>
    /// The object writes itself through OnWrite into a fresh stream, whose contents are then copied
    /// out.
    /// </summary>
    public static byte[] ToArray(this IStreamWriteable obj)
    { 
        using MemoryStream stream = new();

        obj.OnWrite(stream);

        return stream.ToArray();
    }



    /// <summary>
    /// The returned stream is not disposed here, so the caller owns it.
    /// </summary>
    public static MemoryStream Stream(this ReadOnlySpan<byte> buffer) => new(buffer.ToArray(), false);
    public static MemoryStream Stream(this IEnumerable<byte> buffer) => new(buffer.ToArray(), false);

    public static void Stream(this ReadOnlySpan<byte> buffer, Action<MemoryStream>? reader)
    {
        using MemoryStream stream = new(buffer.ToArray(), false);

        reader?.Invoke(stream);
    }

    /// <summary>
    /// The scratch buffer, 255 bytes by default, is allocated even when reader is null.
    /// </summary>
    public static void Stream(this ReadOnlySpan<byte> buffer, Action<MemoryStream, byte[]>? reader, int readBufferSize = 0xff)
    {
        var b = new byte[readBufferSize];
        using MemoryStream stream = new(buffer.ToArray(), false);

        reader?.Invoke(stream, b);
    }




    public static void Stream(this IEnumerable<byte> buffer, Action<MemoryStream>? reader)
    {
        using MemoryStream stream = new(buffer.ToArray(), false);

        reader?.Invoke(stream);
    }

    public static void Stream(this IEnumerable<byte> buffer, Action<MemoryStream, byte[]>? reader, int readBufferSize = 0xff)
    {
        var b = new byte[readBufferSize];
        using MemoryStream stream = new(buffer.ToArray(), false);

        reader?.Invoke(stream, b);
    }




    /// <summary>
    /// A null callback awaits a completed task, so the stream is only created and disposed.
    /// </summary>
    public static async Task StreamAsync(this Memory<byte> buffer, Func<MemoryStream, Task>? readerTask)
    {
        using MemoryStream ms = new(buffer.ToArray(), false);

        await (readerTask?.Invoke(ms) ?? Task.CompletedTask);
    }

    public static async Task StreamAsync(this IEnumerable<byte> buffer, Func<MemoryStream, Task>? readerTask)
    {
        using MemoryStream ms = new(buffer.ToArray(), false);

        await (readerTask?.Invoke(ms) ?? Task.CompletedTask);
    }
}
