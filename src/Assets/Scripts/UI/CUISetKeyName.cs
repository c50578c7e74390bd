// UI keys: the keys of the UI table (DataScript/UI.txt).
public static class CUISetKeyName
{
    public const string UILoading = "UILoading";
    public const string UIWaiting = "UIWaiting";
    public const string UILobby = "UILobby";
    public const string UIStageStartPopup = "UIStageStartPopup";
    public const string UIRewardRandomItemPopup = "UIRewardRandomItemPopup";
    public const string UIAdvertisingRewardPopup = "UIAdvertisingRewardPopup";
    public const string UIInGameManager = "UIInGameManager";
    public const string UIMissionFailPopup = "UIMissionFailPopup";
    public const string UIResultManager = "UIResultManager";
}

// The same keys under the name the scene and UI managers use.
public static class EDataScriptUI
{
    /// <summary>
    /// These alias CUISetKeyName, so change a value only there and both names follow.
    /// </summary>
    public const string UILoading = CUISetKeyName.UILoading;
    public const string UIWaiting = CUISetKeyName.UIWaiting;
}
