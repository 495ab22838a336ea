/*
 * Checks the ProtoSerializer model: the type indexes in knownTypes, round trips through a
 * MemoryStream, skipping fields that are not known, enum reading, and sending messages through
 * CGateServer to the gate, using Game.GateRead.
 */
using System;
using System.IO;
using System.Linq;
using GateServer;
using ProtoBuf;
using SoulProtocol;
using Xunit;

public class ProtocolTests
{
    static readonly ProtoSerializer model = new ProtoSerializer();

    /// <summary>
    /// Serializes value, rewinds the stream, and reads it back as type, which need not be the type
    /// that was written.
    /// </summary>
    static object RoundTrip(object value, Type type)
    {
        var stream = new MemoryStream();
        model.Serialize(stream, value);
        stream.Position = 0;
        return model.Deserialize(stream, null, type);
    }

    [Fact]
    public void Model_KeysByPlace_RoundTripsMembers_AndSkipsUnknownFields()
    {
        // knownTypes assigns each message and nested enum a fixed index, for example 630 for
        // WorshipFameHallReq; IsDefined is true for those types and false for string.
        Assert.Equal(0, ProtoSerializer.knownTypes[typeof(ActivityStateMsg)]);
        Assert.Equal(215, ProtoSerializer.knownTypes[typeof(HeroSoulRaidActivateOrUpgradAltarResult.Error)]);
        Assert.Equal(224, ProtoSerializer.knownTypes[typeof(HeroSoulRaidRecord.Type)]);
        Assert.Equal(630, ProtoSerializer.knownTypes[typeof(WorshipFameHallReq)]);
        Assert.True(model.IsDefined(typeof(AdvanceMsg.Hole)));
        Assert.False(model.IsDefined(typeof(string)));

        var req = (GetActRewardReq)RoundTrip(new GetActRewardReq { activityId = 19, giftId = 1 }, typeof(GetActRewardReq));
        Assert.Equal((19, 1), (req.activityId, req.giftId));
        Assert.Equal("Foe", ((HeroSoulRaidDoRaidConfirm)RoundTrip(new HeroSoulRaidDoRaidConfirm { targetNick = "Foe" },
            typeof(HeroSoulRaidDoRaidConfirm))).targetNick);
        // Data written as HeroSoulRaidDoRaidConfirm, read back as ActivityStateMsg, still gives an
        // ActivityStateMsg, because fields it does not know are skipped.
        Assert.IsType<ActivityStateMsg>(RoundTrip(new HeroSoulRaidDoRaidConfirm { targetNick = "Foe" }, typeof(ActivityStateMsg)));
    }

    /* An enum at the root is field 1, a varint. */
    static object ReadEnum(Type type, byte number)
    {
        return model.Deserialize(new MemoryStream(new byte[] { 0x08, number }), null, type);
    }

    [Fact]
    public void Enums_ReadThroughTheirReaders_AndAnUndefinedValueIsRefused()
    {
        Assert.Equal(HeroSoulRaidActivateOrUpgradAltarResult.Error.FAILED, ReadEnum(typeof(HeroSoulRaidActivateOrUpgradAltarResult.Error), 1));
        Assert.Equal(HeroSoulRaidDoRaidStart.Error.FAILED, ReadEnum(typeof(HeroSoulRaidDoRaidStart.Error), 1));
        Assert.Equal(HeroSoulRaidRecord.Type.DEFEND, ReadEnum(typeof(HeroSoulRaidRecord.Type), 1));
        // 7 is not a defined HeroSoulRaidRecord.Type, so reading it throws ProtoException instead
        // of returning an undefined value.
        Assert.Throws<ProtoException>(() => ReadEnum(typeof(HeroSoulRaidRecord.Type), 7));
    }

    [Fact]
    public void Send_ReachesTheGate()
    {
        // Pending HTTP work is settled first so that the gate connection is made from a quiet
        // client.
        Game.Settle();
        var gate = LSingleton<CGateServer>.Instance;
        gate.Connect();
        gate.Send(new HeroSoulRaidDoRaidConfirm { targetNick = "Foe" });
        gate.Send(new GetActRewardReq { activityId = 23, giftId = 5 });
        // The gate reads on another thread, so GateRead keeps ticking frames until both messages
        // have arrived with their field values intact.
        Assert.True(Game.GateRead<HeroSoulRaidDoRaidConfirm>(m => m.targetNick == "Foe"));
        Assert.True(Game.GateRead<GetActRewardReq>(m => m.activityId == 23 && m.giftId == 5));
    }
}
