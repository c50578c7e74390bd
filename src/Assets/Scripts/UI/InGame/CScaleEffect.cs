/*
 * Pops a sprite open. After a 0.3 s delay, the sprite's scale grows from 0 at m_fScaleSpeed per
 * second. The GameObject destroys itself 1.5 s after the delay ends, by which point the scale is
 * about 15 at the default speed.
 */
using UnityEngine;

public class CScaleEffect : MonoBehaviour
{
    public UISprite m_pMainSprite;

    private float m_fStartDelay = 0.3f;
    public float m_fScaleSpeed = 10f;
    private float m_fScale = 0;
    private float m_fLifeTick = 0f;

    void Start()
    {
        m_fScale = 0f;

        SetScale(m_fScale);
    }

    void SetScale(float fScale)
    {
        m_pMainSprite.transform.transform.localScale = new Vector3(fScale, fScale, fScale);
    }

    void Update()
    {
        if (m_fStartDelay > 0f)
        {
            // The frame on which the delay runs out already starts growing.
            m_fStartDelay -= Time.deltaTime;
            if (m_fStartDelay > 0)
                return;
        }

        m_fScale += Time.deltaTime * m_fScaleSpeed;

        SetScale(m_fScale);

        m_fLifeTick += Time.deltaTime;
        if (m_fLifeTick >= 1.5f)
        {
            m_fLifeTick = 0f;

            Destroy(transform.gameObject);
        }
    }
}
