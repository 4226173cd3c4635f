using PetDesktopApp.Helper;
using Xunit;

namespace Program.Tests;

public class VoiceUploadTests
{
    [Fact]
    public void The_upload_stream_reads_on_past_an_empty_recorded_block()
    {
        var stream = new ConcurrentReadWriteStream();
        stream.Write([1, 2], 0, 2);
        // A zero-length write must not end the stream; only CompleteWrite does, so all three bytes
        // arrive.
        stream.Write([], 0, 0);
        stream.Write([3], 0, 1);
        stream.CompleteWrite();

        var read = new MemoryStream();
        stream.CopyTo(read);

        Assert.Equal(new byte[] { 1, 2, 3 }, read.ToArray());
    }
}
