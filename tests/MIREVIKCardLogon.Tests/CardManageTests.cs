/*
 * Checks that a CardMem turned into bytes with ToBytes decodes back to the same strings and the
 * two ValidTime entries set here, but only when DecodeAllBytes gets the same check byte. It also
 * checks that CardReg stores, returns and deletes a card's bytes under a card number, and keeps a
 * two-value lock policy. The constructor resets the shared desk and registry first, so each test
 * starts with no bindings and a zero policy.
 */
using MIREVIK.CardLogon.CardManage;
using Xunit;

public class CardManageTests
{
    public CardManageTests() => TestDesk.Reset();

    static CardMem Sample()
    {
        CardMem mem = new CardMem("key1", "alice", "secret", "office");
        mem.ValidTime[0, 0] = 0x08001130;
        mem.ValidTime[6, 2] = 0x00003B17;
        return mem;
    }

    [Fact]
    public void M1CardDataRoundTripsWithItsCheckByteOnly()
    {
        byte[] bytes = Sample().ToBytes(3);

        CardMem read = new CardMem(2);
        Assert.True(read.DecodeAllBytes(bytes, 3));
        Assert.Equal(("key1", "alice", "secret", "office"), (read.ConfigKey, read.UserName, read.Password, read.Domain));
        Assert.Equal(0x08001130, read.ValidTime[0, 0]);
        Assert.Equal(0x00003B17, read.ValidTime[6, 2]);

        // The same bytes with check byte 4 instead of 3 must be refused.
        Assert.False(new CardMem(2).DecodeAllBytes(bytes, 4));
    }

    [Fact]
    public void CardBindingIsStoredReadBackAndDeleted()
    {
        byte[] bytes = Sample().ToBytes(0);
        Assert.Null(CardReg.GetValue("258"));

        Assert.True(CardReg.WriteValue("258", bytes));
        Assert.Equal(bytes, CardReg.GetValue("258"));

        Assert.True(CardReg.DelValue("258"));
        Assert.Null(CardReg.GetValue("258"));
    }

    [Fact]
    public void LockPolicyIsStoredAndReadBack()
    {
        CardReg.GetValue(out int m1, out int m2);
        Assert.Equal((0, 0), (m1, m2));

        Assert.True(CardReg.WriteValue(1, 2, 4));
        CardReg.GetValue(out m1, out m2);
        Assert.Equal((2, 4), (m1, m2));
    }
}
