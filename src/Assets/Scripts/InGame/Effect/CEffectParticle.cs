/*
 * Animates one piece of a CEffectEntity. Each frame it flies along a direction that blends from a
 * start vector to an end vector, at a speed that starts high, falls away and later climbs again.
 * Meanwhile its child sprite spins with slowing speed for a short time. After m_fLifeTime seconds
 * it stops and calls the parent's EndLife once; the parent's Reset restarts it from its saved
 * local position with a freshly jittered end direction. InitSprite picks its image from the image
 * table by object type, direction and level.
 */
using UnityEngine;

[System.Serializable]
public class CEffectParticle : MonoBehaviour
{
    public float m_fLifeTime = 3.0f;
    private CEffectEntity m_pParent = null;
    private bool m_bPlay;
    private float m_fLifeTick;

    public float m_fFirstSpeed = 100.0f;
    [SerializeField]
    private Vector3 m_vLocalPosition = new Vector3(0f, 0f, 0f);
    private float m_fFirstDownSpeed;
    public float m_fFirstSpeedDownLerpTime = 0.5f;
    private float m_fFirstSpeedDownLerpTick;
    public float m_fMoveSpeedUpTime = 1f;
    public float m_fAddMoveSpeed = 10.0f;
    private float m_fMoveSpeedUpTick;
    private float m_fAddMoveSpeedTick;
    //Image Rotation
    public bool m_bRotate = true;
    private UISprite m_pSprite = null;
    public E_RotateDirection m_eImageRotateDirection = E_RotateDirection.eClockWise;
    public float m_fImageRotateLerpTime = 0.3f;
    public float m_fImageRotationSpeed = 1000f;
    private float m_fImageRotateLerpTick;
    private float m_fSlowDownTick;

    //Move
    public Vector3 m_vStartMoveDirection = Vector3.up;
    public Vector3 m_vEndMoveDirection = Vector3.up;
    private float m_fEndMoveDirectionX;   // the end direction's x before each reset's random offset
    public float m_fDirectionLerpTime = 1.0f;
    private float m_fDirectionLerpTick;
    private Vector3 m_vLerpMoveDirection = Vector3.zero;
    public float m_fMoveSpeed = 10f;
    private bool m_bLerpPlay = true;
    private bool m_bImageRotate = true;

    private void Awake()
    {
        // The particle must be a direct child of a CEffectEntity and have a child named "Sprite";
        // both references are kept for its whole life.
        m_pParent = transform.parent.GetComponent<CEffectEntity>();
        // Saved so every Reset can put the particle back where it was placed in the scene.
        m_vLocalPosition = transform.localPosition;
        m_fEndMoveDirectionX = m_vEndMoveDirection.x;
        m_pSprite = transform.Find("Sprite").GetComponent<UISprite>();

        if(m_pSprite == null)
        {
            Debug.LogError("m_pSprite == null");
            m_bImageRotate = false;
        }

    }

    void Start()
    {
        m_vStartMoveDirection.Normalize();
        m_vEndMoveDirection.Normalize();

        m_bPlay = true;
        m_fFirstDownSpeed = m_fFirstSpeed;
    }

    public void Reset()
    {
        m_bPlay = true;
        m_bLerpPlay = true;
        m_bImageRotate = true;

        m_fLifeTick = 0f;
        m_fFirstDownSpeed = m_fFirstSpeed;
        m_fFirstSpeedDownLerpTick = 0f;
        m_fImageRotateLerpTick = 0f;
        m_fSlowDownTick = 0f;
        m_fDirectionLerpTick = 0f;
        m_fMoveSpeedUpTick = 0f;
        m_fAddMoveSpeedTick = 0f;

        m_vLerpMoveDirection = Vector3.zero;

        transform.localPosition = m_vLocalPosition;

        if(m_pSprite != null)
        {
            SetRotateImage(Vector3.zero);
        }

        // The offset is applied to the saved x each time, so repeated resets do not drift; a saved
        // x of 0 gives an end x anywhere in -0.15 to 0.15.
        m_vEndMoveDirection.x = m_fEndMoveDirectionX + Random.Range(-0.15f, 0.15f);
    }

    void SetRotateImage(Vector3 vRotate)
    {
        m_pSprite.transform.rotation = Quaternion.Euler(vRotate);
    }

    public void InitSprite(E_EntityObjectType eType, E_Direction eDir, int nLevel)
    {
        int nType = 0;
        int nDirectionOffset = 0;

        // Right-facing images are looked up 100 entries after the left-facing ones.
        if (eDir == E_Direction.eRight)
        {
            nDirectionOffset = 100;
        }

        // Levels 0 and 1 both give offset 0, level 2 gives 1, level 3 gives 2.
        int nLevelIndex = nLevel;
        if (nLevelIndex > 0)
            nLevelIndex--;

        switch (eType)
        {
            case E_EntityObjectType.eLowFloor:
                nType = 10400101 + nDirectionOffset + nLevelIndex;
                break;
            case E_EntityObjectType.eBlockingFloor:
                nType = 10400104 + nDirectionOffset + nLevelIndex;
                break;
            case E_EntityObjectType.eHigthTent:
                nType = 10400108 + nDirectionOffset + nLevelIndex;
                break;
            case E_EntityObjectType.eSpiderWeb:
                nType = 10400112 + nDirectionOffset + nLevelIndex;
                break;
            case E_EntityObjectType.eInfectionIceFloor:
                nType = 10400114 + nDirectionOffset + nLevelIndex;
                break;
            case E_EntityObjectType.eInfectionBlockingFloor:
                nType = 10400115 + nDirectionOffset + nLevelIndex;
                break;
            case E_EntityObjectType.eBlockingMoveAbleStone:
                nType = 10400116 + nDirectionOffset + nLevelIndex;
                break;
        }

        // Unlisted types leave nType at 0; SetImage then changes the sprite only if the table
        // returns data for that index.
        SetImage(nType);
    }

    void SetImage(int nImageIndex)
    {
        DImage pData = CDataScriptManager.Get.ImageTable.GetData(nImageIndex);
        if (pData != null)
        {
            m_pSprite.atlas = CResourceManager.Get.GetAtlas(pData.AtlasName);
            m_pSprite.spriteName = pData.FileName;
        }
    }

    void Update_Direction()
    {
        // Progress runs from 0 to 1 over m_fFirstSpeedDownLerpTime; with 0.5 s it is 0.5 after
        // 0.25 s, which gives an extra speed of 50 from the default 100.
        m_fFirstSpeedDownLerpTick += Time.deltaTime / m_fFirstSpeedDownLerpTime;
        if (m_fFirstSpeedDownLerpTick >= 1f)
        {
            m_fFirstSpeedDownLerpTick = 1f;
        }
        float fDownSpeed = Mathf.Lerp(m_fFirstSpeed, 0f, m_fFirstSpeedDownLerpTick);

        if (m_bLerpPlay)
        {
            m_fDirectionLerpTick += Time.deltaTime / m_fDirectionLerpTime;
            if (m_fDirectionLerpTick >= 1f)
            {
                m_bLerpPlay = false;
                m_fDirectionLerpTick = 1f;
            }
        }

        // After m_fMoveSpeedUpTime seconds the extra speed grows by m_fAddMoveSpeed per second, so
        // with defaults it is 10 at two seconds.
        m_fMoveSpeedUpTick += Time.deltaTime;
        if (m_fMoveSpeedUpTick > m_fMoveSpeedUpTime)
        {
            m_fAddMoveSpeedTick += m_fAddMoveSpeed * Time.deltaTime;
        }

        m_vLerpMoveDirection = Vector3.Lerp(m_vStartMoveDirection, m_vEndMoveDirection, m_fDirectionLerpTick);
        // Renormalised because a blend of two directions is shorter than unit length, and the
        // jittered end vector need not be unit length either.
        m_vLerpMoveDirection.Normalize();

        // Total speed is base plus fading burst plus accumulated boost: with defaults it is 110 at
        // the start, 10 from half a second to one second, then rising.
        transform.localPosition += m_vLerpMoveDirection * ((m_fMoveSpeed + fDownSpeed + m_fAddMoveSpeedTick) * Time.deltaTime);
    }

    void Update_ImageRotation()
    {
        // The spin lasts m_fImageRotateLerpTime seconds and then stops until the next Reset.
        m_fImageRotateLerpTick += Time.deltaTime;
        if(m_fImageRotateLerpTick >= m_fImageRotateLerpTime)
        {
            m_bImageRotate = false;
            m_fImageRotateLerpTick = 0f;
        }

        Vector3 _rotation = m_pSprite.transform.rotation.eulerAngles;

        // The spin rate is m_fImageRotationSpeed minus this value, which grows by that same speed
        // per second, so the rate falls linearly: 1000 degrees per second at first, about 700 when
        // the default 0.3 s spin ends.
        m_fSlowDownTick += Time.deltaTime * m_fImageRotationSpeed;
        // This clamp only takes effect when the rotation speed is negative.
        if(m_fSlowDownTick <= 0)
        {
            m_fSlowDownTick = 0;
        }

        switch (m_eImageRotateDirection)
        {
            case E_RotateDirection.eClockWise:
                _rotation.z -= Time.deltaTime * (m_fImageRotationSpeed - m_fSlowDownTick);
                break;
            case E_RotateDirection.eCountClockWise:
                _rotation.z += Time.deltaTime * (m_fImageRotationSpeed - m_fSlowDownTick);
                break;
        }

        SetRotateImage(_rotation);
    }

    void Update()
    {
        if (!m_bPlay)
            return;

        m_fLifeTick += Time.deltaTime;
        // Once stopped, nothing here runs until Reset sets m_bPlay again, so EndLife is called
        // only once per life.
        if (m_fLifeTick > m_fLifeTime)
        {
            m_fLifeTick = 0.0f;
            m_bPlay = false;

            m_pParent.EndLife();
            return;
        }


        Update_Direction();

        if (m_bImageRotate)
        {
            Update_ImageRotation();
        }
    }
}
