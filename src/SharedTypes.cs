/*
 * Shared plain types: a game state enum, a menu item record, sound and priority enums, and a
 * sprite-sheet record.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// demo is zero, so any unassigned GameState field starts as demo.
/// </summary>
public enum GameState
{
    demo,
    ready,
    waitJoin,
    leftServe,
    rightServe,
    playing,
    leftGetScore,
    rightGetScore,
    over
}

/// <summary>
/// In a default instance every string field is null and every number zero.
/// </summary>
public struct Menu_Struct
{
    public int Level;

    public string strValueID;

    public string Text_Item;

    public string Text_CN;

    public string type;

    public Vector2 jump;

    public float Value;

    public string strDefaultValue;

    public string strItemState;

    public Vector2 Bound;

    public string OtherValue;

    public string StrTipValue;

    public bool ClearTotalCoinsTickets;

    public string OnCommand;

    public string OffCommand;

    public bool RestartEXE;
}

public enum SoundType
{
    SoundEffect,
    Exclusive,
    BGM
}

public enum PriorityLevel
{
    Level1,
    Level2,
    Level3,
    Level4,
    Level5
}

/// <summary>
/// mFrameInfo is a reference, so copies of this struct share one frame list, and a default value
/// holds null there.
/// </summary>
public struct structTexturePacker
{
    public string mFileName;

    public List<ESpriteFrameInfo> mFrameInfo;

    public float fWidth;

    public float fHeight;

    public TextAsset mTxtAsset;
}
