/*
 * This is a lock-guarded buffer of timestamped samples for one channel. AddData appends a
 * timestamp and a value together, and the extract methods return the buffered samples and remove
 * them. Every access goes through lockObject, so a thread adding samples and a thread draining
 * them never interleave within one call. Extracted data is a two-element object array with the
 * timestamp array first and the value array second, or null when nothing is buffered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using mscl;

namespace CaoProvLORDWirelessMSCL
{
    public class ChannelDataInfo
    {
        /// <summary>
        /// Guards both lists. The lists stay the same length, which the extract methods rely on
        /// when they take the same range from each.
        /// </summary>
        private object lockObject = new object();
        public byte ChannelNumber { get; private set; }
        List<string> timeStamps;
        List<Object> collectDatas;

        public ChannelDataInfo(byte channelNumber)
        {
            this.ChannelNumber = channelNumber;
            this.timeStamps = new List<string>();
            this.collectDatas = new List<object>();
        }

        public int GetTimestampsCount()
        {
            int count;
            lock (this.lockObject)
            {
               count = this.timeStamps.Count;
            }
            return count;
        }

        public int GetCollectDatasCount()
        {
            int count;
            lock (this.lockObject)
            {
                count = this.collectDatas.Count;
            }
            return count;
        }

        public void AddData(string timeStamp, object data)
        {
            lock (this.lockObject)
            {
                timeStamps.Add(timeStamp);
                collectDatas.Add(data);
            }
        }

        /// <summary>
        /// Empties both lists and replaces them with new ones. The extract methods call this while
        /// already holding the lock, which works because C# lock is re-entrant for the same thread.
        /// </summary>
        public void Clear()
        {
            lock (this.lockObject)
            {
                timeStamps.Clear();
                this.timeStamps = new List<string>();
                collectDatas.Clear();
                this.collectDatas = new List<Object>();
                GC.Collect();
            } 
        }

        /// <summary>
        /// Takes every buffered sample at once, and returns null rather than empty arrays when the
        /// buffer is empty.
        /// </summary>
        public object ExtractingCollectData()
        {
            object[] dataArray = new object[2];
            lock (this.lockObject)
            {
                if (this.timeStamps.Count != 0)
                {
                    dataArray[0] = this.timeStamps.ToArray();
                    dataArray[1] = this.collectDatas.ToArray();
                }
                else
                {
                    return null;
                }
                this.Clear();
            }
            return dataArray;
        }

        /// <summary>
        /// Returns at most dataSize of the oldest samples. For example, with 10 buffered and
        /// dataSize 4, items 0 to 3 are returned and 6 remain; with dataSize 10 or more, all are
        /// returned and the buffer is cleared. A dataSize of 0 gives two empty arrays, and a
        /// negative value makes GetRange throw.
        /// </summary>
        public object ExtractingCollectData(int dataSize)
        {
            object[] dataArray = new object[2];
            lock (this.lockObject)
            {
                if (this.timeStamps.Count != 0)
                {
                    if (dataSize < this.timeStamps.Count)
                    {
                        dataArray[0] = this.timeStamps.GetRange(0, dataSize).ToArray();
                        this.timeStamps.RemoveRange(0, dataSize);
                        dataArray[1] = this.collectDatas.GetRange(0, dataSize).ToArray();
                        this.collectDatas.RemoveRange(0, dataSize);
                        GC.Collect();
                    }
                    else
                    {
                        dataArray[0] = this.timeStamps.ToArray();
                        dataArray[1] = this.collectDatas.ToArray();
                        this.Clear();
                    }
                }
                else
                {
                    return null;
                }
            }
            return dataArray;
        }
    }
}
