/*
 * Shows a two-row confirmation prompt and reports the choice as a message. Awake builds invisible
 * click colliders and stores one highlight position per row. OnEnable runs on each showing and
 * loads the title and options for the current language from the section named in mStrYesNoSection.
 * Update moves the selection by click or arrow key and redraws the highlighted text. On left or
 * right arrow it sends Menu_Confirm_Yes or Menu_Confirm_No and deactivates the object.
 */
using UnityEngine;

public class Framework_Menu_YesNo : MonoBehaviour {
	public GameObject Menu_entYesNoValue;
    public GameObject Menu_entYesNoHotBox;
	public UILabel Menu_entYesNoValue2;
    int iCurrentRow = 0;

	static string[] mStrYesNo;
    public static string mStrYesNoSection;
	static string[] mStrYesNoTitle=null;

    float fHotBox_H;
    float fHotBox_T;
    Vector3[] v3HotBoxPos;
    
    void Awake()
    {
        int iFontSize = IniConfig.ReadInt("MENU", "FontSize", 40, GlobalSetting.GetConfigReadOnlyPath());
        TextMesh tmText = Menu_entYesNoValue.GetComponent<TextMesh>();
        tmText.fontSize = iFontSize;

        // Scales the hot box height with font size against a base of 40, so a FontSize of 60 gives
        // 1.5 times the height.
        Menu_entYesNoHotBox.transform.localScale = new Vector3(Menu_entYesNoHotBox.transform.localScale.x, Menu_entYesNoHotBox.transform.localScale.y * iFontSize / 40.0f, Menu_entYesNoHotBox.transform.localScale.z);

        fHotBox_H = IniConfig.ReadFloat("MENU", "HotBox_H", 4.6f, GlobalSetting.GetConfigReadOnlyPath());
        fHotBox_T = IniConfig.ReadFloat("MENU", "HotBox_T", 2.5f, GlobalSetting.GetConfigReadOnlyPath());
        v3HotBoxPos = new Vector3[2];

        // Each clone is a click target named by its row index, with a collider and no renderer, so
        // only the original hot box shows as the highlight.
        for (int i = 0; i < 2; i++)
        {
            GameObject goNew = Instantiate(Menu_entYesNoHotBox);
            goNew.transform.parent = gameObject.transform;
            // With the default T of 2.5 and H of 4.6, row 0 sits 7.1 and row 1 sits 11.7 below the
            // text's world Y.
            v3HotBoxPos[i] = new Vector3(Menu_entYesNoHotBox.transform.localPosition.x, Menu_entYesNoValue.transform.position.y - fHotBox_T - (i + 1) * fHotBox_H, Menu_entYesNoHotBox.transform.localPosition.z);
            
            goNew.transform.localPosition = v3HotBoxPos[i];
            goNew.AddComponent<BoxCollider>();
            goNew.name = i.ToString();
            Destroy(goNew.GetComponent<MeshRenderer>());
        }

    }

    void Start() 
    {
    }

    void OnEnable()
    {
        iCurrentRow = 0;
        
        // A title under three characters, such as the one-letter default returned for a missing
        // key, makes the menu use the MENUTIP section.
        if (IniConfig.ReadString(mStrYesNoSection, "YesNOTitle", "e", GlobalSetting.GetConfigReadOnlyPath()).Length <= 2)
            mStrYesNoSection = "MENUTIP";
        mStrYesNoTitle = IniConfig.ReadString(mStrYesNoSection, "YesNOTitle", string.Empty, GlobalSetting.GetConfigReadOnlyPath()).Split(new char[] { ',' });
        mStrYesNo = IniConfig.ReadString(mStrYesNoSection, "YesNO", string.Empty, GlobalSetting.GetConfigReadOnlyPath()).Split(new char[] { ',' });
        for (int i = 0; i < mStrYesNo.Length; i++)
        {
            // A literal \n becomes a line break, so each option gets its own line after the title.
            mStrYesNo[i] = mStrYesNo[i].Replace("\\n", "\n");
        }

        Menu_entYesNoValue.GetComponent<TextMesh>().text = mStrYesNoTitle[GlobalSetting.iLanguage] + "\n" + mStrYesNo[GlobalSetting.iLanguage];
        Menu_entYesNoValue2.text = mStrYesNoTitle[GlobalSetting.iLanguage] + "\n" + mStrYesNo[GlobalSetting.iLanguage];

    }
    
    void Update() {
        int iTouchID;
        if (MessageManager.instance.WaitMessage("Click", gameObject, out iTouchID))
        {
            // Clicking the selected row again sends KeyLeftArrow, the message that confirms the
            // choice below.
            if (iCurrentRow == iTouchID)
                MessageManager.instance.SendMessage("KeyLeftArrow", null);
            iCurrentRow = iTouchID;
        }

        if (MessageManager.instance.WaitMessage("KeyDownArrow") || MessageManager.instance.WaitMessage("KeyM"))
        {
            iCurrentRow++;
        }
        else if (MessageManager.instance.WaitMessage("KeyUpArrow"))
        {
            iCurrentRow--;
        }

        if (iCurrentRow >= 2)
            iCurrentRow = 0;
        else if (iCurrentRow < 0)
            iCurrentRow = 1;

        string text = Menu_entYesNoValue.GetComponent<TextMesh>().text;
        string[] words = text.Split('\n');
        if (!(words[iCurrentRow + 1].Contains("[FF9933]")))
            words[iCurrentRow + 1] = "[FF9933]" + words[iCurrentRow + 1] + "[-]";
        string szText = "";
        for (int i = 0; i < words.Length; i++)
        {
            szText += words[i];
            szText += "\n";
        }
        
        Menu_entYesNoValue2.text = szText;
        Menu_entYesNoHotBox.transform.localPosition = v3HotBoxPos[iCurrentRow];

        if (MessageManager.instance.WaitMessage("KeyLeftArrow") || MessageManager.instance.WaitMessage("KeyRightArrow"))
        {
            // Row 1 answers Yes and row 0 answers No.
            if (iCurrentRow > 0)
            {
                MessageManager.instance.SendMessage("Menu_Confirm_Yes");
            }
            else
            {
                MessageManager.instance.SendMessage("Menu_Confirm_No");
            }
            gameObject.SetActive(false);
        }
    }
}
