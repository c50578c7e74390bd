// The game's shared enums and constants.

// Project namespaces that files import (their types live in the global namespace).
namespace CALRAROMessagePacket { }
namespace CashInfoSystem { }
namespace ClientData { }
namespace CommonDefine { }
namespace Data { }
namespace GameInfoSystem { }
namespace ListInformationSystem { }
namespace MapInformationSystem { }
namespace PlayerInfoSystem { }
namespace StageManagementSystem { }
namespace constants { }

#region Scene / State
public enum E_SceneType
{
    eLogo,
    eLobby,
    eInGame,
}

public enum E_PositionState
{
    eNone,
    eLogo,
    eLobby,
    eInGame,
    eOption,
    ePause,
    eMessageBox,
    eStageStartPopup,
    eTutorialPopup,
    eRewardRandomItemPopup,
    eReceiptItemPopup,
    eRandomBoxPopup,
    eMissionFailPopup,
    eResultManager,
    eAdvertiseRewardPopup,
    eEmailPopup,
    eGameEndManager,
}

public enum E_DataStateType
{
    eNone,
    eSaveState,
    eLoadState,
    eCheckData,
    eDeleteData,
}

public enum E_StageReplayType
{
    eNone,
    eStageReplay,
    eNextStagePlay,
    eNextStagePlayRewardItem,
}

public enum E_SoundState
{
    BGMSound,
    FXSound,
}

public enum E_Language
{
    eKor,
    eEng,
    eOther,
}

public enum E_Class
{
    eNone,
}

// Moves given back by "continue" after a failed stage (CUIInGameManager.SetDecreaseActionCount adds them).
public static class E_DecreaseActionCountType
{
    public const int NewProcess = 5;
}
#endregion

#region Entity
public enum E_EntityKind
{
    eTile,
    eJewel,
    eObstacle,
    eProjectile,
    eEffect,
    eScoreUI,
    eMainUIEffect,
}

// Jewels 0..31: the stage gacha casts slot i to (E_EntityObjectType)i, so eJewel_1..6 = 0..5.
// Obstacles = 50 + their map code ob_N, ordered by layer (the code compares them with < and >):
// eNone (-1) and the jewels stay below every obstacle, `> 52` (CSceneInGame.CreateObstacle) lets
// a fill floor go over the two floor kinds ob_1/ob_2 only, and `<= 100` (CUIItemAnimation) holds
// for every obstacle.
public enum E_EntityObjectType
{
    eNone = -1,
    eJewel_1 = 0, eJewel_2, eJewel_3, eJewel_4, eJewel_5, eJewel_6,
    eJewel_H1, eJewel_H2, eJewel_H3, eJewel_H4, eJewel_H5, eJewel_H6,
    eJewel_V1, eJewel_V2, eJewel_V3, eJewel_V4, eJewel_V5, eJewel_V6,
    eJewel_B1, eJewel_B2, eJewel_B3, eJewel_B4, eJewel_B5, eJewel_B6,
    eJewel_TB1, eJewel_TB2, eJewel_TB3, eJewel_TB4, eJewel_TB5, eJewel_TB6,
    /// <summary>
    /// eJewel_SB is 30 and eTargetBomb is 31, the top of the 0..31 jewel range. A new jewel kind
    /// has to stay below eInfectionIceFloor (49) to remain under every obstacle.
    /// </summary>
    eJewel_SB,
    eTargetBomb,

    // 보석 밑 바닥(얼음, 채우기 땅)은 eBlockingFloor 보다 작아야 한다 : 코드는 ">= eBlockingFloor" 를 막힘으로 본다
    // (얼음은 낮은 땅 밑, 매치된 보석 밑에서 깨진다 - RemoveObstacleEntity)
    eInfectionIceFloor = 49,    // ob_6
    eFillFloor = 50,            // ob_9
    eLowFloor = 51,             // ob_1
    eBlockingFloor = 52,        // ob_2
    eSpiderWeb = 53,            // ob_3
    eHigthTent = 54,            // ob_4
    eStarItem = 55,             // ob_5
    /// <summary>
    /// No member has the value 56 or 59, so casting either number gives a value with no name.
    /// </summary>
    eInfectionBlockingFloor = 57, // ob_7
    eBlockingMoveAbleStone = 58,  // ob_8
    eMovingItem = 60,           // ob_10
    eGoalInPoint = 61,          // ob_11
}

public enum E_EntityMoveState
{
    eNone,
    eStart,
    eEnd,
    eReturn,
    eReturnEnd,
    eArrideDelay,
    eAnimationPlaying,
    eBombChecking,
    eNormalBombStart,
    eCopulatingStart,
    eCopulatingCheck,
    eCopulatingAride,
    eShutffleStart,
    eShutffleReturn,
    ePortalMoveStart,
    ePortalMoveEnd,
    eEndTwinkleAnimation,
    eMovingItemRemove,
}

public enum E_EntityDestroyKind
{
    eNone,
    /// <summary>
    /// Here eJewel_1 is 1, while E_EntityObjectType.eJewel_1 is 0, so a cast between the two enums
    /// shifts a jewel by one.
    /// </summary>
    eJewel_1,
    eJewel_2,
    eJewel_3,
    eJewel_4,
    eJewel_5,
    eJewel_6,
    eHorizontalBomb,
    eVerticalBomb,
    e3x3Bomb,
    eFlyingBomb,
    eSuperBomb,
}

/// <summary>
/// CScoreInfo.GetSpecialScore gives a bonus of 0 to eNone and to any member added without a
/// matching case there.
/// </summary>
public enum E_JewelSuccessType
{
    eNone,
    eLine3Length,
    eLine4Length,
    eLine5Length,
    eBox2x2,
    eDoubleLine3Length,
    eNormalBomb,
}

// Numbers fixed by CMapInfoManager.IsInAreaTile (0: x-1, 1: x+1, 2: y-1, 3: y+1).
public enum E_Direction
{
    eNone = -1,
    eLeft = 0,
    eRight = 1,
    eUp = 2,
    eDown = 3,
}

public enum E_EqualState
{
    eEqual,
    eGreatThanEqual,
    eLowThanEqual,
}

public enum E_ProjectileKind
{
    eNone,
    eLineStraightBomb,
    eLineStraightArride,
    e3x3LineStraightStart,
    e3x3LineStraightBomb,
    e3x3LineStraightArride,
    eTargetMoveBomb,
    eDirectTargetMoveBombStart,
    eDirectTargetMoveBombEnd,
    eEqualJewlMoveBomb,
    eEqualJewlBombReady,
    eEqualJewlBombLast,
}

public enum E_RotateDirection
{
    eClockWise,
    eCountClockWise,
}

public enum ePointType
{
    eNone,
    eNormalPoint,
    eSpecialPoint,
}
#endregion

#region Game play
public enum E_QuestCondition
{
    eNoen,
    eScore,
    eEntityDestroy,
    eObstacleDestroy,
    eObstacleMove,
    eJewelScore,
}

public enum E_GamePlayEvent
{
    eNone,
    eJewelChangeStart,
    eJewelChangeReturn,
    eEntityRefreshCheing,
    eProjectTilePlaying,
    eShufflePlaying,
    eShuffleReturn,
}

public enum E_GameAreaPlay
{
    eNone,
    /// <summary>
    /// eNow and eNone share the value 0. One switch cannot have a case for each, and testing
    /// against eNow is the same test as testing against eNone.
    /// </summary>
    eNow = eNone,               // 지금 구역에서 플레이 중 (구역 이동 없음) : 코드는 이동이 끝나면 eNone 을 넣는다
    eFirstStart,
    eAreaMoveStartDelay,
    eAreaMoveStart,
    eAreaMoveEnd,
}

public enum E_SpecialRemoveState
{
    eNone,
    eLineBombRemove,
    eCrossRemove,
    eBombAndBombRemove,
    eEqualJewelRemove,
}

public enum E_InGameRewardItemType
{
    eNone,
    eOneLineBomb_x1,
    eOneLineBomb_x2,
    e3x3Bomb_x1,
    e3x3Bomb_x2,
    eOneLineBombOr3x3Bomb_x1,
}

public enum E_RandomItemOpenState
{
    eNone,
    eRandomItemOpen,
    eRandomItemClose,
    eFinishItemOpenState,
}
#endregion

#region Tutorial (TutorialGroupData columns are parsed by name)
public enum E_TutorialType
{
    eExplantion,
    eImage,
    eMove,
    eButtonClick,
    eComplete,
}

public enum E_MatchType
{
    eTwoLine,
    eThreeLine,
    eT_Line,
    eFourLine,
    eFiveLine,
}

/// <summary>
/// The order differs from E_Direction, where eDown is 3 and eRight is 1. Casting a value between
/// the two enums turns eDown into eRight and eRight into eDown.
/// </summary>
public enum E_MoveDirectType
{
    eLeft,
    eDown,
    eRight,
    eUp,
}
#endregion

#region Image / Depth
// Image table code of an obstacle = eObstacle_Space + its *_Index + level (100N0100 + level, N = ob_N).
public enum E_ImageIndexSpaceType
{
    /// <summary>
    /// Example: a spider web (ob_3) at level 1 is 10000000 + 30100 + 1 = 10030101. Levels start at
    /// E_ObstacleLevel.eLv1 = 1.
    /// </summary>
    eObstacle_Space = 10000000,
}

public enum E_ImageIndexType
{
    eBlockingLow_Index = 10100,
    eBlockingHigth_Index = 20100,
    eSpider_Index = 30100,
    eTent_Index = 40100,
    eStarItem_Index = 50100,
    eIceFloor_Index = 60100,
    eBlockingInfection_Index = 70100,
    eBlockingMoveAble_Index = 80100,
    eFillFloor_Index = 90100,
    /// <summary>
    /// From N = 10 the index has six digits: 10000000 + 100100 + 1 = 10100101.
    /// </summary>
    eMoveItem_Index = 100100,
    eGoalInPoint_Index = 110100,
}

// NGUI sprite depths: tile-level obstacles under the jewels (depth 6), near ones over them.
public enum E_Depth
{
    eObstacleTileDepth = 2,
    eObstacleNearDepth = 8,
}

// Map "Depth" from which an obstacle sits in front of the jewel (and blocks it).
public enum E_ObstacleDepth
{
    eFright = 10,
}

public enum E_ObstacleLevel
{
    eLv1 = 1,
}
#endregion

#region Resource / Data
public enum eResFileType
{
    Prefab,
    Text,
    Texture,
    Sound,
    Effect,
}

public enum eRandomRewardType
{
    eGold,
    eItem,
}

// ItemGroup of the Item table.
public enum eItem
{
    eItem_Consume = 1,
}

public enum eAdmobType
{
    eNone,
    eReward,
    eInterstitial,
}

public enum eAdsGoldReceiptState
{
    eReceiptImpossible,
}

public enum eDeviceType
{
    eNone,
}
#endregion
