// stand-in for the HomeNet networking library (sessions and chat carried between the games of this machine)
using System;
using System.IO;
using UnityEngine;

namespace HomeNet
{
	// Values are written in order without type tags; Read<T>() must ask for the same types in the same order.
	public class NetByteStream
	{
		private MemoryStream writeBuffer = new MemoryStream();
		private BinaryWriter writer;
		private BinaryReader reader;

		public NetByteStream()
		{
			writer = new BinaryWriter(writeBuffer);
		}

		public NetByteStream(byte[] data) : this()
		{
			if (data != null)
				Attach(data);
		}

		public void Attach(byte[] data)
		{
			reader = new BinaryReader(new MemoryStream(data, false));
		}

		public void Detach()
		{
			reader = null;
		}

		public void ClearWrite(params object[] values)
		{
			writeBuffer.SetLength(0);
			Write(values);
		}

		public void Write(params object[] values)
		{
			foreach (object v in values)
			{
				switch (v)
				{
					case int x: writer.Write(x); break;
					case uint x: writer.Write(x); break;
					case short x: writer.Write(x); break;
					case ushort x: writer.Write(x); break;
					case byte x: writer.Write(x); break;
					case sbyte x: writer.Write(x); break;
					case bool x: writer.Write(x); break;
					case float x: writer.Write(x); break;
					case string x: writer.Write(x); break;
					case Vector3 x: writer.Write(x.x); writer.Write(x.y); writer.Write(x.z); break;
					case Quaternion x: writer.Write(x.x); writer.Write(x.y); writer.Write(x.z); writer.Write(x.w); break;
					case int[] x:
						writer.Write(x.Length);
						foreach (int i in x)
							writer.Write(i);
						break;
					default:
						throw new NotSupportedException("NetByteStream cannot write " + (v == null ? "null" : v.GetType().Name));
				}
			}
			writer.Flush();
		}

		public T Read<T>()
		{
			if (reader == null)
				throw new InvalidOperationException("NetByteStream.Read without attached data");
			Type t = typeof(T);
			object v;
			if (t == typeof(int)) v = reader.ReadInt32();
			else if (t == typeof(uint)) v = reader.ReadUInt32();
			else if (t == typeof(short)) v = reader.ReadInt16();
			else if (t == typeof(ushort)) v = reader.ReadUInt16();
			else if (t == typeof(byte)) v = reader.ReadByte();
			else if (t == typeof(sbyte)) v = reader.ReadSByte();
			else if (t == typeof(bool)) v = reader.ReadBoolean();
			else if (t == typeof(float)) v = reader.ReadSingle();
			else if (t == typeof(string)) v = reader.ReadString();
			else if (t == typeof(Vector3)) v = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			else if (t == typeof(Quaternion)) v = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			else if (t == typeof(int[]))
			{
				int[] a = new int[reader.ReadInt32()];
				for (int i = 0; i < a.Length; i++)
					a[i] = reader.ReadInt32();
				v = a;
			}
			else
				throw new NotSupportedException("NetByteStream cannot read " + t.Name);
			return (T)v;
		}

		// The written bytes, as sent in a packet.
		internal byte[] GetBytes()
		{
			return writeBuffer.ToArray();
		}
	}
}
