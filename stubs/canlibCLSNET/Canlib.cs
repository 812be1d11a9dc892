// Stand-in for Kvaser's CANlib .NET wrapper (canlibCLSNET), which no package registry serves.
// It is an in-process virtual CAN bus with the members the Kvaser driver calls: a few virtual
// channels on one bus, handles, bus on/off, frames with flags and timestamps, local tx echo,
// acknowledgement by another channel and error statuses. The real wrapper replaces this assembly
// on a PC with Kvaser drivers. CANLIB_VIRTUAL_CHANNELS sets the channel count (default 2).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace canlibCLSNET
{
    public static class Canlib
    {
        public enum canStatus
        {
            canOK = 0,
            canERR_PARAM = -1,
            canERR_NOMSG = -2,
            canERR_NOTFOUND = -3,
            canERR_NOCHANNELS = -5,
            canERR_TIMEOUT = -7,
            canERR_NOTINITIALIZED = -8,
            canERR_INVHANDLE = -10,
            canERR_BUSOFF = -11,
            canERR_NOT_SUPPORTED = -12,
        }

        // Predefined nominal bit rates (negative, so they never clash with a plain bit/s value)
        public const int canBITRATE_1M = -1;
        public const int canBITRATE_500K = -2;
        public const int canBITRATE_250K = -3;
        public const int canBITRATE_125K = -4;
        public const int canBITRATE_100K = -5;
        public const int canBITRATE_62K = -6;
        public const int canBITRATE_50K = -7;
        public const int canBITRATE_83K = -8;
        public const int canBITRATE_10K = -9;

        // Predefined data-phase bit rates
        public const int canFD_BITRATE_500K_80P = -1000;
        public const int canFD_BITRATE_1M_80P = -1001;
        public const int canFD_BITRATE_2M_80P = -1002;
        public const int canFD_BITRATE_4M_80P = -1003;
        public const int canFD_BITRATE_8M_60P = -1004;

        public const int canOPEN_ACCEPT_VIRTUAL = 0x0020;
        public const int canOPEN_CAN_FD = 0x0400;
        public const int canOPEN_CAN_FD_NONISO = 0x0800;

        public const int canDRIVER_NORMAL = 4;
        public const int canDRIVER_SILENT = 1;

        public const int canCHANNELDATA_CARD_SERIAL_NO = 7;
        public const int canCHANNELDATA_CHANNEL_NAME = 13;

        private const int IoctlSetTimerScale = 6;
        private const int IoctlSetLocalTxEcho = 32;
        private const int IoctlSetThrottleScaled = 41;
        private const int FlagFdf = 0x10000;

        private class Frame
        {
            public int Id, Flags;
            public byte[] Data;
            public long Micros;
        }

        private class Channel
        {
            public int BitRate;
            public bool Silent;
        }

        private class Handle
        {
            public Channel Channel;
            public bool Fd, NonIso, BusOn, TxEcho = true;
            public long TimerScale = 1000;
            public readonly Queue<Frame> Received = new Queue<Frame>();
            public readonly List<Frame> Pending = new List<Frame>();
        }

        private static readonly object Bus = new object();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static readonly Dictionary<int, Handle> Handles = new Dictionary<int, Handle>();
        private static Channel[] channels;
        private static int nextHandle;

        private static readonly Dictionary<canStatus, string> ErrorTexts = new Dictionary<canStatus, string>
        {
            { canStatus.canOK, "No error" },
            { canStatus.canERR_PARAM, "Error in parameter" },
            { canStatus.canERR_NOMSG, "No messages available" },
            { canStatus.canERR_NOTFOUND, "Specified device or channel not found" },
            { canStatus.canERR_NOCHANNELS, "No channels available" },
            { canStatus.canERR_TIMEOUT, "Timeout occurred" },
            { canStatus.canERR_NOTINITIALIZED, "Library not initialized" },
            { canStatus.canERR_INVHANDLE, "Handle is invalid" },
            { canStatus.canERR_BUSOFF, "Channel is not on bus" },
            { canStatus.canERR_NOT_SUPPORTED, "Operation not supported by this channel" },
        };

        public static void canInitializeLibrary()
        {
            lock (Bus)
            {
                if (channels != null)
                    return;
                int count;
                if (!int.TryParse(Environment.GetEnvironmentVariable("CANLIB_VIRTUAL_CHANNELS"), out count) || count < 0)
                    count = 2;
                channels = new Channel[count];
                for (int i = 0; i < count; i++)
                    channels[i] = new Channel();
            }
        }

        /// <summary>
        /// Closes every handle and forgets the channels until the next canInitializeLibrary.
        /// </summary>
        public static canStatus canUnloadLibrary()
        {
            lock (Bus)
            {
                Handles.Clear();
                channels = null;
                Monitor.PulseAll(Bus);
                return canStatus.canOK;
            }
        }

        public static canStatus canGetNumberOfChannels(out int channelCount)
        {
            lock (Bus)
            {
                channelCount = channels?.Length ?? 0;
                return channels == null ? canStatus.canERR_NOTINITIALIZED : canStatus.canOK;
            }
        }

        public static canStatus canGetChannelData(int channel, int item, out object buffer)
        {
            buffer = null;
            lock (Bus)
            {
                if (channels == null)
                    return canStatus.canERR_NOTINITIALIZED;
                if (channel < 0 || channel >= channels.Length)
                    return canStatus.canERR_NOTFOUND;
                // Only the channel name and the card serial number are answered here. Any other
                // item gives canERR_PARAM in this stub, while the real library answers many more
                // items.
                switch (item)
                {
                    case canCHANNELDATA_CHANNEL_NAME:
                        buffer = $"Kvaser Virtual CAN Driver (channel {channel})";
                        return canStatus.canOK;
                    case canCHANNELDATA_CARD_SERIAL_NO:
                        buffer = (long)(10000 + channel);
                        return canStatus.canOK;
                    default:
                        return canStatus.canERR_PARAM;
                }
            }
        }

        /// <summary>
        /// Returns a new handle (0 or more), or a negative canStatus.
        /// </summary>
        public static int canOpenChannel(int channel, int flags)
        {
            lock (Bus)
            {
                if (channels == null)
                    return (int)canStatus.canERR_NOTINITIALIZED;
                if (channel < 0 || channel >= channels.Length)
                    return (int)canStatus.canERR_NOTFOUND;
                int handle = nextHandle++;
                Handles[handle] = new Handle
                {
                    Channel = channels[channel],
                    Fd = (flags & (canOPEN_CAN_FD | canOPEN_CAN_FD_NONISO)) != 0,
                    NonIso = (flags & canOPEN_CAN_FD_NONISO) != 0,
                };
                return handle;
            }
        }

        public static canStatus canClose(int handle)
        {
            lock (Bus)
            {
                if (!Handles.TryGetValue(handle, out var h))
                    return canStatus.canERR_INVHANDLE;
                Handles.Remove(handle);
                bool channelInUse = false;
                foreach (var other in Handles.Values)
                    channelInUse |= other.Channel == h.Channel;
                if (!channelInUse)
                    h.Channel.Silent = false;
                Monitor.PulseAll(Bus);
                return canStatus.canOK;
            }
        }

        public static canStatus canSetBusOutputControl(int handle, int drivertype)
        {
            lock (Bus)
            {
                if (!Handles.TryGetValue(handle, out var h))
                    return canStatus.canERR_INVHANDLE;
                if (drivertype != canDRIVER_SILENT && drivertype != canDRIVER_NORMAL)
                    return canStatus.canERR_PARAM;
                h.Channel.Silent = drivertype == canDRIVER_SILENT;
                return canStatus.canOK;
            }
        }

        /// <summary>
        /// tseg1, tseg2, sjw, noSamp and syncmode are ignored in this stub, even for a plain bit/s
        /// value, and only the bit rate is stored. The real library uses these segment values
        /// whenever freq is not one of the predefined constants.
        /// </summary>
        public static canStatus canSetBusParams(int handle, int freq, int tseg1, int tseg2, int sjw, int noSamp, int syncmode)
        {
            lock (Bus)
            {
                if (!Handles.TryGetValue(handle, out var h))
                    return canStatus.canERR_INVHANDLE;
                int bitRate = NominalBitRate(freq);
                if (bitRate <= 0)
                    return canStatus.canERR_PARAM;
                h.Channel.BitRate = bitRate;
                return canStatus.canOK;
            }
        }

        /// <summary>
        /// Only the data-phase rate is checked here, and it is not stored, so it never affects
        /// delivery. The tseg and sjw arguments are ignored, whereas the real library uses them for
        /// a non-predefined rate.
        /// </summary>
        public static canStatus canSetBusParamsFd(int handle, int freq_brs, int tseg1_brs, int tseg2_brs, int sjw_brs)
        {
            lock (Bus)
            {
                if (!Handles.TryGetValue(handle, out var h))
                    return canStatus.canERR_INVHANDLE;
                if (!h.Fd)
                    return canStatus.canERR_NOT_SUPPORTED;
                return DataBitRate(freq_brs) > 0 ? canStatus.canOK : canStatus.canERR_PARAM;
            }
        }

        public static canStatus canIoCtl(int handle, int func, int val)
        {
            lock (Bus)
            {
                if (!Handles.TryGetValue(handle, out var h))
                    return canStatus.canERR_INVHANDLE;
                switch (func)
                {
                    case IoctlSetTimerScale:
                        if (val <= 0)
                            return canStatus.canERR_PARAM;
                        h.TimerScale = val;
                        return canStatus.canOK;
                    case IoctlSetLocalTxEcho:
                        h.TxEcho = val != 0;
                        return canStatus.canOK;
                    // Accepted and without effect in this stub. Every other function code apart
                    // from the timer scale and local tx echo gives canERR_PARAM, while the real
                    // library supports many more ioctl codes.
                    case IoctlSetThrottleScaled:
                        return canStatus.canOK;
                    default:
                        return canStatus.canERR_PARAM;
                }
            }
        }

        public static canStatus canBusOn(int handle)
        {
            lock (Bus)
            {
                if (!Handles.TryGetValue(handle, out var h))
                    return canStatus.canERR_INVHANDLE;
                if (h.Channel.BitRate == 0)
                    return canStatus.canERR_PARAM;
                h.BusOn = true;
                // A new listener on the bus acknowledges what other channels still retransmit.
                foreach (var sender in Handles.Values)
                    while (sender.Pending.Count > 0 && Deliver(sender, sender.Pending[0]))
                        sender.Pending.RemoveAt(0);
                Monitor.PulseAll(Bus);
                return canStatus.canOK;
            }
        }

        public static canStatus canBusOff(int handle)
        {
            lock (Bus)
            {
                if (!Handles.TryGetValue(handle, out var h))
                    return canStatus.canERR_INVHANDLE;
                h.BusOn = false;
                h.Pending.Clear();
                h.Received.Clear();
                Monitor.PulseAll(Bus);
                return canStatus.canOK;
            }
        }

        public static canStatus canWrite(int handle, int id, byte[] msg, int dlc, int flag)
        {
            lock (Bus)
            {
                if (!Handles.TryGetValue(handle, out var h))
                    return canStatus.canERR_INVHANDLE;
                if (!h.BusOn)
                    return canStatus.canERR_BUSOFF;
                bool fd = (flag & FlagFdf) != 0;
                if (fd && !h.Fd)
                    return canStatus.canERR_NOT_SUPPORTED;
                if (dlc < 0 || dlc > (fd ? 64 : 8) || dlc > (msg?.Length ?? 0))
                    return canStatus.canERR_PARAM;
                if (h.Channel.Silent)
                    return canStatus.canERR_NOT_SUPPORTED;
                byte[] data = new byte[dlc];
                Array.Copy(msg, data, dlc);
                var frame = new Frame { Id = id, Flags = flag, Data = data };
                if (h.Pending.Count > 0 || !Deliver(h, frame))
                    h.Pending.Add(frame);
                return canStatus.canOK;
            }
        }

        /// <summary>
        /// Waits until every frame written on the handle has been acknowledged by another channel.
        /// </summary>
        public static canStatus canWriteSync(int handle, long timeout)
        {
            var deadline = Clock.ElapsedMilliseconds + timeout;
            lock (Bus)
            {
                while (true)
                {
                    if (!Handles.TryGetValue(handle, out var h))
                        return canStatus.canERR_INVHANDLE;
                    if (h.Pending.Count == 0)
                        return canStatus.canOK;
                    long left = deadline - Clock.ElapsedMilliseconds;
                    if (left <= 0)
                        return canStatus.canERR_TIMEOUT;
                    Monitor.Wait(Bus, (int)Math.Min(left, int.MaxValue));
                }
            }
        }

        public static canStatus canReadWait(int handle, out int id, byte[] msg, out int dlc, out int flag, out long time, long timeout)
        {
            id = dlc = flag = 0;
            time = 0;
            var deadline = Clock.ElapsedMilliseconds + timeout;
            lock (Bus)
            {
                while (true)
                {
                    if (!Handles.TryGetValue(handle, out var h))
                        return canStatus.canERR_INVHANDLE;
                    if (h.Received.Count > 0)
                    {
                        var frame = h.Received.Dequeue();
                        id = frame.Id;
                        flag = frame.Flags;
                        dlc = frame.Data.Length;
                        Array.Copy(frame.Data, msg, Math.Min(dlc, msg.Length));
                        time = frame.Micros / h.TimerScale;
                        return canStatus.canOK;
                    }
                    long left = deadline - Clock.ElapsedMilliseconds;
                    if (left <= 0)
                        return canStatus.canERR_NOMSG;
                    Monitor.Wait(Bus, (int)Math.Min(left, int.MaxValue));
                }
            }
        }

        public static canStatus canGetErrorText(canStatus err, out string msg)
        {
            if (ErrorTexts.TryGetValue(err, out msg))
                return canStatus.canOK;
            msg = $"Unknown error ({(int)err})";
            return canStatus.canERR_PARAM;
        }

        /// <summary>
        /// Hands the frame to every listening handle of the other channels at the same bit rate
        /// and, with local tx echo on, of its own channel. True when another channel took it.
        /// </summary>
        private static bool Deliver(Handle sender, Frame frame)
        {
            bool fd = (frame.Flags & FlagFdf) != 0;
            var receivers = new List<Handle>();
            bool acknowledged = false;
            foreach (var h in Handles.Values)
            {
                if (h == sender || !h.BusOn || (fd && (!h.Fd || h.NonIso != sender.NonIso)))
                    continue;
                if (h.Channel != sender.Channel)
                {
                    if (h.Channel.BitRate != sender.Channel.BitRate)
                        continue;
                    acknowledged |= !h.Channel.Silent;
                    receivers.Add(h);
                }
                else if (h.TxEcho)
                {
                    receivers.Add(h);
                }
            }
            if (!acknowledged)
                return false;
            frame.Micros = Clock.ElapsedTicks * 1000000 / Stopwatch.Frequency;
            foreach (var h in receivers)
                h.Received.Enqueue(frame);
            Monitor.PulseAll(Bus);
            return true;
        }

        private static int NominalBitRate(int freq)
        {
            switch (freq)
            {
                case canBITRATE_1M: return 1000000;
                case canBITRATE_500K: return 500000;
                case canBITRATE_250K: return 250000;
                case canBITRATE_125K: return 125000;
                case canBITRATE_100K: return 100000;
                case canBITRATE_83K: return 83333;
                case canBITRATE_62K: return 62500;
                case canBITRATE_50K: return 50000;
                case canBITRATE_10K: return 10000;
                default: return freq >= 1000 && freq <= 1000000 ? freq : 0;
            }
        }

        private static int DataBitRate(int freq)
        {
            switch (freq)
            {
                case canFD_BITRATE_500K_80P: return 500000;
                case canFD_BITRATE_1M_80P: return 1000000;
                case canFD_BITRATE_2M_80P: return 2000000;
                case canFD_BITRATE_4M_80P: return 4000000;
                case canFD_BITRATE_8M_60P: return 8000000;
                default: return freq > 0 ? freq : 0;
            }
        }
    }
}
