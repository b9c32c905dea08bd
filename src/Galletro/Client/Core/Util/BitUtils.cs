/*
 * Provides a helper that extracts a range of bits from a 16-bit value and clears those bits in
 * place, and a byte buffer with a read offset and write end that can compact unread data to the
 * front.
 */
namespace Galletro.Client.Core.Util
{
    public class BitUtils
    {
        /// <summary>
        /// Shifts left to drop the bits above end, then right by that amount plus begin, leaving
        /// bits begin..end at the bottom; e.g. value 182 (10110110), begin 2, end 5 returns 13
        /// (1101) and leaves value 130.
        /// </summary>
        public static ushort RemoveBit(ref ushort value, ushort begin, ushort end)
        {
            //remove end
            ushort outvalue = value;
            ushort nums;
            nums = (ushort)(15 - end);
            outvalue = (ushort)(value << nums);
            nums = (ushort)(nums + begin);
            outvalue >>= nums;

            //remove begin
            ushort mask;
            mask = (ushort)(outvalue << begin);
            value = (ushort)(value & (~mask));

            return outvalue;
        }
    }

    public class BufferData
    {
        //[OPT] 支持拷贝方式写缓冲区
        public BufferData(int nCapacity)
        {
            Data = new byte[nCapacity];
            Offset = 0;
            Length = 0;
            Capacity = nCapacity;
        }

        //[OPT] 支持通过物理字节数组来构建，零拷贝方式读缓冲区，如果是写缓冲区则需要进行容量检查
        public BufferData(byte[] btData, int size, int offset = 0)
        {
            Data = btData;
            Offset = offset;
            Length = offset + size;
            Capacity = Length;
        }

        public byte[] Data { get; set; } // 缓冲区
        public int Size { get { return (Length - Offset); } } // 数据尺寸

        public int Offset { get; set; } // 读写偏移

        public int Length { get; set; } // 写入长度

        public int Capacity   // 缓冲区容量
        {
            get;
            private set;
        }

        /// <summary>
        /// 重置所有数据
        /// </summary>
        public void Rewind()
        {
            Offset = 0;
            Length = 0;
        }

        /// <summary>
        /// 重置读写位置
        /// 实际上是游标前移，丢弃已读数据
        /// </summary>
        public void RewindData()
        {
            // Moves the unread bytes Offset..Length to index 0; e.g. Offset 4 and Length 10 become
            // Offset 0 and Length 6.
            System.Array.Copy(Data, Offset, Data, 0, Size);
            Length -= Offset;
            Offset = 0;
        }
    }
}
