using UnityEngine;

// 보드 위 엔티티(타일, 보석, 장애물, 발사체)의 공통 베이스
public class CEntityBase : MonoBehaviour
{
    protected E_EntityKind m_eEntityKind;

    protected int m_nAreaIndex = 0;
    protected int m_nTileIndex = 0;
    protected int m_nOldAreaIndex = -1;
    protected int m_nOldTileIndex = -1;

    // 구역(9x9 블럭)의 위치 : 구역 단위 x, y (위쪽이 +y)
    protected int m_nAreaPositionX = 0;
    protected int m_nAreaPositionY = 0;

    protected bool m_bActive = false;

    // 메인 이미지 : 슬롯 프리팹의 "Sprite" 자식
    protected UISprite m_pMainSprite = null;

    #region 이동
    protected E_EntityMoveState m_eEntityMoveState = E_EntityMoveState.eNone;

    protected Vector3 m_vStart = Vector3.zero;
    protected Vector3 m_vTarget = Vector3.zero;
    protected Vector3 m_vDirect = Vector3.zero;
    protected float m_fMoveSpeed = 600;     // 합치기(교환과 같은 속도) : 속도를 정하지 않는 이동이 쓴다

    // 도착 유무 (이동 함수가 세팅, 사용하는 쪽이 해제)
    protected bool m_bArrid = false;

    // 시간 보간 이동
    protected float m_fLerpMoveTime = 0;
    protected float m_fNowLerpMoveTick = 0;

    // 직선 이동 : 지나가는 타일 (m_nXTile, m_nYTile), 방금 도착한 타일, 구역 안에 있는 동안 true
    protected int m_nXTile = 0;
    protected int m_nYTile = 0;
    protected int m_nArridTileIndex = -1;
    protected bool m_bUpdateCheck = true;
    #endregion

    public int AreaIndex
    {
        get { return m_nAreaIndex; }
    }

    public int TileIndex
    {
        get { return m_nTileIndex; }
    }

    public bool IsActive
    {
        get { return m_bActive; }
        set { m_bActive = value; }
    }

    public float MoveSpeed
    {
        get { return m_fMoveSpeed; }
        set { m_fMoveSpeed = value; }
    }

    protected virtual void Awake()
    {
        InitSprite();
    }

    protected void InitSprite()
    {
        Transform pSprite = transform.Find("Sprite");
        if (pSprite != null)
        {
            m_pMainSprite = pSprite.GetComponent<UISprite>();
        }
    }

    protected void SetItemImage(string strAtlasName, string strSpriteName, UISprite pSprite)
    {
        if (pSprite == null)
        {
            return;
        }
        pSprite.atlas = CResourceManager.Get.GetAtlas(strAtlasName);
        pSprite.spriteName = strSpriteName;
    }

    public void SetActiveImage(bool bActive)
    {
        if (m_pMainSprite != null)
        {
            m_pMainSprite.enabled = bActive;
        }
    }

    /// <summary>
    /// RoundToInt rounds to the nearest integer and sends .5 to the even neighbour: 0.4 gives 0,
    /// 1.5 gives 2, 2.5 gives 2.
    /// </summary>
    public void InitAreaPosition(Vector2 vAreaPosition)
    {
        m_nAreaPositionX = Mathf.RoundToInt(vAreaPosition.x);
        m_nAreaPositionY = Mathf.RoundToInt(vAreaPosition.y);
    }

    // 목표 해제 : 현재 위치에 멈춘다
    public void ResetTarget()
    {
        m_vStart = transform.localPosition;
        // z is dropped so moves compare positions in the board plane only.
        m_vStart.z = 0;
        m_vTarget = m_vStart;
        m_vDirect = Vector3.zero;
    }

    // m_vTarget 으로 m_vDirect 방향, m_fMoveSpeed 속도로 이동. 도착하면 목표에 맞추고 m_bArrid = true
    protected void Update_TargetMove()
    {
        // m_bArrid is true only on the arrival frame, because each move update clears it first.
        m_bArrid = false;

        Vector3 vMove = m_vDirect * Time.deltaTime * m_fMoveSpeed;

        Vector3 vPosition = transform.localPosition; vPosition.z = 0;
        Vector3 vDistance = m_vTarget - vPosition;

        // Snaps to the target when this frame's step would reach or pass it, so it never
        // overshoots. m_vDirect must be normalized or the speed scales with its length.
        if (vMove.magnitude >= vDistance.magnitude)
        {
            vMove = vDistance;
            m_bArrid = true;
        }

        transform.localPosition += vMove;
    }

    // m_vDirect 방향으로 계속 이동. 다음 타일 중심에 닿을 때마다 m_nArridTileIndex, m_bArrid = true
    // 구역(9x9) 밖으로 나가면 m_bUpdateCheck = false
    protected void Update_DirectMove()
    {
        m_bArrid = false;
        if (m_bUpdateCheck == false)
        {
            return;
        }

        transform.localPosition += m_vDirect * Time.deltaTime * m_fMoveSpeed;

        float fTileSize = CMapInfoManager.Get.TileSize;
        // Only one tile boundary is handled per frame. m_vStart advances exactly one tile, so
        // leftover distance counts toward the next tile: with size 100 and 130 moved, 30 remains.
        Vector3 vMoved = transform.localPosition - m_vStart; vMoved.z = 0;
        if (vMoved.magnitude < fTileSize)
        {
            return;
        }
        m_vStart += m_vDirect * fTileSize;

        // 타일 줄 번호는 아래로 증가
        int nX = m_nXTile + Mathf.RoundToInt(m_vDirect.x);
        int nY = m_nYTile - Mathf.RoundToInt(m_vDirect.y);
        int nLength = CMapInfoManager.Get.TileLength;
        // Leaving the square board stops further updates until m_bUpdateCheck is set again. Index
        // = row × length + column; length 9, column 2, row 3 gives 29.
        if (nX < 0 || nX >= nLength || nY < 0 || nY >= nLength)
        {
            m_bUpdateCheck = false;
            return;
        }

        m_nXTile = nX;
        m_nYTile = nY;
        m_nArridTileIndex = nY * nLength + nX;
        m_bArrid = true;
    }

    // m_fLerpMoveTime 동안 m_vStart -> m_vTarget 보간 이동. 끝나면 m_bArrid = true
    protected void Update_TargetLerpTimeMove()
    {
        m_bArrid = false;

        m_fNowLerpMoveTick += Time.deltaTime;
        float fRate = 1f;
        // A zero or negative duration finishes at once instead of dividing by zero.
        if (m_fLerpMoveTime > 0)
        {
            fRate = m_fNowLerpMoveTick / m_fLerpMoveTime;
        }
        if (fRate >= 1f)
        {
            fRate = 1f;
            m_bArrid = true;
        }

        Vector3 vPosition = Vector3.Lerp(m_vStart, m_vTarget, fRate);
        // Keeps the transform's current z, so only x and y are interpolated.
        vPosition.z = transform.localPosition.z;
        transform.localPosition = vPosition;
    }
}
