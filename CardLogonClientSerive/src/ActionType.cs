namespace CardLogonClientSerive
{
    /// <summary>
    /// LogonClient.ActionType codes: a sign-in, a hold row, leaving the allowed hours and losing the
    /// card (each plus the policy's action), and a forced end by the system.
    /// </summary>
    enum ActionType
    {
        SignIn = 1,
        ExpireSignOut = 11,
        CardLose = 15,
        TimerOut = 20,
        DefaultHolder = 21
    }

    static class CardType
    {
        public const byte I4442 = 1;
        public const byte M1 = 2;
    }
}
