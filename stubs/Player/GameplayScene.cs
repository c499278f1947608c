// The gameplay scenes ("GamePlay", "ChallengeGamePlay"): the root objects and the values a Unity scene file would hold.
using UnityEngine;

public static class GameplayScene
{
    public static void Build() { }

    public static void BuildChallenge() { }
}
