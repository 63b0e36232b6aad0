// Stands in for the MsgPack plug-in's ObjectPacker (msgpack for Unity), written from the calls that src/ makes.
// It hands on to the NuGet package MessagePack: an object is packed by its public fields and properties, with no
// attributes needed (the contractless resolver), and unpacked into the type asked for. PackAndStringizing gives the
// packed bytes as a string that can be kept in PlayerPrefs (Base64), and GetBytes turns that string back into them.
using System;
using MessagePack;
using MessagePack.Resolvers;

namespace MsgPack
{
	public class ObjectPacker
	{
		static readonly MessagePackSerializerOptions Options = ContractlessStandardResolver.Options;

		public byte[] Pack(object o)
		{
			return MessagePackSerializer.Serialize(o == null ? typeof(object) : o.GetType(), o, Options);
		}

		public T Unpack<T>(byte[] buf)
		{
			return MessagePackSerializer.Deserialize<T>(buf, Options);
		}

		public object Unpack(Type type, byte[] buf)
		{
			return MessagePackSerializer.Deserialize(type, buf, Options);
		}

		public string PackAndStringizing(object o)
		{
			return Convert.ToBase64String(Pack(o));
		}

		public byte[] GetBytes(string str)
		{
			return Convert.FromBase64String(str);
		}
	}
}
