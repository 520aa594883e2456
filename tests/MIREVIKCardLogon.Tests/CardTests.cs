/*
 * Exercises the card and USB-token routines against the simulated desk that TestDesk empties
 * before each test. Writing and reading fail while no card is on the desk. Stored data comes back
 * only with the key it was written with, and for a token also the serial it was written with.
 * After a reset, the default data reads back with key 8888. The reader test checks that a too-long
 * config key is refused and leaves the stored one in place.
 */
using MIREVIK.CardLogon.CPUCard;
using Xunit;

public class CardTests
{
    public CardTests() => TestDesk.Reset();

    [Fact]
    public void CardFileIsReadBackOnlyWithTheRightKeyAndWithACard()
    {
        CardMem mem = new CardMem(1);
        Assert.False(Card.WriteFile(new CardMem("key1", "alice", "secret", "office")));

        TestDesk.PutCard("0102030400000000");
        // Eight zero characters stand for a blank card, so the read before any WriteFile fails.
        TestDesk.Write("card.file", new string('\0', 8)); // a blank card
        Assert.False(Card.ReadFile(ref mem, "key1"));
        Assert.True(Card.WriteFile(new CardMem("key1", "alice", "secret", "office")));
        Assert.True(Card.ReadFile(ref mem, "key1"));
        Assert.Equal(("alice", "secret", "office"), (mem.UserName, mem.Password, mem.Domain));
        Assert.False(Card.ReadFile(ref mem, "key2"));

        TestDesk.Remove("card");
        Assert.False(Card.ReadFile(ref mem, "key1"));
    }

    [Fact]
    public void UsbTokenIsReadBackOnlyWithTheSerialItWasWrittenFor()
    {
        TestDesk.Write("reader.serial", "0A0B0C0D00000000");
        uint sn = Card.GetIntSerial(Card.GetSerial());
        // Reader bytes 0A 0B 0C 0D taken little-endian give 0x0D0C0B0A, which is 218893066.
        Assert.Equal(218893066u, sn);
        Assert.True(Card.WriteUSBFile(new CardMem("key1", "bob", "pw", "dom"), sn));

        CardMem mem = new CardMem(1);
        Assert.True(Card.ReadUSBFile(ref mem, "key1", sn));
        Assert.Equal("bob", mem.UserName);
        Assert.False(Card.ReadUSBFile(ref mem, "key1", sn + 1));
    }

    [Fact]
    public void ResetLeavesDefaultDataReadableWithKey8888()
    {
        CardMem mem = new CardMem(1);
        Assert.False(Card.ResetCard());
        TestDesk.PutCard("0102030400000000");
        Assert.True(Card.ResetCard());
        Assert.True(Card.ReadFile(ref mem, "8888"));

        Assert.True(Card.ResetUSB(7));
        Assert.True(Card.ReadUSBFile(ref mem, "8888", 7));
    }

    [Fact]
    public void ReaderKeepsItsConfigKeyAndReadsThePurse()
    {
        Assert.True(Card.SetConfigKeyToReader("abc123"));
        Assert.Equal("abc123", Card.GetConfigKeyFromReader());
        // Nine characters are refused, and the earlier key is still read back.
        Assert.False(Card.SetConfigKeyToReader("abcdefghi"));
        Assert.Equal("abc123", Card.GetConfigKeyFromReader());

        int balance = 0;
        Assert.False(Card.GetBanlance(ref balance));
        TestDesk.PutCard("0102030400000000");
        TestDesk.Write("card.balance", "1250");
        Assert.True(Card.GetBanlance(ref balance));
        Assert.Equal(1250, balance);
    }
}
