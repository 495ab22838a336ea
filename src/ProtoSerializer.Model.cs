/*
 * Hand-written encoding and decoding for the message types that carry data, with a pass-through
 * path for the rest. Serialize and Deserialize dispatch on the key that GetKeyImpl finds for a
 * type in knownTypes. Enum keys go through the generic Read and Write, which check that the value
 * is defined, and the two classes with members get field-by-field readers and writers.
 * CGateServer.Send uses the same keys to number the messages it writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using SoulProtocol;

/* The rest of the precompiled model: a type's key is its place in knownTypes. */
public sealed partial class ProtoSerializer
{
    internal static readonly Dictionary<Type, int> knownTypes;

    protected override int GetKeyImpl(Type value)
    {
        int key;
        // A result of -1 tells the base model that the type is not known.
        return knownTypes.TryGetValue(value, out key) ? key : -1;
    }

    protected override void Serialize(int key, object value, ProtoWriter dest)
    {
        switch (key)
        {
            case 157:
                Write((GetActRewardReq)value, dest);
                return;
            case 215:
                Write((HeroSoulRaidActivateOrUpgradAltarResult.Error)value, dest);
                return;
            case 219:
                Write((HeroSoulRaidDoRaidConfirm)value, dest);
                return;
            case 222:
                Write((HeroSoulRaidDoRaidStart.Error)value, dest);
                return;
            case 224:
                Write((HeroSoulRaidRecord.Type)value, dest);
                return;
        }
        // The other messages have no members to write.
    }

    protected override object Deserialize(int key, object value, ProtoReader source)
    {
        switch (key)
        {
            case 157:
                return Read((GetActRewardReq)value, source);
            case 215:
                return _215(value, source);
            case 219:
                return Read((HeroSoulRaidDoRaidConfirm)value, source);
            case 222:
                return _222(value, source);
            case 224:
                return _224(value, source);
        }
        // A message with no members: every field is unknown to it and skipped.
        if (value == null)
            value = Activator.CreateInstance(knownTypes.First(t => t.Value == key).Key);
        // A header of 0 ends the message.
        while (source.ReadFieldHeader() > 0)
            source.SkipField();
        return value;
    }

    /* A value that the enum does not define is refused. */
    private static T Read<T>(T value, ProtoReader reader) where T : struct, Enum
    {
        // For HeroSoulRaidRecord.Type, the number 1 gives DEFEND, while 2 is not defined and
        // throws.
        int number = reader.ReadInt32();
        if (!Enum.IsDefined(typeof(T), number))
            reader.ThrowEnumException(typeof(T), number);
        return (T)Enum.ToObject(typeof(T), number);
    }

    private static void Write<T>(T value, ProtoWriter writer) where T : struct, Enum
    {
        // A value cast from an undefined number throws here instead of being written.
        if (!Enum.IsDefined(typeof(T), value))
            ProtoWriter.ThrowEnumException(writer, value);
        // Written as a bare int32 with no field header.
        ProtoWriter.WriteInt32(Convert.ToInt32(value), writer);
    }

    private static GetActRewardReq Read(GetActRewardReq value, ProtoReader reader)
    {
        // A value passed in is filled in place, so fields absent from the input keep their old
        // values.
        if (value == null)
            value = new GetActRewardReq();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            if (field == 1)
                value.activityId = reader.ReadInt32();
            else if (field == 2)
                value.giftId = reader.ReadInt32();
            else
                reader.SkipField();
        }
        return value;
    }

    private static void Write(GetActRewardReq value, ProtoWriter writer)
    {
        // Both fields are always written, zeros included.
        ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
        ProtoWriter.WriteInt32(value.activityId, writer);
        ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
        ProtoWriter.WriteInt32(value.giftId, writer);
    }

    private static HeroSoulRaidDoRaidConfirm Read(HeroSoulRaidDoRaidConfirm value, ProtoReader reader)
    {
        if (value == null)
            value = new HeroSoulRaidDoRaidConfirm();
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            if (field == 1)
                value.targetNick = reader.ReadString();
            else
                reader.SkipField();
        }
        return value;
    }

    private static void Write(HeroSoulRaidDoRaidConfirm value, ProtoWriter writer)
    {
        // A null nick writes nothing, and reading an empty message leaves targetNick null, so null
        // survives the round trip. An empty string is written and reads back as empty.
        if (value.targetNick == null)
            return;
        ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
        ProtoWriter.WriteString(value.targetNick, writer);
    }
}
