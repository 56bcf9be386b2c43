/*
 * Turns MSCL wireless data points into plain .NET values: scalars, arrays and nested lists that
 * can travel back as a CAO variable value. ParseWirelessDataPointToData switches on the type
 * stored on the device. It hands composite types to the private converters, which walk their
 * elements and build typed lists or arrays. Each composite MSCL wrapper is disposed once its
 * contents have been copied out. ConvertValueToObject disposes the value it receives, so callers
 * must not touch that value afterwards. IsDiagnosticInfo separately classifies channel IDs as
 * diagnostic or not.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CaoProvLORDWirelessMSCL
{
    /// <summary>
    /// Stateless; every method works only on its arguments.
    /// </summary>
    public static class MSCLDataParser
    {
        /// <summary>
        /// Unhandled stored types fall out of the switch and produce null, so callers must allow a
        /// null result.
        /// </summary>
        public static object ParseWirelessDataPointToData(mscl.WirelessDataPoint dataPoint)
        {
            object result = null;
            mscl.ValueType valueType = dataPoint.storedAs();//This is the type that the data is stored in on the mote
            switch (valueType)
            {
                case(mscl.ValueType._WT_BOOL):
                    result = dataPoint.as_bool();
                    break;
                case(mscl.ValueType._WT_BYTES):
                    // Bytes are copied element by element into a managed byte[] before the native
                    // wrapper is disposed, so the result does not depend on the wrapper.
                    mscl.Bytes bytes = dataPoint.as_Bytes();
                    List<byte> bytesList = new List<byte>();
                    foreach (byte b in bytes) {
                        bytesList.Add(b);
                    }
                    result = bytesList.ToArray();
                    bytes.Dispose();
                    break;
                case(mscl.ValueType._WT_CHANNEL_MASK):
                    mscl.ChannelMask chanMask = dataPoint.as_ChannelMask();
                    List<ulong> channelNum = new List<ulong>();
                    // Channels are numbered from 1 through MAX_CHANNELS inclusive. For example, if
                    // channels 1 and 3 are enabled, the result holds 1 and 3.
                    for(byte i=1; i <= mscl.ChannelMask.MAX_CHANNELS; i++)
                    {
                        bool isEnabled = chanMask.enabled(i);
                        if (isEnabled) {
                            channelNum.Add(i);
                        }
                    }
                    chanMask.Dispose();
                    // Unlike ConvertValueToObject, this path returns the List<ulong> itself rather
                    // than an array.
                    result = channelNum;
                    break;
                case(mscl.ValueType._WT_DOUBLE):
                    result = dataPoint.as_double();
                    break;
                case(mscl.ValueType._WT_FLOAT):
                    result = dataPoint.as_float();
                    break;
                case(mscl.ValueType._WT_INT16):
                    result = dataPoint.as_int16();
                    break;
                case(mscl.ValueType._WT_INT32):
                    result = dataPoint.as_int32();
                    break;
                case(mscl.ValueType._WT_INT8):
                    result = dataPoint.as_int8();
                    break;
                case(mscl.ValueType._WT_MATRIX):
                    mscl.Matrix matrix = dataPoint.as_Matrix();
                    // Conversion copies every element first, so disposing the matrix afterwards is
                    // safe.
                    result = ConvertMatrixToObject(matrix);
                    matrix.Dispose();
                    break;
                case (mscl.ValueType._WT_RF_SWEEP):
                    mscl.RfSweep rfSweep = dataPoint.as_RfSweep();
                    result = ConvertRfSweepToObject(rfSweep);
                    rfSweep.Dispose();
                    break;
                case (mscl.ValueType._WT_STRING):
                    result = dataPoint.as_string();
                    break;
                case(mscl.ValueType._WT_STRUCTURAL_HEALTH):
                    mscl.StructuralHealth health = dataPoint.as_StructuralHealth();
                    result = ConvertStructuralHealthToObject(health);
                    health.Dispose();
                    break;
                case(mscl.ValueType._WT_TIMESTAMP):
                    mscl.Timestamp timestamp = dataPoint.as_Timestamp();
                    // Delivered as the timestamp's string form, not as a numeric value.
                    result = timestamp.ToString();
                    break;
                case(mscl.ValueType._WT_UINT16):
                    result = dataPoint.as_uint16();
                    break;
                case(mscl.ValueType._WT_UINT32):
                    result = dataPoint.as_uint32();
                    break;
                case(mscl.ValueType._WT_UINT8):
                    result = dataPoint.as_uint8();
                    break;
                case(mscl.ValueType._WT_VECTOR):
                    mscl.Vector vector = dataPoint.as_Vector();
                    result = ConvertVectorToObject(vector);
                    vector.Dispose();
                    break;

            }
            // Null when the stored type matched no case.
            return result;
        }

        /// <summary>
        /// Builds an object[] with one entry per row, each entry a List of that row's values typed
        /// to the matrix element type. For example, a 2x3 double matrix becomes an object[2] of
        /// List&lt;double&gt; with 3 items each. Zero rows gives an empty array. Element types
        /// other than double, float, uint16 and uint8 leave the result null.
        /// </summary>
        private static object ConvertMatrixToObject(mscl.Matrix matrix)
        {
            mscl.ValueType valueType = matrix.valuesType();
            ushort rows = matrix.rows();
            ushort columns = matrix.columns();
            
            object matrixObj = null;
            List<object> rowsOfValues = new List<object>();
            switch (valueType)
            {
                case (mscl.ValueType._WT_DOUBLE):

                    // Row-major walk: reads every column of a row before moving to the next row.
                    for (ushort row = 0; row < rows; row++)
                    {
                        List<double> values = new List<double>();
                        for (ushort column = 0; column < columns; column++)
                        {
                            values.Add(matrix.as_doubleAt(row, column));
                        }
                        rowsOfValues.Add(values);
                    }
                    matrixObj = rowsOfValues.ToArray();
                    break;
                case (mscl.ValueType._WT_FLOAT):
                    for (ushort row = 0; row < rows; row++)
                    {
                        List<float> values = new List<float>();
                        for (ushort column = 0; column < columns; column++)
                        {
                            values.Add(matrix.as_floatAt(row, column));
                        }
                        rowsOfValues.Add(values);
                    }
                    matrixObj = rowsOfValues.ToArray();
                    break;
                case (mscl.ValueType._WT_UINT16):
                    for (ushort row = 0; row < rows; row++)
                    {
                        List<ushort> values = new List<ushort>();
                        for (ushort column = 0; column < columns; column++)
                        {
                            values.Add(matrix.as_uint16At(row, column));
                        }
                        rowsOfValues.Add(values);
                    }
                    matrixObj = rowsOfValues.ToArray();
                    break;
                case (mscl.ValueType._WT_UINT8):
                    for (ushort row = 0; row < rows; row++)
                    {
                        List<byte> values = new List<byte>();
                        for (ushort column = 0; column < columns; column++)
                        {
                            values.Add(matrix.as_uint8At(row, column));
                        }
                        rowsOfValues.Add(values);
                    }
                    matrixObj = rowsOfValues.ToArray();
                    break;
            }
            return matrixObj;
        }
        /// <summary>
        /// Flattens structural health into a five-entry list: angle, uptime, damage, a two-item
        /// list with the rate type and sample count, and a list of histogram bins. Each bin is
        /// itself a three-item list of start, end and count.
        /// </summary>
        private static object ConvertStructuralHealthToObject(mscl.StructuralHealth health)
        {
            List<object> healthList = new List<object>();
            //angle, uptime, and damage are all float values
            healthList.Add(health.angle());
            healthList.Add(health.uptime());
            healthList.Add(health.damage());

            //sample rate is a SampleRate object
            List<uint> sampleRateList = new List<uint>();
            mscl.SampleRate sampleRate = health.processingRate();
            // The enum is cast to its number so the value crosses as a plain uint.
            sampleRateList.Add((uint)sampleRate.rateType());//the rate type is given as an enum
            sampleRateList.Add(sampleRate.samples());
            healthList.Add(sampleRateList);

            //histogram is a list of bins
            //each bin is a start value, end value, and count
            List<object> binsList = new List<object>();
            mscl.Histogram hist = health.histogram();
            mscl.Bins bins = hist.bins();
            foreach (mscl.Bin bin in bins)
            {
                List<object> binList = new List<object>();
                // Each value returned by the bin is converted and disposed inside
                // ConvertValueToObject.
                binList.Add(ConvertValueToObject(bin.start()));
                binList.Add(ConvertValueToObject(bin.end()));
                binList.Add(ConvertValueToObject(bin.count()));
                binsList.Add(binList);
            }

            healthList.Add(binsList);

            return healthList;
        }

        /// <summary>
        /// Handles a narrower set of types than ParseWirelessDataPointToData, with no bool, bytes,
        /// matrix, vector or nested types; anything else yields null. A channel mask comes back as
        /// a ulong[] here.
        /// </summary>
        private static object ConvertValueToObject(mscl.Value value)
        {
            object result = null;
            mscl.ValueType valueType = value.storedAs();
            switch (valueType)
            {
                case(mscl.ValueType._WT_CHANNEL_MASK):
                    mscl.ChannelMask chanMask = value.as_ChannelMask();
                    List<ulong> channelNum = new List<ulong>();
                    for(byte i=1; i <= mscl.ChannelMask.MAX_CHANNELS; i++)
                    {
                        bool isEnabled = chanMask.enabled(i);
                        if (isEnabled) {
                            channelNum.Add(i);
                        }
                    }
                    result = channelNum.ToArray();
                    chanMask.Dispose();
                    break;
                case(mscl.ValueType._WT_DOUBLE):
                    result = value.as_double();
                    break;
                case(mscl.ValueType._WT_FLOAT):
                    result = value.as_float();
                    break;
                case(mscl.ValueType._WT_INT16):
                    result = value.as_int16();
                    break;
                case(mscl.ValueType._WT_INT32):
                    result = value.as_int32();
                    break;
                case(mscl.ValueType._WT_INT8):
                    result = value.as_int8();
                    break;
                case(mscl.ValueType._WT_STRING):
                    result = value.as_string();
                    break;
                case(mscl.ValueType._WT_UINT16):
                    result = value.as_uint16();
                    break;
                case(mscl.ValueType._WT_UINT32):
                    result = value.as_uint32();
                    break;
                case(mscl.ValueType._WT_UINT8):
                    result = value.as_uint8();
                    break;
                
            }
            // Runs on every path, including unmatched types, so the caller's value is always
            // released.
            value.Dispose(); //Disposed here explicitly to avoid memory allocation errors.
            return result;
        }

        /// <summary>
        /// Returns a typed array sized to the vector, for example a 4-element float vector as
        /// float[4]. Size zero gives an empty array. Element types other than double, float, uint16
        /// and uint8 leave the result null. The caller disposes the vector.
        /// </summary>
        private static object ConvertVectorToObject(mscl.Vector vector)
        {
            mscl.ValueType valueType = vector.valuesType();
            ushort size = vector.size();

            object vectorObj = null;

            switch (valueType)
            {
                case (mscl.ValueType._WT_DOUBLE):
                    List<double> doubleValues = new List<double>();
                    for (ushort i = 0; i < size; i++)
                    {
                        doubleValues.Add(vector.as_doubleAt(i));
                    }
                    vectorObj = doubleValues.ToArray();
                    break;
                case (mscl.ValueType._WT_FLOAT):
                    List<float> floatValues = new List<float>();
                    for (ushort i = 0; i < size; i++)
                    {
                        floatValues.Add(vector.as_floatAt(i));
                    }
                    vectorObj = floatValues.ToArray();
                    break;
                case (mscl.ValueType._WT_UINT16):
                    List<ushort> shortValues = new List<ushort>();
                    for (ushort i = 0; i < size; i++)
                    {
                        shortValues.Add(vector.as_uint16At(i));
                    }
                    vectorObj = shortValues.ToArray();
                    break;
                case (mscl.ValueType._WT_UINT8):
                    List<byte> byteValues = new List<byte>();
                    for (ushort i = 0; i < size; i++)
                    {
                        byteValues.Add(vector.as_uint8At(i));
                    }
                    vectorObj = byteValues.ToArray();
                    break;
            }

            return vectorObj;
        }

        /// <summary>
        /// Each sweep entry becomes a two-element object[] holding the uint key and the short
        /// value, collected in enumeration order into a List&lt;object&gt;.
        /// </summary>
        private static object ConvertRfSweepToObject(mscl.RfSweep rfSweep)
        {
            List<object> rfSweepObjList = new List<object>();
            
            foreach (KeyValuePair<uint, short> pair in rfSweep)
            {
                List<object> tempObj = new List<object>();
                tempObj.Add(pair.Key);
                tempObj.Add(pair.Value);
                rfSweepObjList.Add(tempObj.ToArray());
            }
            return rfSweepObjList;
        }

        /// <summary>
        /// Returns true for the diagnostic channel IDs listed below and false for every other ID.
        /// Callers can use it to tell diagnostic channels apart from the rest.
        /// </summary>
        public static bool IsDiagnosticInfo(mscl.WirelessChannel.ChannelId id)
        {
            bool result = false;
            switch (id)
            {
                /// <summary>
                /// Timestamp of the message receipt.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_RX_TIMESTAMP):
                /// <summary>
                /// Time of the first packet transmission.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_FIRST_TX_TIME):
                /// <summary>
                /// Time of the most recently transmitted packet.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_RECENT_TX_TIME):
                /// <summary>
                /// Original MAC base station Id for the node.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_ORIGINAL_MAC_BASE_ID):
                /// <summary>
                /// Original frequency band the node was deployed with.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_ORIGINAL_BAND):
                /// <summary>
                /// Most recent MAC base station Id.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_RECENT_MAC_BASE_ID):
                /// <summary>
                /// Most recent frequency band number.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_RECENT_BAND):
                /// <summary>
                /// Transmitted dBm power when transmitted last.  (i.e. 10 dBm is 10).
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_RECENT_TX_POWER):
                /// <summary>
                /// Transmitted dBm power when node was first deployed.  (i.e. 10 dBm is 10).
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_ORIGINAL_TX_POWER):
                /// <summary>
                /// The time since the node was last powered off.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_POWER_SAVE_TIME):
                /// <summary>
                /// Time since the node was last powered up.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_UPTIME_TIME):
                /// <summary>
                /// Dutycycle of the node.  0 means never did anything.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_DUTY_CYCLE):
                /// <summary>
                /// Total number of packets transmitted before sampling began
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_TOTAL_PACKETS_RECEIVED):
                /// <summary>
                /// Total number of packets transmitted after sampling began.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_TOTAL_PACKETS_TRANSMITTED):
                /// <summary>
                /// Total number of lost packets before sampling began.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_TOTAL_LOST_PACKETS):
                /// <summary>
                /// Total number of recovered packets.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_TOTAL_RECOVERED_PACKETS):
                /// <summary>
                /// The delay (in ms) from receipt of end of burst packet to transmission of the first data packet.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_DELIVERY_DELAY):
                /// <summary>
                /// Current temperature in Celsius.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_TEMPERATURE):
                /// <summary>
                /// Current battery voltage, in Volts.
                /// </summary>
                case (mscl.WirelessChannel.ChannelId.DIAGNOSTIC_BATTERY_VOLTAGE):
                /// <summary>
                /// Battery voltage in Volts, Counts of the sampling ADC, measured during self test. (Self Test Only V22 only)
                /// </summary>
                case(mscl.WirelessChannel.ChannelId.DIAGNOSTIC_SUPPLY_VOLTAGE):
                    // Every listed case falls through to here.
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }
    }
}
