using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System;


/// <summary>
/// Writes to the Unity console once, when constructed, and keeps the message and source name for
/// the on-screen list.
/// </summary>
public class CLogMessage
{
    private string message;                                 //전달받은 MESSAGE
    private string scriptName;                              //LOG 요청한 스크립트 명
    /// <summary>
    /// One builder per message, shared by every method here. Each call clears it first, so it keeps
    /// only the latest result.
    /// </summary>
    private StringBuilder sb = new StringBuilder();         //스크립트용 SB

    /// <summary>
    /// Constructor..
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="name"></param>
    public CLogMessage(string msg, string name)
    {
        message = msg;
        scriptName = name;

        sb.Length = 0;
        sb.Append(name);
        sb.Append(" : ");
        sb.Append(message);

        // Debug.Log takes an object, so the builder is printed through its ToString.
        UnityEngine.Debug.Log(sb);
    }

    /// <summary>
    /// SB로 리턴하기
    /// </summary>
    /// <returns></returns>
    public string ToStringData()
    {
        // The list shows "(Name) message", while the console line uses "Name : message".
        sb.Length = 0;
        sb.Append("(");
        sb.Append(scriptName);
        sb.Append(") ");
        sb.Append(message);
        return sb.ToString();
    }

    /// <summary>
    /// 스트링 빌더 제너릭 가변인자 인자로 처리하기
    /// </summary>
    /// <param name="oData"></param>
    /// <returns></returns>
    public string GetString(params object[] oData)
    {
        // An empty argument list returns an empty string.
        sb.Length = 0;

        for (int i = 0; i < oData.Length; i++)
        {
            // Append(object) adds nothing for a null element.
            sb.Append(oData[i]);
        }
        return sb.ToString();
    }
}



/// <summary>
/// 전역적으로 사용하는 Debug 기능을 갖춘 Log 확인 매니저
/// 제네릭 특성을 이용하여 내부적으로 String Builder를 이용하여 String를 만들고
/// Log 클래스에 저장한다.
/// <br>singleton State 패턴으로 구현.</br>
/// </summary>
public sealed class CLogManager : MonoBehaviour
{
    /// <summary>
    /// 오브젝트 이름 정의
    /// </summary>
    public static class ObjectName
    {
        public const string Owner = @"LogManager";
    }

    #region [ ++ Variable ++ ]

    private bool m_bClearDropList = false;                //Clear 체크버튼 버튼 클릭 유무
    [SerializeField] GUISkin m_LogSkin = null;            //Log GUI Skin
    private Rect m_rtGUI = new Rect();                    //Rect로 Screen 처리

    private bool m_bShowListBox = true;                   //Drop Box UI ON/OFF체크
    private Vector2 m_Vec2ListScrollPos = new Vector2(0f, 0f);// List Box scroll 값

    private List<CLogMessage> m_ListLogMessage = new List<CLogMessage>();

    #endregion
    #region [ ++ Function ++ ]
    /// <summary>
    /// CLogManager 자신을 CProjectManager의 LogManager에 저장
    /// </summary>
    public static CLogManager Get
    {
        // The instance is owned by CProjectManager and is not created here.
        get
        {
            return CProjectManager.Get.LogManager;
        }
    }


    /// <summary>
    /// Function  : Awake
    /// Description : 초기화
    /// </summary>
    // Use this for initialization
    private void Awake()
    {

    }

    public void Initialize()
    {
        m_ListLogMessage.Clear();//Log Data 초기화
    }



    // Update is called once per frame
    private void Update()
    {
        //Clear 버튼 클릭시 리스트 초기화
        if (true == m_bClearDropList)
        {
            m_bClearDropList = false;//변수초기화
            m_ListLogMessage.Clear();//Log Data 초기화
        }
    }

    /// <summary>
    /// GUI Draw 처리
    /// </summary>
    private void OnGUI()
    {
        // Build Mode가 Log 모드인 경우 GUI Draw 처리
        if (CProjectSettingManager.Get.IsLogBuildMode)
        {
            //Draw Log Messages
            if (m_bShowListBox)
            {
                //GUI에 값을 넣어주고 Focus 지역 잡기(GUI는 한 문장으로만 축력가능하기 때문에 Scroll View기능을 지원해주기 위해서 이런 복잡한 루틴을 구축한 것이다.
                GUI.SetNextControlName("ScrollView");
                // The log box covers the top half of the screen, 30 px narrower than the screen.
                // The inner column is 40 px narrower so it stays inside the box.
                GUILayout.BeginArea(SetRect(0, 0,
                                            Screen.width - 30, //디바이스의 해상도가 크다 보니 UI 크기를 조정 시킴.
                                            Screen.height / 2), "", "box");
                //Log Data Scrollview 시작
                m_Vec2ListScrollPos = GUILayout.BeginScrollView(m_Vec2ListScrollPos, m_LogSkin.scrollView);
                //수직 배치 시작
                GUILayout.BeginVertical(GUILayout.Width(Screen.width - 40));//디바이스의 해상도가 크다 보니 UI 크기를 조정 시킴.
                //Log Data 보여줌
                for (int i = 0; i < m_ListLogMessage.Count; i++)
                {
                    GUILayout.Label(m_ListLogMessage[i].ToStringData());
                }
                //수직 배치 종료
                GUILayout.EndVertical();
                //Log Data Scrollview 종료
                GUILayout.EndScrollView();
                //GUI Log list 표시 종료
                GUILayout.EndArea();
            }

            //Log 토글 버튼
            if (m_bShowListBox)
            {
                // The button bar sits in the bottom 60 px. It is 160 wide while the list shows (50
                // + 100 px buttons) and 56 wide while hidden.
                GUILayout.BeginArea(SetRect(0, //좌표 LEFT
                                            Screen.height - (60),/*하단(디바이스의 해상도가 크다 보니 UI 크기를 조정 시킴.)*/ 
                                            160, //디바이스의 해상도가 크다 보니 UI 크기를 조정 시킴.
                                            60),//디바이스의 해상도가 크다 보니 UI 크기를 조정 시킴.
                                            "", "Box");
            }
            else
            {
                GUILayout.BeginArea(SetRect(0,//좌표 LEFT
                                            Screen.height - (60), /*하단(디바이스의 해상도가 크다 보니 UI 크기를 조정 시킴.)*/
                                            56,//디바이스의 해상도가 크다 보니 UI 크기를 조정 시킴.
                                            60),//디바이스의 해상도가 크다 보니 UI 크기를 조정 시킴.
                                            "", "Box");
            }

            //수평 배치 시작
            GUILayout.BeginHorizontal();
            //버튼 처리
            string strVisible;
            if (m_bShowListBox)
            {
                // "X" hides the list and "O" shows it.
                strVisible = "X";
            }
            else
            {
                strVisible = "O";
            }

            //show or unshowScreen
            m_bShowListBox = GUILayout.Toggle(m_bShowListBox, strVisible, "button", GUILayout.Width(50), GUILayout.Height(50));
            //Clear logs
            m_bClearDropList = GUILayout.Toggle(m_bClearDropList, "Cls", "button", GUILayout.Width(100), GUILayout.Height(50));
            //수평 배치 종료
            GUILayout.EndHorizontal();
            //Screen log area 처리 종료
            GUILayout.EndArea();
        }
    }


    /// <summary>
    /// Fills one reused field instead of allocating a Rect per call. Rect is a struct, so each
    /// caller gets its own copy.
    /// </summary>
    private Rect SetRect(int x, int y, int width, int height)
    {
        m_rtGUI.x = x;
        m_rtGUI.y = y;
        m_rtGUI.width = width;
        m_rtGUI.height = height;
        return m_rtGUI;
    }

    /// <summary>
    /// Log Data Save 과 함수 인터페이스 작업
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="objData"></param>
    public void LogToGUI(string msg, object objData = null)
    {
        // Outside log build mode, messages are neither stored nor sent to the console.
        if (CProjectSettingManager.Get.IsLogBuildMode)
        {
            string _strClassName = null;
            if (objData != null)
            {
                // The runtime type name of objData is used as the source label, or "--" when it is
                // null.
                _strClassName = objData.GetType().Name;

            }
            else
            {
                _strClassName = "--";
            }
            m_ListLogMessage.Add(new CLogMessage(msg, _strClassName));//Log데이터 생성 및 전달

            m_Vec2ListScrollPos.x = 0;//x는 0 좌표 고정 시키고
            // Assumes about 30 px per row to scroll to the newest entry. For example, 10 messages
            // give y = 300.
            m_Vec2ListScrollPos.y = m_ListLogMessage.Count * 30;//y를 최하단으로 변경 하면 로그 최하단 부터 표시
        }
    }
    #endregion
}
