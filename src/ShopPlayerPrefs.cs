/*
 * Stores the shop's parental consent in player prefs; only the key's presence, not its value,
 * marks consent.
 */
using UnityEngine;

public static class ShopPlayerPrefs
{
    public const string PLAYER_PREFS_KEY_CHECK_CONSENT = "ShopParentAgreement";

    public static void FinishConsent()
    {
        PlayerPrefs.SetInt(PLAYER_PREFS_KEY_CHECK_CONSENT, 0);
    }

    public static bool IsFinishConsent()
    {
        return PlayerPrefs.HasKey(PLAYER_PREFS_KEY_CHECK_CONSENT);
    }
}
