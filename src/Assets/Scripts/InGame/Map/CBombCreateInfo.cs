/*
 * Holds only public fields and no logic: a state number, area and tile indices, an end target
 * index starting at -1, a start position and jewels.
 */
using UnityEngine;

// 특수 보석끼리 바꿨을 때의 폭발 정보 (CSceneInGame.Update_SpecialChangeJewel)
public class CBombCreateInfo
{
    public int m_nState = 0;
    public int m_nAreaIndex = 0;
    public int m_nTileIndex = 0;
    public int m_nEndTargetIndex = -1;
    public Vector3 m_vStart = Vector3.zero;
    public E_EntityObjectType m_eRemoveBombJewel = E_EntityObjectType.eNone;
    public CJewelEntity m_pMainJewel = null;
    public CJewelEntity m_pFirstRemoveJewel = null;
}
