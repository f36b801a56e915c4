/*
 * Reads and writes the player's saved settings and progress as PlayerPrefs integers, with each
 * flag stored as 1 for on and 0 for off. Setters only change PlayerPrefs in memory until save
 * calls PlayerPrefs.Save. extraDataGetted lives only in this static field.
 */
using UnityEngine;

/// <summary>
/// The player's saved data, kept in PlayerPrefs; save writes it out.
/// </summary>
public static class LocalDB
{
    /// <summary>
    /// Set once the SDK has answered the request for the player's extra data; not saved.
    /// </summary>
    public static bool extraDataGetted;

    public static bool hasFreeAd
    {
        get { return PlayerPrefs.GetInt("freeAd", 0) == 1; }
    }

    public static bool hasForceGuide
    {
        get { return PlayerPrefs.GetInt("forceGuide", 0) == 1; }
    }

    public static int curCarIdx
    {
        get { return PlayerPrefs.GetInt("curCarIdx", 0); }
    }

    public static XGlobal.ControlMode controlMode
    {
        // The stored integer is cast straight to the enum, so a stored value that names no member
        // still comes back unchanged.
        get { return (XGlobal.ControlMode)PlayerPrefs.GetInt("controlMode", 0); }
    }

    public static int camMode
    {
        get { return PlayerPrefs.GetInt("camMode", 0); }
    }

    public static bool blurState
    {
        // Blur and high quality default to 1, so they are on until a 0 is stored; the other flags
        // here default to off.
        get { return PlayerPrefs.GetInt("blur", 1) == 1; }
    }

    public static bool isHighQuality()
    {
        return PlayerPrefs.GetInt("highQuality", 1) == 1;
    }

    public static void updatePlayerRated(bool rated)
    {
        PlayerPrefs.SetInt("rated", rated ? 1 : 0);
    }

    public static void updateLastPlaySubLv(int bigLv, int subLv)
    {
        // One key per big level, for example bigLv 2 gives "lastSubLv2".
        PlayerPrefs.SetInt("lastSubLv" + bigLv, subLv);
    }

    public static void updateLastPlayBigLv(int bigLv)
    {
        PlayerPrefs.SetInt("lastBigLv", bigLv);
    }

    public static void updateCamMode(int mode)
    {
        PlayerPrefs.SetInt("camMode", mode);
    }

    public static int getSubLevelStar(int bigLv, int subLv)
    {
        // The underscore keeps pairs apart: 1,13 gives "star1_13" and 11,3 gives "star11_3". A
        // level never stored reads 0.
        return PlayerPrefs.GetInt("star" + bigLv + "_" + subLv, 0);
    }

    public static void save()
    {
        PlayerPrefs.Save();
    }
}
