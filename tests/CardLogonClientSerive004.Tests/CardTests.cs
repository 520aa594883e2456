/*
 * Checks that the service's Card class reads what the simulated reader holds and what the CPUCard
 * library writes: card numbers, card files and USB-token files, each test starting from an empty
 * desk.
 */
using CardLogonClientSerive;
using Xunit;
using Lib = MIREVIK.CardLogon.CPUCard;

public class CardTests
{
    public CardTests() => TestDesk.Reset();

    [Fact]
    public void CardNumbersAreReadAsTheServiceComparesThem()
    {
        Assert.False(Card.RequestCardAlone(out _));
        Assert.False(Card.RequestM1Card(out _));

        TestDesk.PutCard("0102030400000000");
        Assert.True(Card.RequestCardAlone(out string cpu));
        Assert.Equal("0102030400000000", cpu);
        // The M1 number is the first four bytes taken low byte first, in decimal: 0x04030201 =
        // 67305985.
        Assert.True(Card.RequestM1Card(out string m1));
        Assert.Equal("67305985", m1);
    }

    [Fact]
    public void ReadsTheCardThatTheLibraryWrote()
    {
        CardMem mem = new CardMem(1);
        TestDesk.PutCard("0102030400000000");
        Assert.False(Card.ReadFileAlone(ref mem));
        // Eight NUL characters stand for a blank card file, which must fail to read just as a
        // missing one does.
        TestDesk.Write("card.file", new string('\0', 8)); // a blank card
        Assert.False(Card.ReadFileAlone(ref mem));

        Lib.CardMem written = new Lib.CardMem("key1", "alice", "secret", "office");
        // A period set on the library side must come back unchanged, so both sides share one
        // layout.
        written.ValidTime[2, 1] = 0x08001130;
        Assert.True(Lib.Card.WriteFile(written));

        Assert.True(Card.ReadFileAlone(ref mem));
        Assert.Equal("alice", mem.UserName);
        Assert.Equal(0x08001130, mem.ValidTime[2, 1]);

        TestDesk.Remove("card");
        Assert.False(Card.ReadFileAlone(ref mem));
    }

    [Fact]
    public void ReadsTheUsbTokenWithTheReadersSerial()
    {
        CardMem mem = new CardMem(1);
        Assert.Equal("", Card.ReadUSBSerial());
        Assert.False(Card.ReadUSBFileAlone(ref mem));

        // Without a serial file the result is an empty string; this serial reads low byte first as
        // 0x0D0C0B0A = 218893066, and GetIntSerial of that string keys the USB file the library
        // writes.
        TestDesk.Write("reader.serial", "0A0B0C0D00000000");
        string serial = Card.ReadUSBSerial();
        Assert.Equal("218893066", serial);
        Assert.True(Lib.Card.WriteUSBFile(new Lib.CardMem("key1", "bob", "pw", "dom"), Card.GetIntSerial(serial)));

        Assert.True(Card.ReadUSBFileAlone(ref mem));
        Assert.Equal("bob", mem.UserName);
    }
}
