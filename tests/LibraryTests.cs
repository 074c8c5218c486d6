using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using PellaVia.Plugin.IO;
using PellaVia.Portable.EmbeddedResources;
using Xunit;

namespace GarbeVik.Tests
{
    [DataContract(Namespace = "")]
    public class Broker
    {
        [DataMember] public string Address;
        [DataMember] public int Port;
    }

    /// <summary>
    /// PellaVia.Plugin.IO and PellaVia.Portable.EmbeddedResources as README.md shows them. The MQTT
    /// publish extension is covered by MqttTests.PublishAsync_EndsOnlyWhenTheBrokerAcknowledges.
    /// </summary>
    public class LibraryTests
    {
        [Fact]
        public async Task CrossIO_ReadsWritesMovesAndDeletesFiles()
        {
            using var env = new TestEnv();
            await CrossIO.File.WriteAllTextAsync("notes.txt", "abcd");
            Assert.Equal("abcd", File.ReadAllText(Path.Combine(env.Storage, "notes.txt")));
            using (var stream = await CrossIO.File.OpenWriteAsync("notes.txt"))
                stream.Write(new byte[] { (byte)'x', (byte)'y' });
            Assert.Equal("xycd", await CrossIO.File.ReadAllTextAsync("notes.txt"));
            await CrossIO.File.WriteAllTextAsync("notes.txt", "z");
            Assert.Equal("z", await CrossIO.File.ReadAllTextAsync("notes.txt"));

            var rooted = Path.Combine(env.Home, "data.bin");
            await CrossIO.File.WriteAllBytesAsync(rooted, new byte[] { 1, 2, 3 });
            Assert.Equal(new byte[] { 1, 2, 3 }, await CrossIO.File.ReadAllBytesAsync(rooted));
            await CrossIO.File.MoveAsync(rooted, "moved.bin");
            Assert.False(await CrossIO.File.ExistsAsync(rooted));
            Assert.True(File.Exists(Path.Combine(env.Storage, "moved.bin")));
            await Assert.ThrowsAsync<IOException>(() => CrossIO.File.MoveAsync("moved.bin", "notes.txt"));
            await CrossIO.File.DeleteAsync("moved.bin");
            Assert.False(await CrossIO.File.ExistsAsync("moved.bin"));
            await Assert.ThrowsAsync<FileNotFoundException>(() => CrossIO.File.ReadAllTextAsync("moved.bin"));
        }

        [Fact]
        public async Task CrossIO_CreatesListsMovesAndDeletesDirectories()
        {
            using var env = new TestEnv();
            await CrossIO.Directory.CreateDirectoryAsync("a/b");
            await CrossIO.File.WriteAllTextAsync("a/top.txt", "1");
            await CrossIO.File.WriteAllTextAsync("a/b/deep.txt", "2");
            Assert.Equal(new[] { "top.txt" }, (await CrossIO.Directory.GetFilesAsync("a")).Select(Path.GetFileName));
            Assert.Equal(new[] { "deep.txt", "top.txt" }, (await CrossIO.Directory.GetFilesAsync("a", true)).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(new[] { Path.Combine(env.Storage, "a", "b") }, await CrossIO.Directory.GetDirectoriesAsync("a"));
            Assert.Equal(2, (await CrossIO.Directory.GetFileSystemEntriesAsync("a")).Length);

            await CrossIO.Directory.MoveAsync("a", "c");
            Assert.False(await CrossIO.Directory.ExistsAsync("a"));
            Assert.True(await CrossIO.File.ExistsAsync("c/b/deep.txt"));
            await Assert.ThrowsAsync<IOException>(() => CrossIO.Directory.DeleteAsync("c", false));
            await CrossIO.Directory.DeleteAsync("c");
            Assert.False(await CrossIO.Directory.ExistsAsync("c"));
        }

        [Fact]
        public void EmbeddedResources_AreFoundByTheirNameSuffix()
        {
            var assembly = typeof(LibraryTests).Assembly;
            Assert.Equal("phone", EmbeddedResourceHelper.GetString(assembly, "phone.txt"));
            Assert.Equal(new byte[] { (byte)'o', (byte)'n', (byte)'e' }, EmbeddedResourceHelper.GetBytes(assembly, "Data.one.TXT"));
            Assert.Equal(5, EmbeddedResourceHelper.GetStream(assembly, "phone.txt").Length);
            Assert.Equal("Resource ending with none.txt not found.", Assert.Throws<Exception>(() => EmbeddedResourceHelper.GetStream(assembly, "none.txt")).Message);
            Assert.StartsWith("Multiple resources ending with one.txt found:", Assert.Throws<Exception>(() => EmbeddedResourceHelper.GetString(assembly, "one.txt")).Message);

            var broker = EmbeddedResourceXmlHelper.GetObjectFromXml<Broker>("broker.xml");
            Assert.Equal(("localhost", 1883), (broker.Address, broker.Port));
            var fallback = new Broker();
            Assert.Same(fallback, EmbeddedResourceXmlHelper.GetObjectFromXml(assembly, "bad.xml", fallback));
        }
    }
}
