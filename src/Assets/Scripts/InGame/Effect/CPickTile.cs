using UnityEngine;

/// <summary>
/// Holds only the tile index; the empty Start and Update do nothing.
/// </summary>
public class CPickTile : MonoBehaviour 
{

    public int m_nTileIndex;//캔버스 하위에 생성되는 타일들로 누르거나 드래그 했을때 퍼즐을 어디에 조작하는지 인덱스 받는 값

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
