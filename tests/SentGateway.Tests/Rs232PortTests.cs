/*
 * Drives the RS232 port over a pair of pseudo terminals linked by socat, with the test reading and
 * writing the box side directly. The test checks the frame format of commands and the reassembly
 * of replies split across writes. It also checks that stray bytes and frames with bad checksums
 * are skipped, that replies arrive despite a throwing subscriber, and that an unanswered command
 * times out.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using SentApi;
using Xunit;

namespace SentGateway.Tests
{
    /// <summary>
    /// RS232 over a real serial line: socat joins two pseudo terminals, the port under test opens
    /// one and the test plays the box on the other.
    /// </summary>
    public class Rs232PortTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("sent-pty").FullName;
        private readonly Process socat;
        private readonly SerialPort box;

        public Rs232PortTests()
        {
            // With -d -d, socat writes its notices to stderr, which is redirected so the
            // constructor can wait for the ready line.
            socat = Process.Start(new ProcessStartInfo("socat",
                $"-d -d pty,raw,echo=0,link={dir}/host pty,raw,echo=0,link={dir}/box") { RedirectStandardError = true });
            // Both ends are set up (raw, no echo) once socat says it starts transferring.
            var ready = socat.StandardError.ReadLineAsync();
            // Waiting stops after 5 s without a line or when stderr ends, so a missing ready line
            // delays the test rather than hanging it.
            while (ready.Wait(5000) && ready.Result != null && !ready.Result.Contains("starting data transfer loop"))
                ready = socat.StandardError.ReadLineAsync();
            box = new SerialPort($"{dir}/box", 115200) { ReadTimeout = 2000 };
            box.Open();
        }

        public void Dispose()
        {
            box.Close();
            socat.Kill();
            socat.WaitForExit();
            Directory.Delete(dir, true);
        }

        private byte[] Read(int count)
        {
            var bytes = new byte[count];
            for (int read = 0; read < count;)
                read += box.Read(bytes, read, count - read);
            return bytes;
        }

        private void Write(params byte[] bytes) => box.Write(bytes, 0, bytes.Length);

        [Fact]
        public void CommandsAndSplitRepliesTravelAsFrames()
        {
            var connector = new Connector { SelectedConnection = new RS232($"{dir}/host"), BaudRate = BaudRate.RS232_115200 };
            Assert.True(connector.IsRs);
            connector.Connect();
            Assert.True(connector.IsConnected);
            var port = (RS232)connector.SelectedConnection;
            var replies = new BlockingCollection<DataEventArgs>();
            var timeouts = new BlockingCollection<int>();
            port.DataReceived += (s, e) => replies.Add(e);
            port.ResponseTimeout += (s, id) => timeouts.Add(id);

            port.ReadSN();
            // A frame is 0x02, length, id, data, checksum, 0x03. The length counts the id and data
            // bytes, and the checksum is the low byte of their sum plus the length (0x01 + 0x5A =
            // 0x5B).
            Assert.Equal(new byte[] { 0x02, 0x01, 0x5A, 0x5B, 0x03 }, Read(5));
            // The serial-number reply (length 5, id 0x5A, four data bytes) is sent in two parts
            // 100 ms apart and must be reassembled into one frame.
            Write(0x02, 0x05, 0x5A, 0x78);
            Thread.Sleep(100);
            Write(0x56, 0x34, 0x12, 0x5A + 0x05 + 0x78 + 0x56 + 0x34 + 0x12 - 0x100, 0x03);
            Assert.True(replies.TryTake(out var reply, 2000));
            Assert.Equal(0x5A, reply.ID);
            Assert.Equal("12345678", ParseUtils.ParseSerialNumber(reply.Data));

            port.Send(0x15, new byte[0]);
            Assert.Equal(new byte[] { 0x02, 0x01, 0x15, 0x16, 0x03 }, Read(5));
            // The stray 0xFF before the start byte is skipped, and the 0x15 reply carries data 1,
            // which ParseUtils.Success accepts.
            Write(0xFF, 0x02, 0x02, 0x15, 0x01, 0x18, 0x03);
            Assert.True(replies.TryTake(out reply, 2000));
            Assert.Equal(0x15, reply.ID);
            Assert.True(ParseUtils.Success(reply.Data));
            // An answered command raises no ResponseTimeout.
            Assert.False(timeouts.TryTake(out _, 700));
            port.DataReceived += (s, e) => { if (e.ID == 0x16) throw new InvalidOperationException(); };
            // The 0x17 frame has checksum 0x00 instead of 0x1A and is dropped. The 0x16 frame
            // still reaches the first subscriber although the second throws on it, and the 0x15
            // frame after it arrives too.
            Write(0x02, 0x02, 0x17, 0x01, 0x00, 0x03, 0x02, 0x02, 0x16, 0x01, 0x19, 0x03, 0x02, 0x02, 0x15, 0x01, 0x18, 0x03);
            Assert.True(replies.TryTake(out reply, 2000));
            Assert.Equal(0x16, reply.ID);
            Assert.True(replies.TryTake(out reply, 2000));
            Assert.Equal(0x15, reply.ID);

            // SetBaudRate sends id 0x41 with data 0x04; the box never answers, so ResponseTimeout
            // fires with that id.
            port.SetBaudRate(BaudRate.RS232_921600);
            Assert.Equal(new byte[] { 0x02, 0x02, 0x41, 0x04, 0x47, 0x03 }, Read(6));
            Assert.True(timeouts.TryTake(out var id, 2000));
            Assert.Equal(0x41, id);

            connector.Disconnect();
            Assert.False(connector.IsConnected);
        }
    }
}
