// The operator menu under entMenu of DRAVALIX_Framework_Root, as the prefab file holds it: the
// row and value texts (TextMesh with renderers, NGUI labels), the hot box, the tip panel, the add
// and sub buttons, the yes/no prompt and the bookkeeping page, seen by the menu camera.
//
// Layout, in world units with the menu at the origin: the menu camera looks along +z from z = -10,
// orthographic with half-height 46, so on the 832x520 screen one unit is 260/46 pixels and the
// screen's centre is (416, 260). HotBox_T 2.5 and HotBox_H 4.6 (ConfigReadOnly.ini) put menu row
// i at y = 36.8 - 4.6 i, that is at screen point (416, 468 - 26 i); the add and sub buttons sit
// beside the highlighted row at (598, ..) and (234, ..). The yes/no rows No and Yes are at
// (416, 312) and (416, 286), the bookkeeping page's rows (previous, next, reset, back) at
// (416, 130 - 26 i). The prompt lies in front of the page and the page in front of the menu, so a
// click hits the topmost row.
using UnityEngine;
using static Player.Build;

namespace Player
{
    public static class Menu
    {
        const float RowsTop = 39.3f, HotBoxY = 36.8f, RowH = 4.6f;

        public static void Build(GameObject menu, Camera camera)
        {
            camera.orthographicSize = 46;
            var m = menu.AddComponent<Framework_Menu_Manager>();
            m.mCamMenu = camera;
            m.Menu_entTitle = Text("Framework_Menu_Title", menu, "", -30, 44).gameObject;
            m.Menu_entVersion = Text("Framework_Menu_Version", menu, "", -30, -44).gameObject;
            m.Menu_entContainer = Text("Framework_Menu_Container", menu, "", -30, RowsTop).gameObject;
            m.Menu_entGrayContainer = Text("Framework_Menu_GrayContainer", menu, "", -30, RowsTop).gameObject;
            m.Menu_entValue = Text("Framework_Menu_Value", menu, "", 20, RowsTop).gameObject;
            m.Menu_entGrayValue = Text("Framework_Menu_GrayValue", menu, "", 20, RowsTop).gameObject;
            m.Menu_entInputTip = Text("Framework_Menu_InputTip", menu, "", -30, -40).gameObject;
            m.Menu_entHotBox = Quad("Framework_Menu_HotBox", menu, 0, HotBoxY, 0, 60, RowH);
            m.mObjButtonAdd = Quad("Framework_Menu_BAdd", menu, 32.3f, HotBoxY, 0, RowH, RowH);
            m.mObjButtonSub = Quad("Framework_Menu_BSub", menu, -32.3f, HotBoxY, 0, RowH, RowH);
            m.mObjButtonAdd.AddComponent<BoxCollider>();
            m.mObjButtonSub.AddComponent<BoxCollider>();
            m.m_fTipRightX = 73;
            m.m_fInputTestRightX = 20;
            m.Other_Font = new Font { name = "Arial" };
            m.Cn_Font = new Font { name = "SimHei" };

            // The tip panel's scale is its size; its texts undo it.
            m.mObjMenuTip = Quad("Framework_Menu_Tip", menu, 54, 0, 0, 38, 60);
            m.mObjMenuTipTitle = Scaled(Text("Framework_Menu_TipTitle", m.mObjMenuTip, "", 0, 0.45f).gameObject);
            m.mObjMenuTipTxt = Scaled(Text("Framework_Menu_TipText", m.mObjMenuTip, "", 0, 0.3f).gameObject);
            m.mObjMenuTipImg = Scaled(Quad("Framework_Menu_TipImg", m.mObjMenuTip, 0, 0, 0, 1, 1));

            GameObject ui = Obj("Framework_Menu_UI", menu);
            m.Menu_entTitle2 = Label("Title", ui, 0, 320);
            m.Menu_entVersion2 = Label("Version", ui, 0, -320);
            m.Menu_entContainer2 = Label("Items", ui, 0, 0);
            m.Menu_entValue2 = Label("Values", ui, 235, 0);
            m.Menu_entInputTip2 = Label("InputTip", ui, 0, -280);

            m.Menu_entYesNoRoot = YesNo(menu);
            m.Menu_entBookkeeping = Bookkeeping(menu, m.Menu_entYesNoRoot);
        }

        static GameObject YesNo(GameObject menu)
        {
            GameObject root = Obj("Framework_Menu_YesNo", menu, 0, 0, -2);
            var y = root.AddComponent<Framework_Menu_YesNo>();
            y.Menu_entYesNoValue = Text("Value", root, "", -10, 16.3f).gameObject;
            y.Menu_entYesNoValue2 = Label("Value2", root, 0, 100);
            y.Menu_entYesNoHotBox = Quad("HotBox", root, 0, 9.2f, 0, 30, RowH);
            root.SetActive(false);
            return root;
        }

        static GameObject Bookkeeping(GameObject menu, GameObject yesNo)
        {
            GameObject root = Obj("Framework_Menu_Bookkeeping", menu, 0, 0, -1);
            var b = root.AddComponent<Framework_Menu_Bookkeeping>();
            b.BG = Obj("BG", root);
            b.Title = Label("Title", root, 0, 300);
            b.g_EntText = Text("Cell", root, "", -45, 36).gameObject;
            b.g_EntText2 = Label("Cell2", root, 0, 230).gameObject;
            b.g_fYInterVal = -RowH;
            b.g_iLinesPerPage = 10;
            b.Menu_entHotBox = Quad("HotBox", root, 0, -23, 0, 40, RowH);
            b.Menu_entPreNextPage = Text("PrePage", root, "", -15, -20.5f).gameObject;
            b.Menu_entPreNextPage2 = Label("PrePage2", root, 0, -200);
            b.Menu_entResetBack = Text("ResetBack", root, "", -15, -29.7f).gameObject;
            b.Menu_entResetBack2 = Label("ResetBack2", root, 0, -270);
            b.Menu_entPageNo = Text("PageNo", root, "", 25, -20.5f).gameObject;
            b.Menu_entPageNo2 = Label("PageNo2", root, 250, -240);
            b.Menu_entYesNoRoot = yesNo;
            root.SetActive(false);
            return root;
        }

        /// <summary>A quad: a renderer of that size, as the hot boxes, buttons and panels are.</summary>
        static GameObject Quad(string name, GameObject parent, float x, float y, float z, float w, float h)
        {
            GameObject go = Obj(name, parent, x, y, z);
            go.transform.localScale = new Vector3(w, h, 1);
            go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
            return go;
        }

        static GameObject Scaled(GameObject child)
        {
            Vector3 s = child.transform.parent.localScale;
            child.transform.localScale = new Vector3(1 / s.x, 1 / s.y, 1);
            return child;
        }

        static UILabel Label(string name, GameObject parent, float x, float y)
        {
            UILabel l = Obj(name, parent, x, y).AddComponent<UILabel>();
            l.fontSize = 24;
            return l;
        }
    }
}
