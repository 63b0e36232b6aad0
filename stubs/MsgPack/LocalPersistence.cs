// Stands in for the namespaces of the local-persistence plug-in that the LS*DataManager files name
// (LocalPersistence.Attributes, LocalPersistence.Serializer.MsgPack) and MsgPack.Serialization, which
// PlayersStatus names. The files use nothing from them; a namespace exists in an assembly only through a type,
// so each holds one marker.
namespace LocalPersistence.Attributes
{
	public static class LocalPersistenceAttributes { }
}

namespace LocalPersistence.Serializer.MsgPack
{
	public static class MsgPackSerializer { }
}

namespace MsgPack.Serialization
{
	public static class MsgPackSerialization { }
}
