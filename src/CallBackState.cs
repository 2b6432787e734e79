/*
 * Loads the BackState scene when the framework menu opens, and on leaving it reloads Main in the
 * Windows editor or calls ResetPlayer elsewhere; menu events are ignored while the Start scene is
 * active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using WX;

public class CallBackState : MonoBehaviour {

    void Start() {
        // Subscribed in Start, so menu events raised before this object's first frame are not
        // handled.
        Framework_Menu_Manager.OnMenuEvent += OnMenuEvent;
    }


    private bool setOnce = true;
    void OnMenuEvent(bool bEnter, bool bExitSave) {
        if (SceneManager.GetActiveScene().name == "Start") {
            return;
        }
        if (bEnter) {
            SceneManager.LoadSceneAsync("BackState");
        } else {
            if (Application.platform == RuntimePlatform.WindowsEditor) {
                SceneManager.LoadScene("Main");//本来ResetPlayer()里面最后已经自动进入'主场景'了，奈何防沉迷这里一点进来就报错！只得在这里临时处理
            } else {
                Framework_Call_JNI.ResetPlayer();
            }
        }
    }
}
