/*
 * Drives one stage button on the lobby map. SetLobbyStageSlotInfo binds it to a lobby, a stage
 * number and a node index, then looks up the stage's quest data and the player's saved record for
 * that stage. SetStageInfo, also reached through ResetLobbySlot, re-reads that record and redraws
 * the target icon, stars, clear or playable marker and treasure chest in a fixed order.
 * SetTreasure is the drawing step that also decides whether the slot acts as a normal stage or a
 * reward stage. A click is dropped on multi-touch, and in a live build it is also dropped when the
 * previous stage is not cleared; otherwise it opens either the lobby's stage start popup or the
 * reward popup. Unlocking always depends on the record for stage number minus one.
 */
using UnityEngine;
using UnityEngine.UI;

//---------------------------
//2018-07-25 추가. 
public sealed class CUILobbyStageSlot : MonoBehaviour
{
    /// <summary>
    /// SetTreasure sets this state and OnClickStageStart reads it to choose which popup a click
    /// opens; Initialize puts it back to eNone.
    /// </summary>
    public enum E_RewardRandomItemStage
    {
        eNone = -1,             //값 설정 전 초기화
        eNormalStage = 0,         //일묜 스테이지(보상 items) - 싱글스타팝업 오픈
        eRandomItemStage = 1,     //보상stage - Star 보상 창 팝업 오픈.
    }

    //UI 오브젝트들
    [SerializeField]
    private GameObject      m_objTreasure;          //보물상자

    //사실 굳이 찾지 않아도 된다. 다만 이 오브젝트가 GameObject인 이유는 수정이 쉽게 하기 위해서.
    [SerializeField]
    private GameObject      m_objClearStateIcon;

    /// <summary>
    /// SetStarImage always shows star 0, then turns on stars 1 up to n for a grade of n.
    /// </summary>
    [SerializeField]
    private GameObject      m_objStar_0;            //별 0, 1, 2, 3개
    [SerializeField]
    private GameObject      m_objStar_1;
    [SerializeField]
    private GameObject      m_objStar_2;
    [SerializeField]
    private GameObject      m_objStar_3;

    //스테이지 슬롯이 재사용되는 일은 없으며, 1개의 존재로서 GameObject 에 포함되고 있는 상황. ~= 스테이지 번호
    //이 1개는 클라이언트 스테이지에 따라서 변수 값을 지정하게 되게 한다.
    [SerializeField]
    private CUILobby        m_mainParent;           //슬롯을 클릭 시 팝업이 떠야하기 때문에.
    /// <summary>
    /// SetLobbyStageSlotInfo adds OnClickStageStart to this button's onClick, but only when a lobby
    /// is given.
    /// </summary>
    [SerializeField]
    private UIButton        m_btnStage;
    [SerializeField]
    private UILabel         m_labelStageNumber;

    /// <summary>
    /// SetTargetImage fills this sprite's atlas and sprite name from the image table row chosen by
    /// GetImageIndex.
    /// </summary>
    [SerializeField]
    private UISprite        m_spriteTargetIcon;     //2021-06-03 UIButton -> UiSprite + TweenAlpha
    
    
    //get, set은 하지 않고 public으로 노출시켜 변수 값을 바로 설정할 수 있게함.
    [SerializeField]
    public int              m_StageNumber;          //스테이지 번호
    
    
    /// <summary>
    /// Stored as given by SetLobbyStageSlotInfo.
    /// </summary>
    [SerializeField]                                //2021-05-31
    public int              m_nodeIndex;
    

    /// <summary>
    /// Initialize sets this to true, and SetTreasure sets it to false only on reward stages.
    /// </summary>
    [SerializeField]
    private bool            m_checkRewardItem;
    /// <summary>
    /// Looked up by stage number in SetLobbyStageSlotInfo. GetImageIndex and SetStageClearTerms
    /// read QuestCondition from it directly, so SetLobbyStageSlotInfo must run before SetStageInfo
    /// or ResetLobbySlot.
    /// </summary>
    [SerializeField]
    private CQuestData      m_questData;

    /// <summary>
    /// Stays eNone until SetTreasure runs with a non-null stage record.
    /// </summary>
    [SerializeField]
    private E_RewardRandomItemStage m_RewardStageState;

    //2021-08-20
    [SerializeField]
    private TweenAlpha      m_tweenAlphaPlayState;

    //------------
    private StageInfo        m_stageInfo;

    /// <summary>
    /// Awake, Start and Update do nothing; all setup happens when the lobby calls
    /// SetLobbyStageSlotInfo.
    /// </summary>
    void Awake()
    {
    }
    // Start is called before the first frame update
    void Start()
    {
    }
    void Update()
    {
        
    }
    /// <summary>
    /// Clears the label, resets both reward fields and drops the cached record, so a slot that is
    /// bound again starts from nothing rather than from its previous stage.
    /// </summary>
    public void Initialize()        //초기화
    {
        InitializeText();
        m_checkRewardItem = true;
        m_RewardStageState = E_RewardRandomItemStage.eNone;

        m_stageInfo = null;
    }
    void InitializeText()
    {
        m_labelStageNumber.text = string.Empty;
    }
    /// <summary>
    /// Redraws from the current player record without binding the lobby, number or click handler
    /// again.
    /// </summary>
    public void ResetLobbySlot()
    {
        SetStageInfo();
    }
    /// <summary>
    /// Call order matters here: Initialize first, then the stored fields, then the lookups, and the
    /// drawing only at the end, because every drawing step reads m_StageNumber, m_questData and
    /// m_stageInfo.
    /// </summary>
    public void SetLobbyStageSlotInfo(CUILobby pParent, int nIndex, int nNodeIndex)
    {
        Initialize();//우선 조각조각을 만들어줄건데

        m_mainParent = pParent;
        m_StageNumber = nIndex;  
        m_nodeIndex = nNodeIndex;

        // The quest data is keyed by the same stage number that the player record uses.
        m_questData = CMapInfoManager.Get.GetQuestData(m_StageNumber);


        // SetStageInfo fetches this record again a few lines below, so this first read only
        // matters to code that runs before that call.
        m_stageInfo = CGameDataManager.Get.PlayerInfo.FindStage(m_StageNumber);
        //2021-05-31
        if (m_StageNumber == 11)
        {
            // This extra logging fires only for stage number 11, and it reads m_questData, so
            // quest data must exist for that stage.
            Debug.LogError("m_StageNumber = " + m_StageNumber);
            Debug.LogError("m_questData.QuestCondition = " + m_questData.QuestCondition);
        }

        // With no lobby, the label text, click handler and drawing are all skipped, and the slot
        // keeps the blank state that Initialize left.
        if (m_mainParent != null)
        {
            // The label shows the raw stage number passed in, for example 12 for stage 12.
            m_labelStageNumber.text = nIndex.ToString();
            //해당 버튼에 달린 NGUI 스크립트에서 해당 함수로 가서 확인해라 라는 것.
            //'버튼이 작동되면'오른쪽 함수를 작동시켜라.
            //함수를 호출시키는 넘어 선다,넘어 왔다, new Callback
            //콜백을 만들면 EventDelegate로 들어 간다.
            EventDelegate.Add(m_btnStage.onClick, new EventDelegate.Callback(OnClickStageStart));

            // This is the first full draw. Later refreshes go through ResetLobbySlot or
            // SetStageInfo directly.
            SetStageInfo();
        }
        else //로비가 없으면 이 조각은 만들어질까?
             //안만들어진다. 로비는 있긴 있지만 로그와 함께 둬서 알려준다.
        {
            Debug.LogError("m_mainParent == null");
        }
    }
    /// <summary>
    /// The player record is fetched again first because every following step reads m_stageInfo.
    /// SetTreasure runs last and sets m_RewardStageState, which later clicks depend on.
    /// </summary>
    public void SetStageInfo()      //플레이어가 스테이지 정보를 클릭하려 하는데 이 정보가 아까는(이전 스테이지때) 있었는데 지금은 없다.
                                    //플레이어 정보가 스테이지를 통과하기 전 정보가 아직 맞춰지기 전임.
    {
        // Refreshing here picks up a stage that was cleared since the slot was bound.
        m_stageInfo = CGameDataManager.Get.PlayerInfo.FindStage(m_StageNumber); //플레이어 정보부터 새로고침
        SetTargetIcon();
        SetStarImage();
        SetStageClearTerms();
        SetClearStateIcon();
        SetTreasure();

    }
    /// <summary>
    /// The icon is only drawn when a player record exists for this stage, even though the image
    /// choice itself comes from the quest data.
    /// </summary>
    public void SetTargetIcon()
    {
        if (m_stageInfo != null)
        {
            SetTargetImage();
        }
        else
        {
            Debug.LogError("m_stageInfo == null");
        }
    }
    void SetTargetImage() //이미지를 이미지 테이블에서 가져온다.
    {
        // When GetImageIndex falls through to 0, that 0 is still passed to the table as a key.
        DImage pDImage = CDataScriptManager.Get.ImageTable.GetData(GetImageIndex());   //Sprite = Atlas + FileName
        if (pDImage != null)
        {
            SetItemImage(pDImage.AtlasName, pDImage.FileName, m_spriteTargetIcon);
        }
        else
        {
            // When no image row is found for the key, the sprite keeps whatever atlas and sprite
            // name it had before.
            Debug.LogError("pDImage != null");
        }
    }
    /// <summary>
    /// Fetches the atlas by name from the resource manager and assigns it, then sets the sprite
    /// name on the given sprite. The atlas name, sprite name and target sprite are all supplied by
    /// the caller.
    /// </summary>
    public void SetItemImage(string filePath, string fileName, UISprite pSprite)
    {
        pSprite.atlas = CResourceManager.Get.GetAtlas(filePath);
        pSprite.spriteName = fileName;
    }
    /// <summary>
    /// Picks an image table key from the quest condition. eScore always gives one fixed key.
    /// eEntityDestroy uses the kind of the first destroy-list entry. eObstacleMove and
    /// eObstacleDestroy both use TargetEntityObjType through the same mapping. Any other condition,
    /// or a kind not listed, returns 0. For example, eEntityDestroy with eJewel_3 first gives
    /// 10000103.
    /// </summary>
    public int GetImageIndex()     //퀘스트 타입을 맞이해서 그 일에 맞는 이미지 인덱스가 되는 값을 넘겨줘야 한다.
    {
        int nImageIndex = 0;         //값을 넘겨주기 위해 가져다 놓는 곳
        if (m_questData.QuestCondition == E_QuestCondition.eScore) //퀘스트 곤듀션이 스코어 랑 같다면
        {
            // Both branches of this inner switch give the same key, so an eScore quest always maps
            // to 10200101.
            switch (m_questData.QuestCondition)
            {
                case E_QuestCondition.eScore:
                    nImageIndex = 10200101;
                    break;
                default:
                    nImageIndex = 10200101;
                    break;
            }
        }
        else if (m_questData.QuestCondition == E_QuestCondition.eEntityDestroy)
        {                                   //여기는 젬, 아이템. 아이템도 젬처럼 부숴야 했을 때 나온다.
            // Only entry 0 of the destroy list is read, so the list needs at least one entry, and
            // any later targets do not affect the icon.
            switch (m_questData.EntityDestroyListInfo[0].Destroykind) //0번쨰 방에 있는   파괴리스트가 종류임.
            {
                case E_EntityDestroyKind.eJewel_1:
                    nImageIndex = 10000101;
                    break;
                case E_EntityDestroyKind.eJewel_2:
                    nImageIndex = 10000102;
                    break;
                case E_EntityDestroyKind.eJewel_3:
                    nImageIndex = 10000103;
                    break;
                case E_EntityDestroyKind.eJewel_4:
                    nImageIndex = 10000104;
                    break;
                case E_EntityDestroyKind.eJewel_5:
                    nImageIndex = 10000105;
                    break;
                case E_EntityDestroyKind.eJewel_6:
                    nImageIndex = 10000106;
                    break;
                case E_EntityDestroyKind.eHorizontalBomb:
                    nImageIndex = 10000207;
                    break;
                case E_EntityDestroyKind.eVerticalBomb:
                    nImageIndex = 10000307;
                    break;
                case E_EntityDestroyKind.e3x3Bomb:
                    nImageIndex = 10000407;
                    break;
                case E_EntityDestroyKind.eSuperBomb:
                    nImageIndex = 10000501;
                    break;
                case E_EntityDestroyKind.eFlyingBomb:
                    nImageIndex = 10000601;
                    break;
            }
        }
        else if (m_questData.QuestCondition == E_QuestCondition.eObstacleMove)//장애물 이면 아래로 들어와라
        {                                         
            // This mapping must match the eObstacleDestroy switch below case by case; otherwise
            // the same target would show different icons depending on the quest condition.
            switch (m_questData.TargetEntityObjType)
            {
                case E_EntityObjectType.eJewel_1:
                    nImageIndex = 10000101;
                    break;
                case E_EntityObjectType.eJewel_2:
                    nImageIndex = 10000102;
                    break;
                case E_EntityObjectType.eJewel_3:
                    nImageIndex = 10000103;
                    break;
                case E_EntityObjectType.eJewel_4:
                    nImageIndex = 10000104;
                    break;
                case E_EntityObjectType.eJewel_5:
                    nImageIndex = 10000105;
                    break;
                case E_EntityObjectType.eJewel_6:
                    nImageIndex = 10000106;
                    break;
                case E_EntityObjectType.eJewel_H1:
                    nImageIndex = 10000201;
                    break;
                case E_EntityObjectType.eJewel_H2:
                    nImageIndex = 10000202;
                    break;
                case E_EntityObjectType.eJewel_H3:
                    nImageIndex = 10000203;
                    break;
                case E_EntityObjectType.eJewel_H4:
                    nImageIndex = 10000204;
                    break;
                case E_EntityObjectType.eJewel_H5:
                    nImageIndex = 10000205;
                    break;
                case E_EntityObjectType.eJewel_H6:
                    nImageIndex = 10000206;
                    break;
                case E_EntityObjectType.eJewel_V1:
                    nImageIndex = 10000301;
                    break;
                case E_EntityObjectType.eJewel_V2:
                    nImageIndex = 10000302;
                    break;
                case E_EntityObjectType.eJewel_V3:
                    nImageIndex = 10000303;
                    break;
                case E_EntityObjectType.eJewel_V4:
                    nImageIndex = 10000304;
                    break;
                case E_EntityObjectType.eJewel_V5:
                    nImageIndex = 10000305;
                    break;
                case E_EntityObjectType.eJewel_V6:
                    nImageIndex = 10000306;
                    break;
                case E_EntityObjectType.eJewel_B1:
                    nImageIndex = 10000401;
                    break;
                case E_EntityObjectType.eJewel_B2:
                    nImageIndex = 10000402;
                    break;
                case E_EntityObjectType.eJewel_B3:
                    nImageIndex = 10000403;
                    break;
                case E_EntityObjectType.eJewel_B4:
                    nImageIndex = 10000404;
                    break;
                case E_EntityObjectType.eJewel_B5:
                    nImageIndex = 10000405;
                    break;
                case E_EntityObjectType.eJewel_B6:
                    nImageIndex = 10000406;
                    break;
                case E_EntityObjectType.eJewel_SB:
                    nImageIndex = 10000501;
                    break;
                case E_EntityObjectType.eTargetBomb:
                    nImageIndex = 10000601;
                    break;
                case E_EntityObjectType.eLowFloor:
                    nImageIndex = 10010101;
                    break;
                case E_EntityObjectType.eBlockingFloor:
                    nImageIndex = 10020101;
                    break;

                case E_EntityObjectType.eSpiderWeb:
                    nImageIndex = 10030101;
                    break;

                case E_EntityObjectType.eHigthTent:
                    nImageIndex = 10040101;
                    break;

                case E_EntityObjectType.eStarItem:
                    nImageIndex = 10050100;
                    break;

                case E_EntityObjectType.eInfectionIceFloor:
                    nImageIndex = 10010100;
                    break;

                case E_EntityObjectType.eInfectionBlockingFloor:
                    nImageIndex = 10070100;
                    break;

                case E_EntityObjectType.eBlockingMoveAbleStone:
                    nImageIndex = 10080100;
                    break;

                case E_EntityObjectType.eFillFloor:
                    nImageIndex = 10090100;
                    break;

                case E_EntityObjectType.eMovingItem:
                    nImageIndex = 10100100;
                    break;

                case E_EntityObjectType.eGoalInPoint:
                    nImageIndex = 10110100;
                    break;
            }
        }
        else if (m_questData.QuestCondition == E_QuestCondition.eObstacleDestroy)
        { 
            // This is the same mapping as the eObstacleMove branch above. For example, eSpiderWeb
            // gives 10030101 in both.
            switch (m_questData.TargetEntityObjType)
            {
                case E_EntityObjectType.eJewel_1:
                    nImageIndex = 10000101;
                    break;
                case E_EntityObjectType.eJewel_2:
                    nImageIndex = 10000102;
                    break;
                case E_EntityObjectType.eJewel_3:
                    nImageIndex = 10000103;
                    break;
                case E_EntityObjectType.eJewel_4:
                    nImageIndex = 10000104;
                    break;
                case E_EntityObjectType.eJewel_5:
                    nImageIndex = 10000105;
                    break;
                case E_EntityObjectType.eJewel_6:
                    nImageIndex = 10000106;
                    break;
                case E_EntityObjectType.eJewel_H1:
                    nImageIndex = 10000201;
                    break;
                case E_EntityObjectType.eJewel_H2:
                    nImageIndex = 10000202;
                    break;
                case E_EntityObjectType.eJewel_H3:
                    nImageIndex = 10000203;
                    break;
                case E_EntityObjectType.eJewel_H4:
                    nImageIndex = 10000204;
                    break;
                case E_EntityObjectType.eJewel_H5:
                    nImageIndex = 10000205;
                    break;
                case E_EntityObjectType.eJewel_H6:
                    nImageIndex = 10000206;
                    break;
                case E_EntityObjectType.eJewel_V1:
                    nImageIndex = 10000301;
                    break;
                case E_EntityObjectType.eJewel_V2:
                    nImageIndex = 10000302;
                    break;
                case E_EntityObjectType.eJewel_V3:
                    nImageIndex = 10000303;
                    break;
                case E_EntityObjectType.eJewel_V4:
                    nImageIndex = 10000304;
                    break;
                case E_EntityObjectType.eJewel_V5:
                    nImageIndex = 10000305;
                    break;
                case E_EntityObjectType.eJewel_V6:
                    nImageIndex = 10000306;
                    break;
                case E_EntityObjectType.eJewel_B1:
                    nImageIndex = 10000401;
                    break;
                case E_EntityObjectType.eJewel_B2:
                    nImageIndex = 10000402;
                    break;
                case E_EntityObjectType.eJewel_B3:
                    nImageIndex = 10000403;
                    break;
                case E_EntityObjectType.eJewel_B4:
                    nImageIndex = 10000404;
                    break;
                case E_EntityObjectType.eJewel_B5:
                    nImageIndex = 10000405;
                    break;
                case E_EntityObjectType.eJewel_B6:
                    nImageIndex = 10000406;
                    break;
                case E_EntityObjectType.eJewel_SB:
                    nImageIndex = 10000501;
                    break;
                case E_EntityObjectType.eTargetBomb:
                    nImageIndex = 10000601;
                    break;
                case E_EntityObjectType.eLowFloor:
                    nImageIndex = 10010101;
                    break;
                case E_EntityObjectType.eBlockingFloor:
                    nImageIndex = 10020101;
                    break;

                case E_EntityObjectType.eSpiderWeb:
                    nImageIndex = 10030101;
                    break;

                case E_EntityObjectType.eHigthTent:
                    nImageIndex = 10040101;
                    break;

                case E_EntityObjectType.eStarItem:
                    nImageIndex = 10050100;
                    break;

                case E_EntityObjectType.eInfectionIceFloor:
                    nImageIndex = 10010100;
                    break;

                case E_EntityObjectType.eInfectionBlockingFloor:
                    nImageIndex = 10070100;
                    break;

                case E_EntityObjectType.eBlockingMoveAbleStone:
                    nImageIndex = 10080100;
                    break;

                case E_EntityObjectType.eFillFloor:
                    nImageIndex = 10090100;
                    break;

                case E_EntityObjectType.eMovingItem:
                    nImageIndex = 10100100;
                    break;

                case E_EntityObjectType.eGoalInPoint:
                    nImageIndex = 10110100;
                    break;
            }
        }

        //2021-05_31
        if (m_StageNumber == 11)
            Debug.LogWarning("nImageIndex : "+ nImageIndex);

        // Returns 0 when no branch or case matched.
        return nImageIndex;      //값 반환
    }
    /// <summary>
    /// All four star objects are reset first so a redraw never keeps stars from an earlier grade.
    /// For example, grade 2 leaves stars 0, 1 and 2 on; grade 0, or any value above 3, leaves only
    /// star 0.
    /// </summary>
    public void SetStarImage()
    {
        NGUITools.SetActive(m_objStar_0, true);
        NGUITools.SetActive(m_objStar_1, false);
        NGUITools.SetActive(m_objStar_2, false);
        NGUITools.SetActive(m_objStar_3, false);

        // With no record the slot shows just star 0 and logs an error.
        if (m_stageInfo != null)
        {
            switch (m_stageInfo.StageGrid)
            {
                //통과는 하지만 별이 없으면 아무 것도 하지 않는다.
                case 1:
                    NGUITools.SetActive(m_objStar_1, true);
                    break;
                case 2:
                    NGUITools.SetActive(m_objStar_1, true);
                    NGUITools.SetActive(m_objStar_2, true);
                    break;
                case 3:
                    NGUITools.SetActive(m_objStar_1, true);
                    NGUITools.SetActive(m_objStar_2, true);
                    NGUITools.SetActive(m_objStar_3, true);
                    break;
            }
        }
        else
        {
            Debug.LogError("m_stageInfo == null");
        }
    }
    /// <summary>
    /// Each quest condition case leaves the slot unchanged, so the only visible effect is the error
    /// log when the record is missing. It still reads m_questData.QuestCondition.
    /// </summary>
    public void SetStageClearTerms()
    {
        if (m_stageInfo != null)
        {
            switch (m_questData.QuestCondition)
            {
                case E_QuestCondition.eScore:
                    break;
                case E_QuestCondition.eEntityDestroy:
                    break;
                case E_QuestCondition.eObstacleDestroy:
                    break;
                case E_QuestCondition.eObstacleMove:
                    break;
            }
        }
        else
        {
            Debug.LogError("m_stageInfo == null");
        }
    }
    /// <summary>
    /// Starts from a white label, a hidden icon and a stopped tween. A cleared stage shows the icon
    /// without a pulse. Stage 1, or a stage whose previous stage is cleared, shows the icon with
    /// the pulsing tween. Otherwise the label turns grey.
    /// </summary>
    public void SetClearStateIcon()             //있는 조건안에서 structure로 나뉨.
                                                //스테이지 이동시켜주기 -> 현재 n스테이지이므로 확인하여 이동시켜줌.
    {
        // The reset is needed because SetStageInfo redraws the same slot many times, and each
        // redraw must undo the previous marker state.
        m_labelStageNumber.color = new Color(1f, 1f, 1f);
        NGUITools.SetActive(m_objClearStateIcon, false);
        ReSetTweenAlphaPlayState(false);

        if (m_stageInfo != null)
        {
            if (m_stageInfo.CompletionState)   //스테이지가 클리어되면 플레이어창에 true 값을 줘야함.
            {                                  //그리고 m_stageinfo에 CompletionState을 통해 들어오는 값이 Ture이면
                NGUITools.SetActive(m_objClearStateIcon, true);
                // A cleared stage keeps the icon steady, which separates it from the next playable
                // stage that pulses.
                ReSetTweenAlphaPlayState(false);
            }
            else if( m_StageNumber == 1 ) //스테이지 1이면
            {
                // Stage 1 has no previous stage to check, so it counts as playable as soon as it
                // is not cleared, matching CheckStagePlay.
                NGUITools.SetActive(m_objClearStateIcon, true);
                ReSetTweenAlphaPlayState(true);
            }
            else
            {
                // Looks up the stage one below this one. For example, stage 7 unlocks only when
                // stage 6's CompletionState is true.
                StageInfo beforeStageInfo = CGameDataManager.Get.PlayerInfo.FindStage( m_StageNumber - 1);
                if(beforeStageInfo != null)
                {
                    if(beforeStageInfo.CompletionState)
                    {
                        NGUITools.SetActive(m_objClearStateIcon, true);
                        ReSetTweenAlphaPlayState(true);
                    }
                    else
                    {
                        // Half-grey marks a locked stage; the icon stays hidden from the reset
                        // above.
                        m_labelStageNumber.color = new Color(0.5f,0.5f,0.5f);
                    }
                }
                else
                {
                    // With no record for the previous stage, the slot keeps the reset look: a
                    // white label and no icon.
                    Debug.LogError("beforeStageInfo == null");
                }
            }
            //if  statement over.
        }
        else
        {
            Debug.LogError("m_stageInfo == null");
        }
    }
    /// <summary>
    /// Every fifth stage number (5, 10, 15 and so on) becomes a reward stage. Both inner branches
    /// show the chest whenever the reward has not been used, whatever the completion state. For
    /// example, stage 10 cleared with its reward unused shows the chest, and a click then goes to
    /// the reward popup.
    /// </summary>
    public void SetTreasure()       //보물상자 오픈까지는 이 곳에서 한다.
    {
        // Hiding the chest first means a reward stage whose reward is already used ends with the
        // chest hidden.
        NGUITools.SetActive(m_objTreasure, false); //상자를 숨긴 상태로 시작함.


        //보물상자 관련 정보는 하드 코딩
        if (m_stageInfo != null)        //스테이지 정보가 있는 경우.
        {
            if (m_StageNumber % 5 == 0) //스테이지가 5의 배수일 때 
            {
                // Non-reward stages keep the true value set by Initialize.
                m_checkRewardItem = false;
                m_RewardStageState = E_RewardRandomItemStage.eRandomItemStage;
                if (m_stageInfo.CompletionState && !m_stageInfo.RandonRewardItemState)  //스테이지 완료 && 보상 사용하지 않은 상태
                {
                    NGUITools.SetActive(m_objTreasure, true);                           //상자 상태를 오픈 상태로 바꾼다.
                }
                else if (!m_stageInfo.CompletionState && !m_stageInfo.RandonRewardItemState)//스테이지 완료는 안됨 && 보상 사용하지 않은 상태
                {
                    NGUITools.SetActive(m_objTreasure, true);                               //상자 보이기.
                }
            }
            else
            {
                // Non-multiples of 5, for example stage 12, always open the normal start popup on
                // click.
                m_RewardStageState = E_RewardRandomItemStage.eNormalStage;
                NGUITools.SetActive(m_objTreasure, false);
            }
        }
        else
        {
            // With no record, m_RewardStageState is left as it was, which is eNone right after
            // binding, so a click then opens nothing.
            Debug.LogError("m_stageInfo == null");
        }
    }

    //alpha 애니메이션 동작 시 reset 동작

    public void ReSetTweenAlphaPlayState(bool bCheck)
    {
        // The TweenAlpha is fetched from m_tweenAlphaPlayState's object on each line. When true,
        // the tween is enabled, runs from 0.3 to 1, is played forward and then reset to its start.
        if (bCheck)
        {
            m_tweenAlphaPlayState.gameObject.GetComponent<TweenAlpha>().enabled = bCheck;
            m_tweenAlphaPlayState.gameObject.GetComponent<TweenAlpha>().from = 0.3f;
            m_tweenAlphaPlayState.gameObject.GetComponent<TweenAlpha>().to = 1f;
            m_tweenAlphaPlayState.gameObject.GetComponent<TweenAlpha>().PlayForward();
            m_tweenAlphaPlayState.gameObject.GetComponent<TweenAlpha>().ResetToBeginning();
        }
        else
        {
            // When false, the tween is disabled and both ends are set to 1.
            m_tweenAlphaPlayState.gameObject.GetComponent<TweenAlpha>().enabled = bCheck;
            m_tweenAlphaPlayState.gameObject.GetComponent<TweenAlpha>().from = 1f;
            m_tweenAlphaPlayState.gameObject.GetComponent<TweenAlpha>().to = 1f;

        }
    }



   
    //---------------------------------------------------------

    public bool CheckStagePlay()
    {
        // Stage 1 is always playable. Any other stage needs a record for the previous stage with
        // CompletionState true. A missing previous record logs an error and returns false, the
        // same as a locked stage.
        bool bCheck = false;
        if( m_StageNumber == 1)
        {
            bCheck = true;
        }
        else
        {
            StageInfo beforeStageInfo = CGameDataManager.Get.PlayerInfo.FindStage(m_StageNumber - 1);
            if (beforeStageInfo != null)
            {
                if(beforeStageInfo.CompletionState)
                {
                    bCheck = true;
                }
                else
                {

                }
            }
            else
            {
                Debug.LogError("beforeStageInfo == null");
            }
        }

        return bCheck;
    }
    public void OnClickStageStart() //여기는 버튼이 있으니 클릭이 가능.
    {
        Debug.Log("OnClickStageStart()");
        // A click made while more than one finger is touching the screen is ignored.
        if (Input.touchCount > 1)
        {
            return;
        }

        // The unlock check only blocks clicks when the live-build flag is set; otherwise any stage
        // with a lobby can be opened.
        if (CAdmobManager.Get.m_bIsLiveBuild && !CheckStagePlay())
        {
            return;
        }
        if (m_mainParent != null)   //로비가 있는가?.
        {
            // The selection is recorded in the shared game data before any popup opens, even when
            // the reward state later leads to no popup.
            CGameDataManager.Get.CheckStageFirstSelect = true;
            CGameDataManager.Get.LastSelectStage = m_StageNumber;

            Debug.Log("CGameDataManager.Get.LastSelectStage : " + CGameDataManager.Get.LastSelectStage);
            Debug.Log("m_StageNumber : " + m_StageNumber);

            //로비가 있는 경우
            //현재 팝업을 실행시키는 부분을 확인.
            switch (m_RewardStageState)
            {
                
                // Normal stages always go to the lobby's start popup for this stage number.
                case E_RewardRandomItemStage.eNormalStage:      //스테이지별로 타입이 다름
                    m_mainParent.SetStageStartPopup(m_StageNumber); //각 이 곳으로 호출이 오면 팝업을 열어준다.
                    break;

                // A reward stage whose reward is already used opens the normal start popup. A
                // cleared stage with its reward unused opens the reward popup. A stage not yet
                // cleared also opens the normal start popup.
                case E_RewardRandomItemStage.eRandomItemStage:
                    if (m_stageInfo != null)
                    {
                        if(m_stageInfo.RandonRewardItemState)
                        {
                            m_mainParent.SetStageStartPopup(m_StageNumber);
                        }
                        else if(m_stageInfo.CompletionState)
                        {
                            // The reward stage number is stored in the game data before the state
                            // change that opens the reward popup.
                            CGameDataManager.Get.SelectRewardStage = m_StageNumber;
                            CStateManager.Get.InState(E_PositionState.eRewardRandomItemPopup, E_PositionState.eNone, true);
                        }
                        else
                        {
                            m_mainParent.SetStageStartPopup(m_StageNumber);
                        }
                    }
                    else
                    {
                        Debug.LogError("m_stageInfo == null");
                    }
                    break;
                 
                // eNone, left when no record existed during drawing, falls here and the click does
                // nothing beyond the selection already recorded.
                default:
                    break;
            }
        }
        else
        {
            Debug.LogError("m_mainParent == null");
        }
    }//Onclickstagestart.

}
