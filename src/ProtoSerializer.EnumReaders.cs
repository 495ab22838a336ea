/*
 * Adapts untyped object-and-reader calls to the typed Read overloads for three nested enum types,
 * unboxing the incoming value or substituting the enum's default when it is null.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using SoulProtocol;
public sealed partial class ProtoSerializer : TypeModel
{
    /// <summary>
    /// A null value falls back to the zero-valued default, so the typed Read overload always
    /// receives an enum value.
    /// </summary>
    internal static object _215(object value, ProtoReader reader) { if (value != null) { return Read((HeroSoulRaidActivateOrUpgradAltarResult.Error)value, reader); } return Read(default(HeroSoulRaidActivateOrUpgradAltarResult.Error), reader); }
    internal static object _222(object value, ProtoReader reader) { if (value != null) { return Read((HeroSoulRaidDoRaidStart.Error)value, reader); } return Read(default(HeroSoulRaidDoRaidStart.Error), reader); }
    internal static object _224(object value, ProtoReader reader) { if (value != null) { return Read((HeroSoulRaidRecord.Type)value, reader); } return Read(default(HeroSoulRaidRecord.Type), reader); }
}
