// Example for MIREVIKCardLogon.dll: with a card on the reader, sets the reader's config key, writes a
// user's data to the card, reads it back with the key, and shows that a wrong key is refused.
using System;
using MIREVIK.CardLogon.CPUCard;

static class Example
{
    static int Main()
    {
        string cardNo;
        if (!Card.OpenReader() || !Card.RequestCard(out cardNo))
        {
            Console.WriteLine("No reader, or no card on it.");
            return 1;
        }
        Console.WriteLine("Card " + cardNo);
        Card.SetConfigKeyToReader("key1");
        string key = Card.GetConfigKeyFromReader();
        Console.WriteLine("Reader config key: " + key);

        Console.WriteLine("Write: " + Card.WriteFile(new CardMem(key, "alice", "secret", "office")));

        CardMem mem = new CardMem(1);
        if (Card.ReadFile(ref mem, key))
            Console.WriteLine("Read with the key: user " + mem.UserName + ", domain " + mem.Domain);
        Console.WriteLine("Read with a wrong key: " + (Card.ReadFile(ref mem, "wrong") ? "accepted" : "refused"));
        Card.CloseReader();
        return 0;
    }
}
