/*
 * Writes and reads little-endian integers and 48-bit addresses at an offset in a byte array. The
 * writers shift the value right eight bits per byte and store the lowest byte first. Every
 * little-endian reader goes through one private loop that walks the bytes from last to first and
 * shifts left, which rebuilds that same order. BytesToTagIdRevOrder is the one reader for
 * most-significant-first data. The caller must leave room for the full width from the offset, or
 * array indexing throws.
 */
namespace EldeLio.Utils
{
    /// <summary>
    /// Payload byte layout of the gateway and sensor protocols: little-endian, addresses and tag
    /// ids in 6 bytes (48 bits).
    /// </summary>
    public static class BinUtils
    {
        public static void UInt32ToPayloadBytes(uint v, byte[] dst, int ofs)
        {
            // Byte i gets bits 8i to 8i+7. For example, 0x11223344 is written as 44 33 22 11.
            for (int i = 0; i < 4; i++)
                dst[ofs + i] = (byte)(v >> (8 * i));
        }

        public static void UInt16ToPayloadBytes(ushort v, byte[] dst, int ofs)
        {
            dst[ofs] = (byte)v;
            dst[ofs + 1] = (byte)(v >> 8);
        }

        public static void TagIdToPayloadBytes(long id, byte[] dst, int ofs)
        {
            // Only the low 48 bits are written and higher bits are dropped. For example,
            // 0x0102030405060708 is written as 08 07 06 05 04 03.
            for (int i = 0; i < 6; i++)
                dst[ofs + i] = (byte)(id >> (8 * i));
        }

        public static void SensorAddressToPayloadBytes(long addr, byte[] dst, int ofs)
        {
            TagIdToPayloadBytes(addr, dst, ofs);
        }

        public static uint PayloadBytesToUInt32(byte[] src, int ofs)
        {
            // Reading exactly four bytes keeps the value below 2^32, so this narrowing cast loses
            // nothing.
            return (uint)PayloadBytesToUInt64(src, ofs, 4);
        }

        public static ushort PayloadBytesToUInt16(byte[] src, int ofs)
        {
            return (ushort)PayloadBytesToUInt64(src, ofs, 2);
        }

        public static ulong PayloadBytesToUInt64(byte[] src, int ofs)
        {
            return PayloadBytesToUInt64(src, ofs, 8);
        }

        /// <summary>
        /// The 6-byte address written by SensorAddressToPayloadBytes.
        /// </summary>
        public static long PayloadBytesToTagId(byte[] src, int ofs)
        {
            // Six bytes are read with no sign extension, so the result always lies between 0 and
            // 2^48 - 1.
            return (long)PayloadBytesToUInt64(src, ofs, 6);
        }

        /// <summary>
        /// A 6-byte tag id sent most significant byte first.
        /// </summary>
        public static ulong BytesToTagIdRevOrder(byte[] src, int ofs)
        {
            ulong v = 0;
            // Each byte is shifted in after the previous ones, so bytes 01 02 03 04 05 06 give
            // 0x010203040506.
            for (int i = 0; i < 6; i++)
                v = (v << 8) | src[ofs + i];
            return v;
        }

        private static ulong PayloadBytesToUInt64(byte[] src, int ofs, int count)
        {
            ulong v = 0;
            // Starting at the last byte makes the first byte end up lowest. For example, bytes 34
            // 12 with count 2 give 0x1234.
            for (int i = count - 1; i >= 0; i--)
                v = (v << 8) | src[ofs + i];
            return v;
        }
    }
}
