/// <summary>
/// LS(ローカル保存)用の名前空間
/// LS*DataManager の保存データは MsgPack.ObjectPacker で文字列にして Game.SaveData に置く.
/// 保存用のクラスは属性を付けない public なフィールドだけのクラスで、ここに置くものはない.
/// </summary>
namespace LocalPersistence.Attributes
{
}

namespace LocalPersistence.Serializer.MsgPack
{
}
