// Stand-in for MSCL (LORD MicroStrain), which no registry serves: the values that a wireless node sends.
// Each gives back what was declared for it; a Value's kind follows from the type of what it holds.
using System;
using System.Collections.Generic;

namespace mscl
{
    /// <summary>
    /// A value of any kind of ValueType.
    /// </summary>
    public class Value
    {
        private static readonly Dictionary<Type, ValueType> kinds = new Dictionary<Type, ValueType>
        {
            { typeof(bool), ValueType._WT_BOOL },
            { typeof(Bytes), ValueType._WT_BYTES },
            { typeof(ChannelMask), ValueType._WT_CHANNEL_MASK },
            { typeof(double), ValueType._WT_DOUBLE },
            { typeof(float), ValueType._WT_FLOAT },
            { typeof(sbyte), ValueType._WT_INT8 },
            { typeof(short), ValueType._WT_INT16 },
            { typeof(int), ValueType._WT_INT32 },
            { typeof(Matrix), ValueType._WT_MATRIX },
            { typeof(RfSweep), ValueType._WT_RF_SWEEP },
            { typeof(string), ValueType._WT_STRING },
            { typeof(StructuralHealth), ValueType._WT_STRUCTURAL_HEALTH },
            { typeof(Timestamp), ValueType._WT_TIMESTAMP },
            { typeof(byte), ValueType._WT_UINT8 },
            { typeof(ushort), ValueType._WT_UINT16 },
            { typeof(uint), ValueType._WT_UINT32 },
            { typeof(Vector), ValueType._WT_VECTOR },
        };

        private readonly object value;

        public Value(object value)
        {
            this.value = value;
        }

        internal static ValueType KindOf(Type type)
        {
            return kinds[type];
        }

        public ValueType storedAs()
        {
            return KindOf(this.value.GetType());
        }

        /// <summary>
        /// Each as_ method unboxes the declared object, so it throws InvalidCastException unless
        /// the value was declared with exactly that type (a double held here fails as_float).
        /// MSCL's Value instead converts between value types where it can and throws its own
        /// Error_BadDataType otherwise.
        /// </summary>
        public bool as_bool() { return (bool)this.value; }

        public Bytes as_Bytes() { return (Bytes)this.value; }

        public ChannelMask as_ChannelMask() { return (ChannelMask)this.value; }

        public double as_double() { return (double)this.value; }

        public float as_float() { return (float)this.value; }

        public sbyte as_int8() { return (sbyte)this.value; }

        public short as_int16() { return (short)this.value; }

        public int as_int32() { return (int)this.value; }

        public Matrix as_Matrix() { return (Matrix)this.value; }

        public RfSweep as_RfSweep() { return (RfSweep)this.value; }

        public string as_string() { return (string)this.value; }

        public StructuralHealth as_StructuralHealth() { return (StructuralHealth)this.value; }

        public Timestamp as_Timestamp() { return (Timestamp)this.value; }

        public byte as_uint8() { return (byte)this.value; }

        public ushort as_uint16() { return (ushort)this.value; }

        public uint as_uint32() { return (uint)this.value; }

        public Vector as_Vector() { return (Vector)this.value; }

        /// <summary>
        /// Dispose, here and on the other types of this stub, does nothing. MSCL's .NET classes
        /// release the native object that they wrap.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A value sent by a wireless node on one of its channels.
    /// </summary>
    public class WirelessDataPoint : Value
    {
        private readonly WirelessChannel.ChannelId id;
        private readonly byte number;

        public WirelessDataPoint(WirelessChannel.ChannelId channelId, byte channelNumber, object value)
            : base(value)
        {
            this.id = channelId;
            this.number = channelNumber;
        }

        public WirelessChannel.ChannelId channelId() { return this.id; }

        public byte channelNumber() { return this.number; }
    }

    /// <summary>
    /// The data points of one sweep.
    /// </summary>
    public class ChannelData : List<WirelessDataPoint>
    {
    }

    /// <summary>
    /// One sweep of a wireless node: its address, the time and the data points.
    /// </summary>
    public class DataSweep
    {
        private readonly uint address;
        private readonly Timestamp time;
        private readonly ChannelData points;

        public DataSweep(uint nodeAddress, Timestamp timestamp, ChannelData data)
        {
            this.address = nodeAddress;
            this.time = timestamp;
            this.points = data;
        }

        public uint nodeAddress() { return this.address; }

        public Timestamp timestamp() { return this.time; }

        public ChannelData data() { return this.points; }
    }

    public class DataSweeps : List<DataSweep>
    {
        public void Dispose()
        {
        }
    }

    public class Bytes : List<byte>
    {
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A set of channels: bit n-1 of the mask enables channel n.
    /// </summary>
    public class ChannelMask
    {
        public const byte MAX_CHANNELS = 16;

        private readonly uint mask;

        public ChannelMask(uint mask)
        {
            this.mask = mask;
        }

        public bool enabled(byte channel)
        {
            return (this.mask & (1u << (channel - 1))) != 0;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A time, shown to 100 ns.
    /// </summary>
    public class Timestamp
    {
        private readonly DateTime time;

        public Timestamp(DateTime time)
        {
            this.time = time;
        }

        public override string ToString()
        {
            return this.time.ToString("yyyy-MM-dd HH:mm:ss.fffffff");
        }
    }

    /// <summary>
    /// A firmware version.
    /// </summary>
    public class Version
    {
        private readonly int major;
        private readonly int minor;
        private readonly int patch;

        public Version(int major, int minor, int patch)
        {
            this.major = major;
            this.minor = minor;
            this.patch = patch;
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}", this.major, this.minor, this.patch);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A matrix of values of one kind, declared as a two-dimensional array.
    /// </summary>
    public class Matrix
    {
        private readonly Array values;

        public Matrix(Array values)
        {
            this.values = values;
        }

        public ValueType valuesType() { return Value.KindOf(this.values.GetType().GetElementType()); }

        public ushort rows() { return (ushort)this.values.GetLength(0); }

        public ushort columns() { return (ushort)this.values.GetLength(1); }

        public double as_doubleAt(ushort row, ushort column) { return (double)this.values.GetValue(row, column); }

        public float as_floatAt(ushort row, ushort column) { return (float)this.values.GetValue(row, column); }

        public ushort as_uint16At(ushort row, ushort column) { return (ushort)this.values.GetValue(row, column); }

        public byte as_uint8At(ushort row, ushort column) { return (byte)this.values.GetValue(row, column); }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A vector of values of one kind, declared as an array.
    /// </summary>
    public class Vector
    {
        private readonly Array values;

        public Vector(Array values)
        {
            this.values = values;
        }

        public ValueType valuesType() { return Value.KindOf(this.values.GetType().GetElementType()); }

        public ushort size() { return (ushort)this.values.Length; }

        public double as_doubleAt(ushort index) { return (double)this.values.GetValue(index); }

        public float as_floatAt(ushort index) { return (float)this.values.GetValue(index); }

        public ushort as_uint16At(ushort index) { return (ushort)this.values.GetValue(index); }

        public byte as_uint8At(ushort index) { return (byte)this.values.GetValue(index); }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// An RF sweep: the signal strength at each frequency.
    /// </summary>
    public class RfSweep : Dictionary<uint, short>
    {
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The structural health that a node computes.
    /// </summary>
    public class StructuralHealth
    {
        private readonly float angleValue;
        private readonly float uptimeValue;
        private readonly float damageValue;
        private readonly SampleRate rate;
        private readonly Histogram histogramValue;

        public StructuralHealth(float angle, float uptime, float damage, SampleRate processingRate, Histogram histogram)
        {
            this.angleValue = angle;
            this.uptimeValue = uptime;
            this.damageValue = damage;
            this.rate = processingRate;
            this.histogramValue = histogram;
        }

        public float angle() { return this.angleValue; }

        public float uptime() { return this.uptimeValue; }

        public float damage() { return this.damageValue; }

        public SampleRate processingRate() { return this.rate; }

        public Histogram histogram() { return this.histogramValue; }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A rate: a number of samples per unit of its type.
    /// </summary>
    public class SampleRate
    {
        private readonly RateType type;
        private readonly uint count;

        public SampleRate(RateType rateType, uint samples)
        {
            this.type = rateType;
            this.count = samples;
        }

        public enum RateType
        {
        }

        public RateType rateType() { return this.type; }

        public uint samples() { return this.count; }
    }

    public class Histogram
    {
        private readonly Bins binsValue;

        public Histogram(Bins bins)
        {
            this.binsValue = bins;
        }

        public Bins bins() { return this.binsValue; }
    }

    public class Bins : List<Bin>
    {
    }

    /// <summary>
    /// A bin of a histogram: its start, end and count.
    /// </summary>
    public class Bin
    {
        private readonly Value startValue;
        private readonly Value endValue;
        private readonly Value countValue;

        public Bin(Value start, Value end, Value count)
        {
            this.startValue = start;
            this.endValue = end;
            this.countValue = count;
        }

        public Value start() { return this.startValue; }

        public Value end() { return this.endValue; }

        public Value count() { return this.countValue; }
    }
}
