// Stand-in for the TalkingData analytics SDK (TalkingDataGA, TDGA*): takes the calls and records nothing.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Accepts every analytics call and drops it; GetDeviceId returns Unity's device identifier.
/// </summary>
public static class TalkingDataGA
{
    public static void BackgroundSessionEnabled() { }
    public static void OnStart(string appId, string channelId) { }
    public static void OnEnd() { }
    public static void OnEvent(string actionId, Dictionary<string, object> parameters) { }
    public static string GetDeviceId() => SystemInfo.deviceUniqueIdentifier;
}

public class TDGAProfile
{
    public static TDGAProfile SetProfile(string profileId) => new TDGAProfile();
    public void SetLevel(int level) { }
}

public static class TDGAItem
{
    public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency) { }
}

public static class TDGAMission
{
    public static void OnBegin(string missionId) { }
    public static void OnCompleted(string missionId) { }
    public static void OnFailed(string missionId, string cause) { }
}

public static class TDGAVirtualCurrency
{
    public static void OnReward(double virtualCurrencyAmount, string reason) { }
}
