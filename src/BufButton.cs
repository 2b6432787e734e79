/*
 * Turns a key pair or an input axis into a held flag with a short release grace period. Two paired
 * buttons stay exclusive, because a press here clears the other button's flag.
 */
using UnityEngine;

public class BufButton : MonoBehaviour {
    public bool BKeyDown
    {
        get { return _bKeyDown; }
    }

    public bool _bKeyDown = false;

    [SerializeField] private UnityEngine.KeyCode eKey0;
    [SerializeField] private UnityEngine.KeyCode eKey1;
    [SerializeField] private string strAxis = string.Empty;

    public float aXisValue = 0.3f;
    /// <summary>
    /// 상대의 BKeyDown 이 true 일 경우 강제로 false 로 전환
    /// </summary>
    public BufButton otherButton;
    private float iKeyUp;
    private float iMissTimesUp = 0.05f;
    private int iKeyDown;
    private int iMissTimesDown = 0;

    void Update()
    {
        bool axisPressed;
        // A positive threshold catches the axis pushed past it, while zero or a negative value
        // such as -0.3 catches it pushed below, so one axis can serve two buttons. An empty axis
        // name leaves only the keys.
        if (aXisValue > 0)
        {
            axisPressed = (strAxis == string.Empty)? false: UnityEngine.Input.GetAxis(strAxis) > aXisValue;
        }
        else
            axisPressed = (strAxis == string.Empty) ? false : UnityEngine.Input.GetAxis(strAxis) < aXisValue;

        bool pressed = (axisPressed) || UnityEngine.Input.GetKey(eKey0)  || UnityEngine.Input.GetKey(eKey1);

        if (pressed)
        {
            iKeyUp = 0;
            iKeyDown++;

            // With iMissTimesDown at 0, the first pressed frame already counts.
            if (iKeyDown > iMissTimesDown)
            {
                otherButton._bKeyDown = false;
                _bKeyDown = true;
            }
        }
        else
        {
            iKeyUp += UnityEngine.Time.deltaTime;
            // The flag drops only after more than 0.05 s without input. Parking iKeyUp at 10 keeps
            // it past that limit.
            if (iKeyUp > iMissTimesUp)
            {
                iKeyDown = 0;
                iKeyUp = 10;
                _bKeyDown = false;
            }
        }
    }
}
