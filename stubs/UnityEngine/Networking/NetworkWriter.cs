// Stand-in for the Unity engine's networking (UnityEngine.Networking, UNET): NetworkWriter and
// NetworkReader over a real byte buffer (little-endian; strings as a ushort byte count and UTF-8;
// packed integers in a variable length: 1 byte up to 240, 2 up to 2287, 3 up to 67823, else a
// prefix 250-255 and 3-8 bytes).
using System;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		byte[] m_Buffer = new byte[64];
		int m_Pos;

		internal byte[] ToArray() { byte[] r = new byte[m_Pos]; Array.Copy(m_Buffer, r, m_Pos); return r; }

		void Put(byte b)
		{
			if (m_Pos == m_Buffer.Length) Array.Resize(ref m_Buffer, m_Buffer.Length * 2);
			m_Buffer[m_Pos++] = b;
		}
		void PutLE(ulong v, int bytes) { for (int i = 0; i < bytes; i++) Put((byte)(v >> (8 * i))); }

		public void Write(bool value) { Put(value ? (byte)1 : (byte)0); }
		public void Write(ushort value) { PutLE(value, 2); }
		public void Write(float value) { PutLE(BitConverter.ToUInt32(BitConverter.GetBytes(value), 0), 4); }
		public void Write(string value)
		{
			if (value == null) { Write((ushort)0); return; }
			byte[] b = Encoding.UTF8.GetBytes(value);
			if (b.Length >= 32768) throw new IndexOutOfRangeException("Serialize(string) too long: " + b.Length);
			Write((ushort)b.Length);
			foreach (byte x in b) Put(x);
		}

		public void WritePackedUInt32(uint value) { WritePackedUInt64(value); }
		public void WritePackedUInt64(ulong value)
		{
			if (value <= 240) { Put((byte)value); return; }
			if (value <= 2287) { Put((byte)((value - 240) / 256 + 241)); Put((byte)((value - 240) % 256)); return; }
			if (value <= 67823) { Put(249); Put((byte)((value - 2288) / 256)); Put((byte)((value - 2288) % 256)); return; }
			int bytes = 3;
			while (bytes < 8 && value >= (1UL << (8 * bytes))) bytes++;
			Put((byte)(247 + bytes));
			PutLE(value, bytes);
		}
	}

	public class NetworkReader
	{
		readonly byte[] m_Buffer;
		int m_Pos;

		public NetworkReader(NetworkWriter writer) { m_Buffer = writer.ToArray(); }

		byte Get()
		{
			if (m_Pos >= m_Buffer.Length) throw new IndexOutOfRangeException("NetworkReader: read past the end (" + m_Buffer.Length + " bytes)");
			return m_Buffer[m_Pos++];
		}
		ulong GetLE(int bytes) { ulong v = 0; for (int i = 0; i < bytes; i++) v |= (ulong)Get() << (8 * i); return v; }

		public bool ReadBoolean() { return Get() != 0; }
		public ushort ReadUInt16() { return (ushort)GetLE(2); }
		public float ReadSingle() { return BitConverter.ToSingle(BitConverter.GetBytes((uint)GetLE(4)), 0); }
		public string ReadString()
		{
			// A string length of 32768 or more is read here without the check that UNET's reader
			// makes, which throws IndexOutOfRangeException.
			ushort n = ReadUInt16();
			byte[] b = new byte[n];
			for (int i = 0; i < n; i++) b[i] = Get();
			return Encoding.UTF8.GetString(b);
		}

		public uint ReadPackedUInt32()
		{
			ulong v = ReadPackedUInt64();
			if (v > uint.MaxValue) throw new IndexOutOfRangeException("ReadPackedUInt32: value too large " + v);
			return (uint)v;
		}
		public ulong ReadPackedUInt64()
		{
			byte a0 = Get();
			if (a0 < 241) return a0;
			if (a0 <= 248) return 240 + 256 * (ulong)(a0 - 241) + Get();
			if (a0 == 249) { ulong hi = Get(); return 2288 + 256 * hi + Get(); }
			return GetLE(a0 - 247);
		}
	}
}
