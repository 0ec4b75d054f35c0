/*
 * Exercises the URI updater against a local file and a loopback HTTP server, the FilePath and
 * IOUtils file helpers, StreamCopier cancellation, and the date and Japanese-era helpers. Each
 * test works in its own GUID-named temp directory from NewDir and deletes it at the end. The HTTP
 * part depends on call order: the first update must get a full 200 reply and the second a 304, and
 * the listener thread serves exactly those two requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TalbeRel;
using TalbeRel.IO;
using TalbeRel.Net;
using Xunit;

namespace JalsaLia.Tests.TalbeRel
{
    public class NetIoDateTests
    {
        static string NewDir()
        {
            var d = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(d);
            return d;
        }

        [Fact]
        public void UpdaterCopiesFileUriAndHonoursNotModified()
        {
            var dir = NewDir();
            var src = Path.Combine(dir, "src.txt");
            File.WriteAllText(src, "data1");
            var target = Path.Combine(dir, "sub", "target.txt");
            var updater = new UriFileResourceUpdater();
            var stats = new List<UriFileResourceUpdateStatus>();
            updater.ProgressChanged += (s, e) => stats.Add(e.Status);
            // The target's sub directory does not exist yet, and the updater creates it while
            // copying from the file: URI.
            updater.DoUpdate(UriConnection.CreateUriConnection(new Uri(src)), target, true);
            Assert.Equal(UriFileResourceUpdateResultStatus.Replace, updater.ResultStatus);
            Assert.Equal("data1", File.ReadAllText(target));
            Assert.Equal(UriFileResourceUpdateStatus.Finished, stats[stats.Count - 1]);
            Assert.Contains(UriFileResourceUpdateStatus.Downloading, stats);

            // loopback HTTP: 200 with a body, then 304 for a conditional request
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var prefix = "http://127.0.0.1:" + port + "/";
            var ims = new List<string>();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var server = new Thread(() =>
                {
                    // The server answers exactly two requests. With no If-Modified-Since header it
                    // sends a full 200 with a Last-Modified header; otherwise it sends an empty
                    // 304.
                    for (int i = 0; i < 2; i++)
                    {
                        var ctx = listener.GetContext();
                        var since = ctx.Request.Headers["If-Modified-Since"];
                        ims.Add(since);
                        if (since != null) { ctx.Response.StatusCode = 304; }
                        else
                        {
                            var body = Encoding.UTF8.GetBytes("http-body");
                            ctx.Response.Headers["Last-Modified"] = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc).ToString("R");
                            ctx.Response.OutputStream.Write(body, 0, body.Length);
                        }
                        ctx.Response.Close();
                    }
                });
                server.Start();
                using (var con = UriConnection.CreateUriConnection(prefix + "res.txt"))
                    updater.DoUpdate(con, target, true);
                Assert.Equal(UriFileResourceUpdateResultStatus.Replace, updater.ResultStatus);
                Assert.Equal("http-body", File.ReadAllText(target));
                // The downloaded file's last write time is set from the Last-Modified header.
                Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), File.GetLastWriteTimeUtc(target));
                using (var con = UriConnection.CreateUriConnection(prefix + "res.txt"))
                    updater.DoUpdate(con, target, false);
                Assert.Equal(UriFileResourceUpdateResultStatus.NotChange, updater.ResultStatus);
                Assert.Equal("http-body", File.ReadAllText(target));
                // Join makes sure both requests were served before the using block disposes the
                // listener.
                Assert.True(server.Join(5000));
            }
            Assert.Null(ims[0]);
            Assert.NotNull(ims[1]);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FilePathIoUtilsAndStreamCopierMoveData()
        {
            var dir = NewDir();
            var fp = new FilePath(dir, "a.txt");
            using (var w = fp.CreateOutputTextWriterSJIS()) w.Write("日本語");
            Assert.True(fp.IsFile);
            // Shift-JIS stores each of the three kanji in two bytes, so the file is 6 bytes long.
            Assert.Equal(6, fp.Length);
            using (var r = fp.GetInputTextReaderSJIS()) Assert.Equal("日本語", r.ReadToEnd());
            var tmp = fp.MakeFamilyTempFilePath();
            Assert.Equal(fp.AbsoluteFile + ".tmp0", tmp.AbsoluteFile);
            fp.LastModified = new DateTime(2001, 2, 3, 4, 5, 6);
            Assert.Equal(new DateTime(2001, 2, 3, 4, 5, 6), fp.LastModified);
            var moved = new FilePath(new FilePath(dir), "b.txt");
            Assert.True(fp.RenameTo(moved));
            Assert.False(fp.IsExists);
            // Once renamed, the old path no longer exists, so a second rename fails and Length
            // reports -1 for the missing file.
            Assert.False(fp.RenameTo(moved));
            Assert.Equal(-1, fp.Length);

            var copy = Path.Combine(dir, "copy");
            // The target lies inside the source. The copy is expected to throw exactly Exception,
            // because Assert.Throws does not accept subclasses.
            Assert.Throws<Exception>(() => IOUtils.CopyDirectory(dir, copy));
            var other = NewDir();
            IOUtils.CopyDirectory(dir, Path.Combine(other, "c"));
            Assert.True(File.Exists(Path.Combine(other, "c", "b.txt")));
            IOUtils.DeleteDirectory(other);
            Assert.False(Directory.Exists(other));
            // The missing n directory is created when the stream opens.
            using (var s = IOUtils.OpenTransactStream(Path.Combine(dir, "n", "t.bin"), IOUtils.TransactStreamMode.OutputOnly))
                s.WriteByte(7);
            Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(Path.Combine(dir, "n", "t.bin")));

            var copier = new StreamCopier { CopyBufferSize = 4 };
            var chunks = new List<long>();
            // With 4-byte chunks over a 10-byte source, progress fires at totals 4 and 8.
            // Cancelling at 8 stops before the last 2 bytes, so the destination length and
            // CopyBytes both end at 8.
            copier.ProgressChanged += (s, e) => { chunks.Add(e.ThisTimeCopyBytes); if (e.TotalCopyBytes >= 8) copier.Cancel(); };
            var dest = new MemoryStream();
            copier.DoCopy(new MemoryStream(new byte[10]), dest);
            Assert.Equal(new long[] { 4, 4 }, chunks);
            Assert.Equal(8, dest.Length);
            Assert.Equal(8, copier.CopyBytes);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FilePathHashesLikeEqualsAndIoUtilsTakeSiblingsAndBareNames()
        {
            var dir = NewDir();
            // The second path differs in case and passes through sub/.. first. The set keeps one
            // element only if FilePath normalises both paths and hashes them consistently with
            // Equals.
            var paths = new HashSet<FilePath> { new FilePath(dir, "a.txt"), new FilePath(Path.Combine(dir, "sub", "..", "A.TXT")) };
            Assert.Single(paths);

            File.WriteAllText(Path.Combine(dir, "f.txt"), "x");
            // The target is a sibling whose path begins with the source path as text, yet it is
            // not treated as lying inside the source.
            IOUtils.CopyDirectory(dir, dir + "-copy");
            Assert.Equal("x", File.ReadAllText(Path.Combine(dir + "-copy", "f.txt")));

            var cwd = Environment.CurrentDirectory;
            // The current directory is process-wide, so it is restored in finally even if a write
            // throws. The bare file names below resolve against it.
            try
            {
                Environment.CurrentDirectory = dir;
                using (var s = IOUtils.GetOutputStream("g.bin")) s.WriteByte(1);
                using (var s = IOUtils.OpenTransactStream("t.bin", IOUtils.TransactStreamMode.Append)) s.WriteByte(2);
            }
            finally { Environment.CurrentDirectory = cwd; }
            Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(Path.Combine(dir, "g.bin")));
            Assert.Equal(new byte[] { 2 }, File.ReadAllBytes(Path.Combine(dir, "t.bin")));
            Directory.Delete(dir + "-copy", true);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void DateHelpersConvertFieldsAndWareki()
        {
            var dt = new DateTime(2019, 5, 1, 13, 4, 5);
            Assert.Equal("20190501130405", DateUtility.ToDateTimeField(dt));
            Assert.Equal(dt, DateUtility.FromDateTimeField("20190501130405"));
            Assert.Equal(DateTime.MinValue, DateUtility.FromDateTimeField("junk"));
            // Weeks start on Sunday. Wednesday 2019-05-01 belongs to the week headed by Sunday
            // 04-28, which still holds Saturday 05-04 but not Sunday 05-05.
            Assert.Equal(new DateTime(2019, 4, 28), DateUtility.GetWeekHead(dt));
            Assert.True(DateUtility.IsSameWeek(dt, new DateTime(2019, 5, 4)));
            Assert.False(DateUtility.IsSameWeek(dt, new DateTime(2019, 5, 5)));
            Assert.Equal(new DateTime(2019, 5, 31), DateUtility.GetMonthTail(dt));

            // Reiwa starts on 2019-05-01 and its first year is written as 1 here, while the day
            // before is still Heisei 31. Time is shown as unpadded hours and minutes, without
            // seconds.
            Assert.Equal("令和1年5月1日", DateTimeUtility.GetWarekiDateString(dt));
            Assert.Equal("平成31年4月30日 13時4分", DateTimeUtility.GetWarekiDateTimeString(new DateTime(2019, 4, 30, 13, 4, 0)));
            Assert.Equal(string.Empty, DateTimeUtility.GetWarekiDateString(null));
            Assert.Equal("2019-05-01T13:04:05", DateTimeUtility.ToIso8601(dt));
            Assert.Equal(dt, DateTimeUtility.FromIso8601Short("20190501T130405"));
            Assert.Equal(DateTime.MinValue, DateTimeUtility.FromIso8601("bad"));
            // Times 300 ms apart within the same second count as equal.
            Assert.True(DateTimeUtility.IsEqual(dt, dt.AddMilliseconds(300)));
        }
    }
}
